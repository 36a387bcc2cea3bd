/*
 * Lets the user choose a shunt and a current range, and converts between the range shown and its
 * index in the instrument's range list. InitCurrentPanel must run first, because it stores the
 * connection that the other members read and fills the shunt list. Choosing a shunt refills the
 * range list through the SelectionChanged handler. Index conversion works by matching text,
 * because this panel can insert an extra Auto Up Only entry into the range list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using PowerLink;
using PowerStudio.UserData;
using PowerStudio.Logger;

namespace PowerStudio.Setup.PresentationFrame.PresPanels
{
    /// <summary>
    /// Interaction logic for UcCurrentPanel.xaml
    /// </summary>
    public partial class UcCurrentPanel : UserControl
    {
        private const string AutoRange = "Auto";
        private const string AutoUpOnlyRange = "Auto Up Only";

        private ClsInstrument _Instrument;
        private ClsInstLink PMxxxx;

        public UcCurrentPanel()
        {
            InitializeComponent();
        }

        public void InitCurrentPanel(ClsInstrument inst, int groupIdx)
        {
            _Instrument = inst;
            PMxxxx = _Instrument.PMConnection.PMxxxx;

            shuntComboBox.Items.Clear();
            List<string> list = PMxxxx.ListParamNames<Shunt>(ref PMxxxx.Shunts);
            foreach (string item in list)
            {
                shuntComboBox.Items.Add(item);
            }
            // When the shunt list is not empty, selecting index 0 raises SelectionChanged, which
            // fills the range list for the first shunt.
            shuntComboBox.SelectedIndex = 0;

            // NOTE: not allow to change shunt for Inverter
            if (PMxxxx.Identity.PMType == InstrumentType.Inverter)
            {
                shuntComboBox.IsEnabled = false;
            }
            else
            {
                shuntComboBox.IsEnabled = true;
            }
        }

        public int GetAmpRangeIndex()
        {
            try
            {
                // Before InitCurrentPanel has run, this returns 0, and SetAmpRangeCombo returns
                // without acting.
                if (PMxxxx == null) return 0;

                Shunt shunt = PMxxxx.Shunts[shuntComboBox.SelectedIndex].Type;
                List<string> list = PMxxxx.ListAmpRanges(shunt);

                // NOTE: Must use this way of finding the correct index because the ComboBox has "Auto" item in front of AmpsRange
                string sampRange = currentRangePanel.rangeComboBox.SelectedItem.ToString();
                // Example: the instrument list Auto, 1A, 5A is shown as Auto, Auto Up Only, 1A,
                // 5A. Choosing 5A is position 3 in the ComboBox, but this returns 2. Auto Up Only
                // has no match, so it returns 0, the same as the first entry.
                int? selIndex = null;
                foreach (string sRange in list)
                {
                    if (sampRange == sRange)
                    {
                        selIndex = list.IndexOf(sRange);
                        break;
                    }
                }
                return selIndex.HasValue ? selIndex.Value : 0;
            }
            catch (Exception ex)
            {
                ClsLogger.Error("UcCurrentPanel", "GetAmpRangeIndex", ex.Message, ClsLogger.Levels.DEBUG);
                return 0;
            }
        }

        public void SetAmpRangeCombo(int index)
        {
            try
            {
                if (PMxxxx == null) return;

                int shunt = (int)PMxxxx.Shunts[shuntComboBox.SelectedIndex].Type;
                // An index past the end of this shunt's range table throws and is only logged. If
                // no ComboBox entry has the same peak text, the selection is left as it was.
                string range = PMxxxx.AmpRanges[shunt][index].PeakString;
                foreach (string item in currentRangePanel.rangeComboBox.Items)
                {
                    if (item == range)
                    {
                        currentRangePanel.rangeComboBox.SelectedIndex = currentRangePanel.rangeComboBox.Items.IndexOf(item);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ClsLogger.Error("UcCurrentPanel", "SetAmpRangeCombo", ex.Message, ClsLogger.Levels.DEBUG);
            }
        }

        public Boolean IsAutoUpOnly
        {
            get
            {
                // Needs a selection in the range list, since SelectedItem is otherwise null.
                if (currentRangePanel.rangeComboBox.SelectedItem.ToString() == AutoUpOnlyRange) return true;
                return false;
            }
            set
            {
                // Assigning false leaves the selection unchanged; assigning true has no effect
                // when the instrument type did not add an Auto Up Only entry.
                if (value == true)
                {
                    foreach (string item in currentRangePanel.rangeComboBox.Items)
                    {
                        if (item == AutoUpOnlyRange)
                        {
                            currentRangePanel.rangeComboBox.SelectedIndex = currentRangePanel.rangeComboBox.Items.IndexOf(item);
                            break;
                        }
                    }
                }
            }
        }

        private void shuntComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the shunt list sets SelectedIndex to -1 and still raises this event, so
            // this check skips that case.
            if (shuntComboBox.SelectedIndex >= 0)
            {
                PopulateAmpRangeCombo();
            }
        }

        private void PopulateAmpRangeCombo()
        {
            try
            {
                Shunt shunt = PMxxxx.Shunts[shuntComboBox.SelectedIndex].Type;
                List<string> list = PMxxxx.ListAmpRanges(shunt);

                if (list != null)
                {
                    // The old position is restored, not the old text, so after a shunt change the
                    // same position may hold a different range.
                    int index = currentRangePanel.rangeComboBox.SelectedIndex;
                    currentRangePanel.rangeComboBox.Items.Clear();
                    foreach (string range in list)
                    {
                        currentRangePanel.rangeComboBox.Items.Add(range);

                        // NOTE: Auto Up Only is only supported for 319X control card
                        if (range == AutoRange)
                        {
                            // Auto Up Only goes right after Auto, and only for the _3192, _373xxx
                            // and _3193 types. For these types, every later entry sits one place
                            // lower than in the instrument's list.
                            if (_Instrument.InstrumentType == PowerLink.InstrumentType._3192 ||
                                _Instrument.InstrumentType == PowerLink.InstrumentType._373xxx ||
                                _Instrument.InstrumentType == PowerLink.InstrumentType._3193)
                            {
                                currentRangePanel.rangeComboBox.Items.Add(AutoUpOnlyRange);
                            }
                        }
                    }
                    currentRangePanel.rangeComboBox.SelectedIndex = index;
                }
            }
            catch (Exception ex)
            {
                ClsLogger.Error("UcCurrentPanel", "PopulateAmpRangeCombo", ex.Message, ClsLogger.Levels.DEBUG);
            }
        }
    }
}
