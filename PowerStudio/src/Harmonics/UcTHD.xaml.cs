/*
 * Makes the main THD checkbox control the nested voltage and current THD checkboxes. Checking the
 * main box ticks each enabled child and shows the group; unchecking clears both children and
 * collapses the group.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Harmonics
{
    /// <summary>
    /// Interaction logic for UcTHD.xaml
    /// </summary>
    public partial class UcTHD : UserControl
    {
        public UcTHD()
        {
            InitializeComponent();
        }

        private void mainCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Disabled child boxes keep their current state.
            if (thdControls.vThdCheckBox.IsEnabled)
                thdControls.vThdCheckBox.IsChecked = true;
            if (thdControls.aThdCheckBox.IsEnabled)
                thdControls.aThdCheckBox.IsChecked = true;
            thdControls.Visibility = Visibility.Visible;
        }

        private void mainCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Both children are cleared here whether or not they are enabled.
            thdControls.vThdCheckBox.IsChecked = false;
            thdControls.aThdCheckBox.IsChecked = false;
            thdControls.Visibility = Visibility.Collapsed;
        }
    }
}
