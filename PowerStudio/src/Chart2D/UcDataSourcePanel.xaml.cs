/*
 * A data-source panel whose harmRadioButton is kept enabled: the constructor enables it, and the
 * IsEnabledChanged handler switches it back on whenever anything disables it.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Chart2D
{
    /// <summary>
    /// Interaction logic for UcDataSourcePanel.xaml
    /// </summary>
    public partial class UcDataSourcePanel : UserControl
    {
        public UcDataSourcePanel()
        {

            InitializeComponent();

            harmRadioButton.IsEnabled = true;
        }


        private void harmRadioButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!harmRadioButton.IsEnabled)
            {
                harmRadioButton.IsEnabled = true;
            }
        }
    }
}
