using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Dialogs
{
    /// <summary>
    /// Interaction logic for UnableWindow.xaml
    /// </summary>
    public partial class UnableWindow : Window
    {
        /// <summary>
        /// Opens centred on Owner, so set Owner before showing it.
        /// </summary>
        public UnableWindow()
        {
            InitializeComponent();
        }
    }
}
