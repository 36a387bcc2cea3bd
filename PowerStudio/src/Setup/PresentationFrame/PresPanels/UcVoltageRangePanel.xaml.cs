/*
 * Code-behind for a WPF user control that only loads its XAML layout and adds no behaviour of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Setup.PresentationFrame.PresPanels
{
    /// <summary>
    /// Interaction logic for UcVoltageRangePanel.xaml
    /// </summary>
    public partial class UcVoltageRangePanel : UserControl
    {
        public UcVoltageRangePanel()
        {
            InitializeComponent();
        }
    }
}
