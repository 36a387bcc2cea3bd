/*
 * Hosts the voltage panel's XAML content; the constructor only loads the markup, and the Loaded
 * handler for voltageRangePanel does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Setup.PresentationFrame.PresPanels
{
    /// <summary>
    /// Interaction logic for UcVoltagePanel.xaml
    /// </summary>
    public partial class UcVoltagePanel : UserControl
    {
        public UcVoltagePanel()
        {
            InitializeComponent();
        }

        private void voltageRangePanel_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
