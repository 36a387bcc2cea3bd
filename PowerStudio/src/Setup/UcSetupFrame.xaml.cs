/*
 * Builds a tab control of six setup groups, each tab hosting its own presentation frame, and fills
 * every frame's mode, filter and voltage range combo boxes from the connected instrument. The
 * constructor creates the frames and keys them 1 to 6 in a dictionary; PopuPanels then walks that
 * dictionary so all groups get identical choice lists. presFrame1 keeps a direct reference to the
 * group A frame. PopuPanels must run after construction, and its instrument must carry a
 * connection with a device object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PowerLink;

namespace PowerStudio.Setup
{
    /// <summary>
    /// Interaction logic for UcSetupFrame.xaml
    /// </summary>
    public partial class UcSetupFrame : UserControl
    {
        
        /// <summary>
        /// Set by PopuPanels; null until then.
        /// </summary>
        private UserData.ClsInstrument Instrument;

         /// <summary>
         /// Replaced by the first frame built in the constructor, so the instance created here is
         /// never placed in a tab.
         /// </summary>
         PresentationFrame.UcPresentationFrame presFrame1 = new PresentationFrame.UcPresentationFrame();

        /// <summary>
        /// Keys 1 to 6 match the tab order.
        /// </summary>
        Dictionary<int, PresentationFrame.UcPresentationFrame> PresentationFrameDict = new Dictionary<int, PresentationFrame.UcPresentationFrame>();

        public UcSetupFrame()
        {
            InitializeComponent();

            for (int i = 1; i <= 6; i++)
            {
                Util.UcTabItem tabItem = new Util.UcTabItem();
                // 64 + i gives the capital letters A to F for i = 1 to 6; for example, i = 3 gives
                // 67, which is 'C'.
                tabItem.Header.Text = String.Format("Group {0}", (char)(64 + i));
                PresentationFrame.UcPresentationFrame frame = new PresentationFrame.UcPresentationFrame();

                // backward compatibility - set presFrame1 to the first frame in the collection
                if (i == 1)
                {
                    presFrame1 = frame;
                }
                PresentationFrameDict.Add(i, frame);
                tabItem.Content = frame;
                groupTabControl.Items.Add(tabItem);
            }
        }

        public void PopuPanels(UserData.ClsInstrument instrument)
        {
            Instrument = instrument;

            // FILL THE SET UP PANELS
	        //ADD MODES AND FILTERS
            foreach (var item in PresentationFrameDict)
            {
                // Both lists are cleared before refilling, so repeated calls for another
                // instrument do not pile up entries.
                item.Value.modePanel.modeComboBox.Items.Clear();
                item.Value.modePanel.filterComboBox.Items.Clear();
            }
            foreach (ClsParam<Mode> m in instrument.PMConnection.PMxxxx.Modes)
            {
                foreach (var item in PresentationFrameDict)
                {
                    item.Value.modePanel.modeComboBox.Items.Add(m.Name);
                }
            }

            //DEVICES WITHOUT MODES (I.E. PM61 PM62) DONT HAVE FILTERS
            if (instrument.PMConnection.PMxxxx.Filters != null)
            {
                foreach (ClsParam<Filter> f in instrument.PMConnection.PMxxxx.Filters)
                {
                    foreach (var item in PresentationFrameDict)
                    {
                        item.Value.modePanel.filterComboBox.Items.Add(f.Name);
                    }
                }
            }
            else
            {
                // A null filter list hides the filter box and its label in every group, rather
                // than leaving them empty.
                foreach (var item in PresentationFrameDict)
                {
                    item.Value.modePanel.filterComboBox.Visibility = Visibility.Hidden;
                    item.Value.modePanel.filterLabel.Visibility = Visibility.Hidden;
                }
            }

            //VOLTAGE RANGES...
            List<string> voltageRanges = Instrument.PMConnection.PMxxxx.ListVoltageRanges();
            foreach (var item in PresentationFrameDict)
            {
                // The ranges are fetched once and then copied into each group's range combo box
                // after it is cleared.
                item.Value.voltagePanel.voltageRangePanel.rangeComboBox.Items.Clear();
                foreach (var range in voltageRanges)
                {
                    item.Value.voltagePanel.voltageRangePanel.rangeComboBox.Items.Add(range);
                }
            }
        }

        private void groupTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
