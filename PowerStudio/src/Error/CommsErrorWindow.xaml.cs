/*
 * Reusable comms-error window that shows a reason and a suggestion for a PowerLink.CommStatus,
 * looked up in ClsCommsError.ErrorDict. Both buttons record the choice in Retry, hide the window
 * and then raise ErrorEvent, so a listener can read Retry at that point. Closing only hides the
 * window until AllowClose has been called.
 */
using System		;
using System.Windows				;
using System.Windows.Input			;

using Prop = PowerStudio.Properties.Resources;

namespace PowerStudio.Error {
  public partial class CommsErrorWindow{
    public Boolean Retry;

    private Boolean CanClose;

    public CommsErrorWindow(){
      InitializeComponent();
      Title = Prop.ProgName + " Comms Error";
    }

    /// <summary>
    /// An unknown status is swapped for ERR_NOT_CONNECTED. If that key is also missing, the raw
    /// enum name is shown with no suggestion. The cursor override is cleared so the user can click
    /// the buttons.
    /// </summary>
    public void DoMsg(PowerLink.CommStatus n, string instrument){
      if(!ClsCommsError.ErrorDict.ContainsKey(n)){
        n = PowerLink.CommStatus.ERR_NOT_CONNECTED;
      }
      instrumentTextBlock.Text	= instrument;
      if(!ClsCommsError.ErrorDict.ContainsKey(n)){
        reasonTextBlock.Text		= n.ToString();
        suggestionTextBlock.Text	= "";
      }else{
        reasonTextBlock.Text		= ClsCommsError.ErrorDict[n].Reason;
        suggestionTextBlock.Text	= ClsCommsError.ErrorDict[n].Suggestion;
      }

      Cursor = Cursors.Arrow;
      Mouse.OverrideCursor = null;
    }

    private void closeButton_Click	(object sender, RoutedEventArgs e){
      Retry = false;
      Hide();
      if(ErrorEvent!=null){ErrorEvent.Invoke(this,new EventArgs());}
    }

    private void retryButton_Click(object sender, RoutedEventArgs e){
      Retry = true;
      Hide();
      if(ErrorEvent!=null){ErrorEvent.Invoke(this,new EventArgs());}
    }

    public event EventHandler ErrorEvent;

    /// <summary>
    /// Closing is cancelled and the window is hidden instead, so the same instance can be shown
    /// again.
    /// </summary>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e){
      if(!CanClose){
        e.Cancel = true;
        Hide();
      }
    }

    public void AllowClose(){
      CanClose = true;
    }
  }
}
