/*
 * Context help for WPF elements, driven by three attached string properties: Filename, Keyword and
 * TopicId. A class command binding on every FrameworkElement handles ApplicationCommands.Help.
 * CanExecute enables the command only when a Filename is found on the element or on one of its
 * visual ancestors. Executed then opens that file through Windows Forms Help. A TopicId opens that
 * topic, otherwise a Keyword opens that index entry, otherwise the file opens at its default page.
 */
#region Using directives

using System     ;

using System.Windows        ;
using System.Windows.Input  ;
using System.Windows.Media  ;

using Forms = System.Windows.Forms ;
#endregion

namespace PowerStudio.Help {
  public static class Help {
    public static readonly DependencyProperty FilenameProperty;
    public static readonly DependencyProperty KeywordProperty;
    public static readonly DependencyProperty TopicIdProperty;

    static Help() {
      FilenameProperty	= DependencyProperty.RegisterAttached("Filename", typeof(String), typeof(Help));
      KeywordProperty = DependencyProperty.RegisterAttached("Keyword", typeof(String), typeof(Help));
      TopicIdProperty = DependencyProperty.RegisterAttached("TopicId", typeof(String), typeof(Help));
      // Registering in the static constructor attaches the Help handlers to all FrameworkElements
      // once, before any of the attached properties is used.
      CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement),new CommandBinding(ApplicationCommands.Help, Executed, CanExecute));
    }

    public static String GetFilename	(DependencyObject d)				{ return (String)d.GetValue(FilenameProperty); }
    public static void	 SetFilename	(DependencyObject d, String value)	{ d.SetValue(FilenameProperty, value); }
    public static String GetKeyword		(DependencyObject d)				{ return (String)d.GetValue(KeywordProperty); }
    public static void	 SetKeyword		(DependencyObject d, String value)	{ d.SetValue(KeywordProperty, value); }
    public static String GetTopicId		(DependencyObject d)				{ return (String)d.GetValue(TopicIdProperty); }
    public static void	 SetTopicId		(DependencyObject d, String value)	{ d.SetValue(TopicIdProperty, value); }

    public static void ShowPowerStudioHelp(RoutedEventArgs args){
      DependencyObject d = args.OriginalSource as DependencyObject;
      var helpKeyWord	= FindHelpKeyword(d);
      // TopicId is read only from the original source itself, while Keyword and Filename are also
      // inherited from visual ancestors. A TopicId set on a parent is therefore ignored.
      var helpTopic		= GetTopicId(d);
      if(!String.IsNullOrEmpty(helpTopic)){
        Forms.Help.ShowHelp(null, FindFilename(d), Forms.HelpNavigator.TopicId, helpTopic);
      }else if(!String.IsNullOrEmpty(helpKeyWord)){
        Forms.Help.ShowHelp(null, FindFilename(d), Forms.HelpNavigator.KeywordIndex, helpKeyWord);
    } else{
        Forms.Help.ShowHelp(null, FindFilename(d));
      }
    }

    private static void CanExecute(Object sender, CanExecuteRoutedEventArgs args){
      if(sender is FrameworkElement){
        var filename = FindFilename(sender as FrameworkElement);
        // When no filename is found, CanExecute is left at its default of false, so Help stays
        // disabled for that element.
        if(!String.IsNullOrEmpty(filename)){
          args.CanExecute = true;
        }
      }
    }

    private static void Executed(Object sender, ExecutedRoutedEventArgs args){
      ShowPowerStudioHelp(args);
    }

    /// <summary>
    /// Walks up the visual tree one parent at a time and returns the first non-empty Filename. It
    /// returns null once the root's parent is reached. For example, a TextBox inside a Window that
    /// sets Filename gets the Window's value.
    /// </summary>
    private static String FindFilename(DependencyObject sender){
      if(sender != null){
        var filename = GetFilename(sender);
        if(!String.IsNullOrEmpty(filename))	{ return filename; }
        return FindFilename(VisualTreeHelper.GetParent(sender));
      }
      return null;
    }

    private static String FindHelpKeyword(DependencyObject sender){
      if(sender != null){
        var helpKeyWord = GetKeyword(sender);
        if(!String.IsNullOrEmpty(helpKeyWord))	{ return helpKeyWord; }
        return FindHelpKeyword(VisualTreeHelper.GetParent(sender));
      }
      return null;
    }
  }
}
