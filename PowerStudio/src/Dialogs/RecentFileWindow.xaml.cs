namespace PowerStudio.Dialogs
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for RecentFileWindow.xaml
    /// Asks whether a recent file that no longer exists is removed from the recent files list.
    /// ShowDialog returns true for Yes (remove) and false for No.
    /// </summary>
    public partial class RecentFileWindow : Window
    {
        /// <param name="fileName">The full path that was not found.</param>
        /// <param name="displayName">The name the recent files list shows for it.</param>
        public RecentFileWindow(string fileName, string displayName)
        {
            InitializeComponent();

            topTextBlock.Text = string.Format("\"{0}\" was not found.", displayName);
            mainTextBlock.Text = string.Format("{0}\n\nRemove it from the recent files list?", fileName);
        }

        private void yesButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void noButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
