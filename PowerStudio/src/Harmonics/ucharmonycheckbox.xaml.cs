/*
 * Shows the harmony element while the main check box is checked and collapses it when unchecked.
 * Collapsed, unlike Hidden, takes the element out of layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Harmonics
{
    /// <summary>
    /// Interaction logic for UcHarmonyCheckBox.xaml
    /// </summary>
    public partial class UcHarmonyCheckBox : UserControl
    {
        public UcHarmonyCheckBox()
        {
            InitializeComponent();
        }

        private void mainCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            harmony.Visibility = Visibility.Visible;
        }

        private void mainCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            harmony.Visibility = Visibility.Collapsed;
        }
    }
}
