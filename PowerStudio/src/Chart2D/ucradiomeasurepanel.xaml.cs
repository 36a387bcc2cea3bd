using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Chart2D
{
    /// <summary>
    /// Interaction logic for UcRadioMeasurePanel.xaml
    /// </summary>
    public partial class UcRadioMeasurePanel : UserControl
    {
        #region Constructors
        public UcRadioMeasurePanel()
        {
            InitializeComponent();
        }
        #endregion

        #region Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// 
        /// Hide both panels
        /// 
        /// </summary>
        private void HideAll()
        {
            // Both panels share one Grid cell, so they would overlap if both were visible.
            harmStackPanel.Visibility = Visibility.Collapsed;
            waveStackPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 
        /// Set correct ribbon for the chart type that will be on the chart.
        /// 
        /// </summary>
        /// <param name="chartType"></param>
        public void ShowForChart(ClsGlobal.ChartTypeEnum chartType)
        {
            // Collapse both first so at most one shows. A chart type other than these two leaves
            // both hidden.
            HideAll();
            switch (chartType)
            {
                case ClsGlobal.ChartTypeEnum.Harmonics:
                    harmStackPanel.Visibility = Visibility.Visible;
                    break;
                case ClsGlobal.ChartTypeEnum.Waveform:
                    waveStackPanel.Visibility = Visibility.Visible;
                    break;
            }
        }

    }
}
