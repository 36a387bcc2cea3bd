/*
 * Shows the phase element only while the main check box is checked. When the box is unchecked, the
 * element is collapsed.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Harmonics
{
    /// <summary>
    /// Interaction logic for PhaseCheckBox.xaml
    /// </summary>
    public partial class UcPhaseCheckBox : UserControl
    {
        public UcPhaseCheckBox()
        {
            InitializeComponent();
        }

        private void mainCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            phase.Visibility = Visibility.Visible;
        }

        private void mainCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Collapsed rather than Hidden, so the element gives up its layout space.
            phase.Visibility = Visibility.Collapsed;
        }
    }
}
