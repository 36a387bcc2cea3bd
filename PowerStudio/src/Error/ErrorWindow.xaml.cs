/*
 * Shows an error's reason and suggestion, either looked up from ClsError.ErrorDict by error code
 * or passed in as text. For the four results and reports database read/write errors it offers a
 * Regenerate button that rebuilds the matching database. Both buttons hide the window and then
 * raise ErrorEvent. A close request only hides the window until AllowClose is called, so one
 * instance can be shown again.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace PowerStudio.Error
{
    /// <summary>
    /// Interaction logic for ErrorWindow.xaml
    /// </summary>
    public partial class ErrorWindow : Window
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ErrorWindow()
        {
            InitializeComponent();
            // Hidden by default; only the code-based DoMsg makes it visible, and only for database
            // errors.
            regenButton.Visibility = Visibility.Collapsed;
            Title = Properties.Resources.ProgName + " Error";
        }

        /// <summary>
        /// Public method to output a specified message.
        /// </summary>
        /// <param name="n">The error detected.</param>
        public void DoMsg(ClsError.StudioErrorEnum n)
        {
            // With an empty dictionary the call returns before it changes ErrNo or the text, so
            // the window keeps whatever it showed before.
            if (ClsError.ErrorDict.Count == 0)
            {
                return;
            }

            // If we cannot find the message, default to UNKNOWN_ERROR
            if (!ClsError.ErrorDict.ContainsKey(n))
            {
                n = ClsError.StudioErrorEnum.UNKNOWN_ERROR;
            }

            // Stored so regenButton_Click knows which database to rebuild.
            ErrNo = n;

            // If this is a regenerable error, make the Regenerate visible
            switch (n)
            {
                case ClsError.StudioErrorEnum.RESULTS_DATABASE_WRITE:
                case ClsError.StudioErrorEnum.RESULTS_DATABASE_READ:
                    regenButton.Visibility = Visibility.Visible;
                    break;

                case ClsError.StudioErrorEnum.REPORTS_DATABASE_WRITE:
                case ClsError.StudioErrorEnum.REPORTS_DATABASE_READ:
                    regenButton.Visibility = Visibility.Visible;
                    break;

                default:
                    regenButton.Visibility = Visibility.Collapsed;
                    break;
            }

            reasonTextBlock.Text = ClsError.ErrorDict[n].Reason;
            suggestionTextBlock.Text = ClsError.ErrorDict[n].Suggestion;
            // Resets the window's cursor and clears any application-wide override cursor.
            Cursor = System.Windows.Input.Cursors.Arrow;
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Public method to output a specified message.
        /// </summary>
        /// <param name="reason">The reason for error.</param>
        /// <param name="suggestion">The suggested action.</param>
        public void DoMsg(string reason, string suggestion)
        {
            regenButton.Visibility = Visibility.Collapsed;
            reasonTextBlock.Text = reason;
            suggestionTextBlock.Text = suggestion;
            Cursor = System.Windows.Input.Cursors.Arrow;
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // Hides rather than closes, so the instance stays available; listeners learn of the
            // dismissal through ErrorEvent.
            Hide();

            if (ErrorEvent != null)
            {
                ErrorEvent(this, new EventArgs());
            }
        }

        private void regenButton_Click(object sender, RoutedEventArgs e)
        {
            // For any other code no database is rebuilt, but the window still hides and raises the
            // event.
            switch (ErrNo)
            {
                case ClsError.StudioErrorEnum.RESULTS_DATABASE_WRITE:
                case ClsError.StudioErrorEnum.RESULTS_DATABASE_READ:
                    ClsResultsDatabase.GenerateDatabase();
                    break;

                case ClsError.StudioErrorEnum.REPORTS_DATABASE_WRITE:
                case ClsError.StudioErrorEnum.REPORTS_DATABASE_READ:
                    Reports.ClsReportsDatabase.GenerateDatabase();
                    break;
            }

            Hide();

            if (ErrorEvent != null)
            {
                ErrorEvent(this, new EventArgs());
            }
        }

        public event EventHandler ErrorEvent;

        /// <summary>
        /// Starts as UNKNOWN_ERROR and is changed only by the code-based DoMsg.
        /// </summary>
        private ClsError.StudioErrorEnum ErrNo = ClsError.StudioErrorEnum.UNKNOWN_ERROR;
        private bool CanClose;

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Until AllowClose sets CanClose, a close request is cancelled and the window is only
            // hidden.
            if (!CanClose)
            {
                e.Cancel = true;
                Hide();
            }
        }

        public void AllowClose()
        {
            CanClose = true;
        }
    }
}
