/*
 * Keeps the chart tabs of one measure frame in step with the instrument list. Each tab's content
 * is cast to UcChart2D, and the instrument combo box in that chart's ribbon holds an instrument
 * header. The static helpers below walk the frame's tab items to remove, refill, clear or restart
 * those charts.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using PowerStudio.UserData;
using PowerStudio.Util;

namespace PowerStudio.Chart2D
{
    public static class ClsChartController
    {
        /// <summary>
        /// Removes every tab whose chart currently selects the given header. Each chart must have a
        /// selection, because SelectedValue.ToString() is called on every one.
        /// </summary>
        public static void RemoveChartForPM(Measure.UcMeasureFrame measureFrame, string header)
        {
            // Matching indexes are collected first and removed only after the loop ends, because
            // the Items collection must not change while the foreach enumerates it.
            Stack<int> removeStack = new Stack<int>();
            int index = 0;
            foreach (CloseableTabItem item in measureFrame.chartTabControl.tabControl.Items)
            {
                UcChart2D chart = (UcChart2D)item.Content;
                string selectedPMValue = chart.chartRibbon.pmPanel.instrumentComboBox.SelectedValue.ToString();
                if (selectedPMValue == header)
                    removeStack.Push(index);
                index++;
            }
            // Popping removes from the highest index down, so earlier removals don't shift the
            // ones still pending. For example, matches at 1 and 3 remove index 3 first, then index
            // 1.
            while (removeStack.Count > 0)
            {
                measureFrame.chartTabControl.tabControl.Items.RemoveAt(removeStack.Pop());                
            }
        }

        /// <summary>
        /// Refills each chart's instrument combo box from ClsSettingData.Instruments. The old
        /// selection is read before Items.Clear and assigned back afterwards, so the chart keeps
        /// the same header where it still exists.
        /// </summary>
        public static void UpdatePMCombo(Measure.UcMeasureFrame measureFrame)
        {
            foreach (CloseableTabItem item in measureFrame.chartTabControl.tabControl.Items)
            {
                // An exception on one tab is swallowed, so the remaining tabs are still refilled.
                try
                {
                    UcChart2D chart = (UcChart2D)item.Content;
                    // Read before clearing, since clearing the items drops the current selection.
                    string selectedValue = chart.chartRibbon.pmPanel.instrumentComboBox.SelectedValue.ToString();

                    chart.chartRibbon.pmPanel.instrumentComboBox.Items.Clear();
                    foreach (ClsInstrument instrument in ClsSettingData.Instruments)
                    {
                        chart.chartRibbon.pmPanel.instrumentComboBox.Items.Add(instrument.Header);
                    }
                    chart.chartRibbon.pmPanel.instrumentComboBox.SelectedValue = selectedValue;

                }
                catch
                {
                    
                }
            }
        }

        public static void ClearAllCharts(Measure.UcMeasureFrame measureFrame)
        {
            measureFrame.chartTabControl.tabControl.Items.Clear();
        }

        /// <summary>
        /// Calls Restart on the chart in each tab, in tab order.
        /// </summary>
        public static void RestartCharts(Measure.UcMeasureFrame measureFrame)
        {
            foreach (CloseableTabItem item in measureFrame.chartTabControl.tabControl.Items)
            {
                UcChart2D chart = item.Content as UcChart2D;
                chart.Restart();
            }
        }
    }
}
