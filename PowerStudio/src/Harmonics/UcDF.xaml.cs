using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Harmonics
{
    /// <summary>
    /// Interaction logic for UcDF.xaml
    /// </summary>
    public partial class UcDF : UserControl
    {
        #region ConstructorAndInitializations
        /// <summary>
        /// Constructor. Initialize controls.
        /// </summary>
        public UcDF()
        {
            this.InitializeComponent();
        }
        #endregion
        #region MainCheckBoxMethods
        /// <summary>
        /// Check all child DF check boxes that are enabled when the main check box is checked
        /// </summary>
        private void mainCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Disabled boxes are left unchecked, so checking the main box never turns on a reading
            // the current mode has disabled.
            if (dfControls.vDfCheckBox.IsEnabled)
                dfControls.vDfCheckBox.IsChecked = true;

            if (dfControls.aDfCheckBox.IsEnabled)
                dfControls.aDfCheckBox.IsChecked = true;

            // Until the main box first changes, the panel keeps its XAML visibility, which is
            // visible.
            dfControls.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Uncheck all child DF check boxes
        /// </summary>
        private void mainCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Both boxes are cleared whether enabled or not, so disabled boxes also end unchecked.
            dfControls.vDfCheckBox.IsChecked = false;
            dfControls.aDfCheckBox.IsChecked = false;

            dfControls.Visibility = Visibility.Collapsed;
        }
        #endregion
    }
}
