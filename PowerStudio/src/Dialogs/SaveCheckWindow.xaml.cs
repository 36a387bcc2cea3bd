/*
 * Three-button confirmation dialog: Yes and No set DialogResult to true and false, and Cancel also
 * sets false but marks IsCancelled so a caller can tell No from Cancel.
 */
namespace PowerStudio.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;


    /// <summary>
    /// Interaction logic for SaveCheckWindow.xaml
    /// </summary>
    public partial class SaveCheckWindow : Window
    {
        public bool IsCancelled { get; set; }

        public SaveCheckWindow()
        {
            InitializeComponent();

        }

        private void yesButton_Click(object sender, RoutedEventArgs e)
        {
            IsCancelled = false;
            DialogResult = true;
        }

        private void noButton_Click(object sender, RoutedEventArgs e)
        {
            IsCancelled = false;
            DialogResult = false;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog.
            IsCancelled = true;
            DialogResult = false;
        }
    }



}
