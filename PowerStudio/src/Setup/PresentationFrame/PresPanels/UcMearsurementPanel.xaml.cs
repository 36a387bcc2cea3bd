/*
 * Shows measurement choice checkboxes and adapts them to one instrument and wiring group. The
 * constructor labels the three harmonic selector controls and strips the watts one down to a text
 * block. SetupLayout is then called with an instrument and group index. It collapses or moves
 * checkboxes and sets the harmonic order ranges. The select-all and clear-all command handlers
 * search the visual tree under the command sender and set each usable CheckBox found. ClsMeasSetup
 * holds a grid row, column and visibility and raises a change notification on every set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using PowerStudio.Harmonics;
using PowerStudio.UserData;
using PowerLink;
using Path = System.Windows.Shapes.Path;

namespace PowerStudio.Setup.PresentationFrame.PresPanels
{
    /// <summary>
    /// Interaction logic for UcMearsurementPanel.xaml
    /// </summary>
    public partial class UcMearsurementPanel : UserControl
    {
        #region Data
        // ReSharper disable RedundantDefaultFieldInitializer
        ObservableCollection<ClsMeasSetup> _MeasSetupOC = new ObservableCollection<ClsMeasSetup>();
        // ReSharper restore RedundantDefaultFieldInitializer
        #endregion Data
        #region Access
        public ObservableCollection<ClsMeasSetup> MeasSetupOC
        {
            get { return _MeasSetupOC; }
            // Replaces the whole collection and raises this control's PropertyChanged with
            // "MeasSetupOC". There is no equality check, so assigning the same instance still
            // notifies.
            set { _MeasSetupOC = value; onPropertyChanged(this, "MeasSetupOC"); }
        }
        #endregion Access
        #region Constructor
        public UcMearsurementPanel()
        {
            InitializeComponent();
            voltHarmonyCheckBox.mainCheckBox.Content = "Volts Harmonics";
            ampHarmonyCheckBox.mainCheckBox.Content = "Amps Harmonics";
            wattHarmonyCheckBox.mainCheckBox.Content = "Watts Harmonics";
            // The watts harmonic control loses its min/max range and its odd/even choices, each
            // both disabled and collapsed, and shows HarmTextBlock in their place.
            wattHarmonyCheckBox.harmony.minMax.IsEnabled = false;
            wattHarmonyCheckBox.harmony.minMax.Visibility = Visibility.Collapsed;
            wattHarmonyCheckBox.harmony.oddEvenRadioButton.IsEnabled = false;
            wattHarmonyCheckBox.harmony.oddEvenRadioButton.Visibility = Visibility.Collapsed;
            wattHarmonyCheckBox.harmony.oddRadioButton.IsEnabled = false;
            wattHarmonyCheckBox.harmony.oddRadioButton.Visibility = Visibility.Collapsed;
            wattHarmonyCheckBox.harmony.HarmTextBlock.Visibility = Visibility.Visible;
            
        }
        /// <summary>
        /// Runs four instrument-type switches in order after the wiring check. Apart from sumres,
        /// nothing here is set back to Visible. A second call for another instrument therefore
        /// keeps every box an earlier call collapsed.
        /// </summary>
        public void SetupLayout(ClsInstrument inst, int groupIdx)
        {
            // The three-phase Delta_3 and Star_3 wirings hide sumres, and every other wiring shows
            // it.
            switch (inst.PhysicalGroupDict[groupIdx].Wiring)
            {
                case Wiring.Delta_3:
                case Wiring.Star_3:
                    sumresCheckBox.Visibility = Visibility.Collapsed;
                    break;

                default:
                    sumresCheckBox.Visibility = Visibility.Visible;
                    break;
            }
            // Only Pmi and Pm8xx keep these 18 boxes. Every other type collapses all of them here
            // before the later switches run.
            switch (inst.InstrumentType)
            {
                case InstrumentType.Pmi:
                case InstrumentType.Pm8xx:
                    break;
                    
                default:
                    vfCheckBox.Visibility = Visibility.Collapsed;
                    afCheckBox.Visibility = Visibility.Collapsed;
                    wfCheckBox.Visibility = Visibility.Collapsed;
                    vafCheckBox.Visibility = Visibility.Collapsed;
                    varfCheckBox.Visibility = Visibility.Collapsed;
                    pffCheckBox.Visibility = Visibility.Collapsed;
                    vrmnfCheckBox.Visibility = Visibility.Collapsed;
                    armnfCheckBox.Visibility = Visibility.Collapsed;
                    hrCheckBox.Visibility = Visibility.Collapsed;
                    whrCheckBox.Visibility = Visibility.Collapsed;
                    vahrCheckBox.Visibility = Visibility.Collapsed;
                    varhrCheckBox.Visibility = Visibility.Collapsed;
                    ahrCheckBox.Visibility = Visibility.Collapsed;
                    wavCheckBox.Visibility = Visibility.Collapsed;
                    pfavCheckBox.Visibility = Visibility.Collapsed;
                    cvarCheckBox.Visibility = Visibility.Collapsed;
                    vahfCheckBox.Visibility = Visibility.Collapsed;
                    varhfCheckBox.Visibility = Visibility.Collapsed;
                    break;
            }
            // Traced per type: Pmi kept vrmnf/armnf above and loses them here. Ami already lost
            // them above, and Pm8xx keeps both. Any other type, such as Pm8, Am8 or Pac263, lost
            // vrmnf/armnf above and now also loses vrmn/armn.
            switch (inst.InstrumentType)
            {
                case InstrumentType.Pmi:
                case InstrumentType.Ami:
                    vrmnfCheckBox.Visibility = Visibility.Collapsed;
                    armnfCheckBox.Visibility = Visibility.Collapsed;
                    break;

                case InstrumentType.Pm8xx:
                    break;

                default:
                    vrmnCheckBox.Visibility = Visibility.Collapsed;
                    armnCheckBox.Visibility = Visibility.Collapsed;
                    break;
            }
            // Both peak boxes are hidden, and wf moves to row 6, column 3, and pff to row 7. For
            // Pm8 and Pac263, wf and pff were already collapsed by the first switch, so the move
            // is only seen on Pmi.
            switch (inst.InstrumentType)
            {
                case InstrumentType.Pm8:
                case InstrumentType.Pmi:
                case InstrumentType.Pac263:
                    vpkCheckBox.Visibility = Visibility.Collapsed;
                    apkCheckBox.Visibility = Visibility.Collapsed;
                    Grid.SetRow(wfCheckBox, 6);
                    Grid.SetColumn(wfCheckBox, 3);
                    Grid.SetRow(pffCheckBox, 7);
                    break;

                // Same peak hiding and moves as above, plus seven boxes the first switch left
                // visible for Pm8xx. whr, vahr and varhr stay visible.
                case InstrumentType.Pm8xx:
                    vpkCheckBox.Visibility = Visibility.Collapsed;
                    apkCheckBox.Visibility = Visibility.Collapsed;
                    Grid.SetRow(wfCheckBox, 6);
                    Grid.SetColumn(wfCheckBox, 3);
                    Grid.SetRow(pffCheckBox, 7);
                    hrCheckBox.Visibility = Visibility.Collapsed;
                    ahrCheckBox.Visibility = Visibility.Collapsed;
                    wavCheckBox.Visibility = Visibility.Collapsed;
                    pfavCheckBox.Visibility = Visibility.Collapsed;
                    cvarCheckBox.Visibility = Visibility.Collapsed;
                    vahfCheckBox.Visibility = Visibility.Collapsed;
                    varhfCheckBox.Visibility = Visibility.Collapsed;
                    break;

                // Hides the signed peak boxes, r, x and the fundamental RMS panel inside the THD
                // control. Only rows change: vpk goes to row 2, while apk and voltAmpsReactive
                // share row 3 in their existing columns.
                case InstrumentType.Ami:
                case InstrumentType.Am8:
                    vpkpCheckBox.Visibility = Visibility.Collapsed;
                    vpknCheckBox.Visibility = Visibility.Collapsed;
                    apkpCheckBox.Visibility = Visibility.Collapsed;
                    apknCheckBox.Visibility = Visibility.Collapsed;
                    rCheckBox.Visibility = Visibility.Collapsed;
                    xCheckBox.Visibility = Visibility.Collapsed;
                    thdCheckBox.thdControls.fundRMSStackPanel.Visibility = Visibility.Collapsed;
                    Grid.SetRow(vpkCheckBox, 2);
                    Grid.SetRow(apkCheckBox, 3);
                    Grid.SetRow(voltAmpsReactiveCheckBox, 3);
                    break;
                default:
                    break;
            }

            // THD orders start at 2 and harmonic selectors at 1. The upper limit is 50 for Pm8,
            // Pm8xx, Am8 and Pac263, and 99 for Pmi and Ami. Any other type matches no case and
            // keeps the ranges the child controls already had.
            switch (inst.InstrumentType)
            {
                case InstrumentType.Pm8:
                case InstrumentType.Pm8xx:
                case InstrumentType.Am8:
                case InstrumentType.Pac263:
                    thdCheckBox.thdControls.minMax.SetMinMax(2, 50);
                    voltHarmonyCheckBox.harmony.minMax.SetMinMax(1, 50);
                    ampHarmonyCheckBox.harmony.minMax.SetMinMax(1, 50);
                    wattHarmonyCheckBox.harmony.minMax.SetMinMax(1, 50);
                    break;

                case InstrumentType.Pmi: 
                case InstrumentType.Ami:
                    thdCheckBox.thdControls.minMax.SetMinMax(2, 99);
                    voltHarmonyCheckBox.harmony.minMax.SetMinMax(1, 99);
                    ampHarmonyCheckBox.harmony.minMax.SetMinMax(1, 99);
                    wattHarmonyCheckBox.harmony.minMax.SetMinMax(1, 99);
                    break;
            }
        }
        #endregion Constructor
        #region Event Handlers
        /// <summary>
        /// Raised by the MeasSetupOC setter, with this control as sender.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The sender is cast to Visual, so it must be a visual element or the cast throws. Every
        /// CheckBox beneath it is collected and then checked.
        /// </summary>
        private void CommandBinding_SelectAllChecksExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            List<CheckBox> chkboxlist = GetCheckBoxes((Visual)sender);
            SetCheckBoxes(chkboxlist, true);
        }

        /// <summary>
        /// Same search as select-all, but it unchecks the boxes found.
        /// </summary>
        private void CommandBinding_ClearAllChecksExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            List<CheckBox> chkboxlist = GetCheckBoxes((Visual)sender);
            SetCheckBoxes(chkboxlist, false);
        }
        #endregion Event Handlers
        #region Internal Methods

        /// <summary>
        /// Skips disabled boxes and boxes that are not visible, including those collapsed by
        /// SetupLayout. Those boxes keep their current state. IsVisible is also false when any
        /// ancestor is hidden.
        /// </summary>
        private static void SetCheckBoxes(IEnumerable<CheckBox> CheckBoxes, bool Checked)
        {
            foreach (CheckBox chkbox in CheckBoxes)
            {
                if (chkbox.IsEnabled && chkbox.IsVisible)
                    chkbox.IsChecked = Checked;
            }
        }

        /// <summary>
        /// Depth-first walk through the visual children in tree order, returning a flat list. When
        /// a child is a CheckBox it is added and its own children are not searched. Every other
        /// child is searched recursively.
        /// </summary>
        private static List<CheckBox> GetCheckBoxes(Visual parent)
        {
            var retlist = new List<CheckBox>();

            int cnt = VisualTreeHelper.GetChildrenCount(parent);
            for (int x = 0; x < cnt; x++)
            {
                var visual = (Visual)VisualTreeHelper.GetChild(parent, x);
                // This is an exact type match, so an instance of a class derived from CheckBox is
                // not added; the search goes into its children instead.
                if (visual != null && visual.GetType() == typeof(CheckBox))
                    retlist.Add((CheckBox)visual);
                else
                    retlist.AddRange(GetCheckBoxes(visual));
            }

            return retlist;
        }
        #endregion Internal Methods
    }

    #region Class ClsMeasSetups
    /// <summary>
    /// Holds one grid placement (Row, Col) and a Visibility for binding.
    /// </summary>
    public class ClsMeasSetup : INotifyPropertyChanged
    {
        private int _Row;
        private int _Col;
        private Visibility _Vis;
        #region Access
        public int Row
        {
            get { return _Row; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                _Row = value;
                onPropertyChanged(this, "Row");
            }
        }
        public int Col
        {
            get { return _Col; }
            set
            {
                _Col = value;
                onPropertyChanged(this, "Col");
            }
        }

        public Visibility Vis
        {
            get { return _Vis; }
            set
            {
                _Vis = value;
                onPropertyChanged(this, "Vis");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers the event is null and nothing is raised. The sender passed in is
        /// forwarded as given.
        /// </summary>
        void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }
        #endregion Access
    }
    #endregion Class ClsMeasSetups
}
