/*
 * Hosts chart tabs: AddTab builds a UcChart2D for a chart type, wraps it in a closable tab with a
 * numbered header and subscribes to that tab's CloseTab event, and Tabs_CloseTab removes the tab
 * again. Additions and removals set a collection flag. The HasChanged getter combines that flag
 * with each chart's own HasChanged, so it reports true after any of them. Assigning HasChanged
 * pushes the value to every chart and to the flag.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Chart2D
{
    /// <summary>
    /// Interaction logic for UcChartTabControl.xaml
    /// </summary>
    public partial class UcChartTabControl : UserControl
    {

        /// <summary>
        /// Numbering for headers and names, kept separately per chart type. The counters are only
        /// incremented, so closing "Waveform 2" and then adding another waveform gives "Waveform
        /// 3", and a number is never reused.
        /// </summary>
        int WaveformCount = 0;
        int HarmonicCount = 0;

        bool _CollectionHasChanged = false;

        #region Constructors
        public UcChartTabControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Events

        /// <summary>
        /// 
        /// Remove a closed tab from the tabcontrol
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tabs_CloseTab(object sender, RoutedEventArgs e)
        {
            // The sender is the tab whose CloseTab event AddTab subscribed to, so closing a tab
            // removes that same tab.
            var tab = sender as TabItem;
            tabControl.Items.Remove(tab);
            _CollectionHasChanged = true;
        }

        /// <summary>
        /// 
        /// Add a Chart to the tabcontrol.
        /// 
        /// </summary>
        /// <param name="chartType"></param>
        /// <param name="IsSelectable"></param>
        /// <returns></returns>
        public UcChart2D AddTab(ClsGlobal.ChartTypeEnum chartType, bool IsSelectable)
        {
            // The chart is created outside the try, so an exception from its constructor
            // propagates. Later failures are logged, and the chart is still returned, possibly
            // without a tab holding it.
            UcChart2D chart2D = new UcChart2D(chartType);
            try
            {
                CloseableTabItem newTab = new CloseableTabItem();
                string headerName = "";
                string tabName = "";
                // Chart types other than these two leave the header and name as empty strings.
                switch (chartType)
                {
                    case ClsGlobal.ChartTypeEnum.Harmonics:
                        HarmonicCount += 1;
                        headerName = string.Format("Harmonic {0}", HarmonicCount);
                        tabName = string.Format("Harmonic{0}", HarmonicCount);
                        break;
                    case ClsGlobal.ChartTypeEnum.Waveform:
                        WaveformCount += 1;
                        headerName = string.Format("Waveform {0}", WaveformCount);
                        tabName = string.Format("Waveform{0}", WaveformCount);
                        break;
                }


                newTab.Header = headerName;
                newTab.Name = tabName;
                newTab.Content = chart2D;
                newTab.CloseTab += new RoutedEventHandler(Tabs_CloseTab);
                tabControl.Items.Add(newTab);
                if (IsSelectable)
                {
                    tabControl.SelectedValue = newTab;
                }
                _CollectionHasChanged = true;
            }
            catch (Exception ex)
            {
                Logger.ClsLogger.Error("UcChartTabControl", "AddTab", ex.Message, Logger.ClsLogger.Levels.WARN);
            }
            return chart2D;
        }

        /// <summary>
        /// 
        /// Has any chart changed, or what is in the collection changed (additions or deletions)
        /// 
        /// </summary>
        public bool HasChanged
        {
            get
            {
                bool bResults = false;
                // Every chart is checked, even after one has reported true, and the collection
                // flag gives true regardless of the charts.
                foreach (CloseableTabItem item in this.tabControl.Items)
                {
                    UcChart2D chart2D = item.Content as UcChart2D;
                    if (chart2D.HasChanged)
                        bResults = true;
                }

                if (_CollectionHasChanged)
                    return true;
                else
                    return bResults;

            }
            // Setting false clears both the flag and every chart's own state, so the getter
            // returns false until something changes again.
            set
            {
                foreach (CloseableTabItem item in this.tabControl.Items)
                {
                    UcChart2D chart2D = item.Content as UcChart2D;
                    chart2D.HasChanged = value;
                }

                _CollectionHasChanged = value;
            }
        }

        #endregion
    }
}
