/*
 * Code-behind for a user control that only loads its XAML-defined layout and adds no logic of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;
using PowerStudio.UserData;
using PowerStudio.Util;

namespace PowerStudio.Setup.PresentationFrame.PresPanels
{
    /// <summary>
    /// Interaction logic for UcCurrentRangePanel.xaml
    /// </summary>
    public partial class UcCurrentRangePanel : UserControl
    {
        public UcCurrentRangePanel()
        {
            InitializeComponent();
        } 
    }
}
