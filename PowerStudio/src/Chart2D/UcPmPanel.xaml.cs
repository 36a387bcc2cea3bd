/*
 * A WPF panel whose instrument combo box lists the header of each instrument held in the shared
 * settings data.
 */
using System.Windows;
using System.Windows.Controls;
using PowerLink;

namespace PowerStudio.Chart2D
{
    /// <summary>
    /// Interaction logic for UcPmPanel.xaml
    /// </summary>
    public partial class UcPmPanel : UserControl
    {
        public UcPmPanel()
        {
            InitializeComponent();
        }

        private void StackPanel_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void FillCombo()
        {
            // Clearing first lets FillCombo run again after the instrument list changes without
            // duplicating entries.
            instrumentComboBox.Items.Clear();
            foreach (var item in UserData.ClsSettingData.Instruments)
            {
                instrumentComboBox.Items.Add(item.Header);
            }
        }
    }
}
