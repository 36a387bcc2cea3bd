#region File Description
//=============================================================================
// UcChart2D.xaml.cs
//
// Do general housekeeping keeping track of what is displayed,
// making the tooltip, and watching for change of the underlying control.
//=============================================================================
#endregion
using System;
using System.Windows;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Ribbon;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using PowerLink;
using PowerStudio.Util;
using PowerStudio.Logger;
using PowerStudio.UserData;
using PowerStudio.Chart2D;
using System.Collections.Generic;
using ClsLogger = PowerStudio.Logger.ClsLogger;

namespace PowerStudio.Chart2D
{
    public partial class UcChart2D : UserControl
    {

        #region Variables
        /// <summary>
        /// Public flag that event handlers set to true when the user changes the instrument,
        /// channel or a measure outside a PriorSetupParams replay; nothing in this class sets it
        /// back to false, so whoever reads it must clear it.
        /// </summary>
        public bool HasChanged
        {
            set { _HasChanged = value; }
            get { return _HasChanged; }
        }
        private bool _HasChanged = false;
        /// <summary>
        /// Lower bound (1e-5) given to each log-scaled waveform slider when its measure is ticked.
        /// </summary>
        private const double MINIMUM = 0.0001 * 0.1;
        /// <summary>
        /// Guards the one-time work in Load, which fills the instrument combo and picks its first
        /// entry.
        /// </summary>
        private bool FirstTime = true;
        public ClsGlobal.ChartTypeEnum ChartType;
        /// <summary>
        /// Auto-range flags: while true, the next Waveform or Histogram pass recomputes that
        /// measure's range from live data and pushes it to its slider. The *Set methods and
        /// Histogram clear them, and SetInitValues sets all six back to true.
        /// </summary>
        private bool AmpWaveInit = true;
        private bool VoltWaveInit = true;
        private bool WattWaveInit = true;
        private bool AmpHarmInit = true;
        private bool VoltHarmInit = true;
        private bool WattHarmInit = true;
        /// <summary>
        /// Which measures are in use: the Wave flags pick the traces a Waveform pass draws, and the
        /// Harm flags pick the single measure a Histogram pass fetches and colours.
        /// </summary>
        public bool AmpWaveSelected = false;
        public bool VoltWaveSelected = false;
        public bool WattWaveSelected = false;
        public bool AmpHarmSelected = false;
        public bool VoltHarmSelected = false;
        public bool WattHarmSelected = false;

        /// <summary>
        /// Header of the chosen instrument; StartChart draws and subscribes only once this is
        /// non-empty.
        /// </summary>
        private string PMName = "";
        /// <summary>
        /// Link used to fetch results; while it is null, Waveform and Histogram draw nothing.
        /// </summary>
        public ClsInstLink PMxxxx = null;
        private ClsPMConnection PMConnection = null;
        public ClsInstrument Instrument = null;
        public PowerLink.InstChNum SelectedChannel = InstChNum.eIC_1;
        public int SelectedGroup = 1;
        /// <summary>
        /// Gates leftLabelLogSlider_Slide. The checked helpers and PriorSetup set it; the unchecked
        /// handlers clear it.
        /// </summary>
        private bool InitializedFlag = false;
        private InstrumentType InstrType;

        private string HarmUnit = "";
        /// <summary>
        /// Per-instrument ceilings set in SetUpForInstrument; GetScales multiplies the unscaled
        /// values by the channel scaling to give VoltTop and AmpTop, which become the slider
        /// maxima.
        /// </summary>
        private double VoltTopUnscaled = 5000;
        private double AmpTopUnscaled = 2000;
        private double VoltTop = 5000;
        private double AmpTop = 2000;
        /// <summary>
        /// Maximum of the watt slider. Waveform recomputes it as AmpPKRange * VoltPKRange * 100 and
        /// never lets it fall below 9000.
        /// </summary>
        private double WattTop = 9000;
        /// <summary>
        /// Largest absolute sample found during auto-range passes. Nothing in this class resets
        /// them, so each only grows across passes.
        /// </summary>
        private float voltMax = 0;
        private float ampMax = 0;
        private float wattMax = 0;

        /// <summary>
        /// Channel scaling read by GetScales; multiplies every entry of the range tables and the
        /// unscaled tops.
        /// </summary>
        private double VoltScale = 1;
        private double AmpScale = 1;
        private Brush AxisBrush = Brushes.Black;
        /// <summary>
        /// Half-height of each trace in measured units: a sample equal to +PKRange lands on the top
        /// of the plot and -PKRange on the bottom.
        /// </summary>
        public double VoltPKRange = 10;
        public double AmpPKRange = 100;
        public double WattPKRange = 1000;
        /// <summary>
        /// Plot geometry in canvas pixels. WaveformDimensions or HistogramDimensions refills these
        /// from the canvas size at the start of every draw, and the axis and drawing code read them
        /// afterwards.
        /// </summary>
        private double XLo, XHi;
        private double YCentre;
        private double YLo, YHi;
        private double XAxisHi;
        private double YAxisHi;
        private double CWidth;
        private double XBorder;
        private double YBorder;
        private double XExtra;
        private double YExtra;
        private double ArrowSize = 5;
        /// <summary>
        /// Full scale of the harmonic chart, in percent of the fundamental; PercentageRecip is 100
        /// / Percentage. Example: Percentage 25 gives a reciprocal of 4, so a harmonic at 10% of
        /// the fundamental fills 40% of the plot height.
        /// </summary>
        public double Percentage = 100;
        private double PercentageRecip = 1;
        /// <summary>
        /// Full-scale percentage remembered separately for each harmonic measure, so switching
        /// radio buttons restores that measure's zoom.
        /// </summary>
        public double APercentage = 100;
        public double VPercentage = 100;
        public double WPercentage = 100;
        /// <summary>
        /// Fills for harmonic bars and the legend rectangle; InitColours replaces these with
        /// configured gradients.
        /// </summary>
        private LinearGradientBrush GreenGradientBrush = new LinearGradientBrush();
        private LinearGradientBrush BlueGradientBrush = new LinearGradientBrush();
        private LinearGradientBrush RedGradientBrush = new LinearGradientBrush();
        /// <summary>
        /// True only while PriorSetupParams is replaying a saved setup; handlers test it so the
        /// replayed clicks do not mark the chart as changed.
        /// </summary>
        private bool HasPriorSetup = false;

        /// <summary>
        /// Saved setup stored by PriorSetupParams and applied by PriorSetup.
        /// </summary>
        private string PriorHeader = "";
        private bool PriorVoltWaveSelected = false;
        private bool PriorAmpWaveSelected = false;
        private bool PriorWattWaveSelected = false;
        private bool PriorVoltHarmSelected = false;
        private bool PriorAmpHarmSelected = false;
        private bool PriorWattHarmSelected = false;

        private double PriorVoltPKRange = 100;
        private double PriorAmpPKRange = 100;
        private double PriorWattPKRange = 100;
        private double PriorVPercentage = 100;
        private double PriorAPercentage = 100;
        private double PriorWPercentage = 100;

        private PowerLink.InstChNum PriorSelectedChannel = PowerLink.InstChNum.eIC_1;
        private int PriorSelectedGroup = 1;
        #endregion
        #region Constructors 

        /// <summary>
        /// InitializeComponent must run first because Init wires handlers on named XAML elements,
        /// and ChartType must be set before Init because Init and Load branch on it.
        /// </summary>
        public UcChart2D(ClsGlobal.ChartTypeEnum chartType)
        {
            InitializeComponent();
            ChartType = chartType;

            Init();
            Load();

        }
        /// <summary>
        /// Parameterless form used by XAML; defaults to the waveform chart.
        /// </summary>
        public UcChart2D()
        {
            InitializeComponent();
            ChartType = ClsGlobal.ChartTypeEnum.Waveform;
            Init();
            Load();
        }

        #endregion
        #region INIT
        /// <summary>
        /// Builds the brushes, creates the channel buttons, hides sliders and tooltip, and wires
        /// every ribbon handler. This must finish before Load, because Load's combo selection fires
        /// Instrument_SelectionChanged and the checkbox handlers.
        /// </summary>
        private void Init()
        {
            InitColours();
            // Six channel buttons are created disabled; EnableChannelButtons later enables as many
            // as the instrument uses.
            ShowForCount(6);

            toolTipLabel.Visibility = Visibility.Hidden;
            leftLabelLogSlider.Visibility = Visibility.Hidden;
            rightLabelLogSlider1.Visibility = Visibility.Hidden;
            rightLabelLogSlider2.Visibility = Visibility.Hidden;

            // Each label slider exposes an inner LogSlider whose ValueChanged drives the redraw
            // handlers below.
            leftLabelLogSlider.LogSlider.ValueChanged += leftLabelLogSlider_Slide;
            rightLabelLogSlider1.LogSlider.ValueChanged += rightLabelLogSlider1_Slide;
            rightLabelLogSlider2.LogSlider.ValueChanged += rightLabelLogSlider2_Slide;

            // Choosing an instrument in the ribbon runs SetUpForInstrument.
            chartRibbon.pmPanel.instrumentComboBox.SelectionChanged += Instrument_SelectionChanged;

            chartRibbon.radioMeasurePanel.ampCheckBox.Checked += ampCheckBox_Checked;
            chartRibbon.radioMeasurePanel.ampCheckBox.Unchecked += ampCheckBox_Unchecked;
            chartRibbon.radioMeasurePanel.voltCheckBox.Checked += voltCheckBox_Checked;
            chartRibbon.radioMeasurePanel.voltCheckBox.Unchecked += voltCheckBox_Unchecked;
            chartRibbon.radioMeasurePanel.wattCheckBox.Checked += wattCheckBox_Checked;
            chartRibbon.radioMeasurePanel.wattCheckBox.Unchecked += wattCheckBox_Unchecked;
            chartRibbon.radioMeasurePanel.ampRadioButton.Checked += ampRadioButton_Checked;
            chartRibbon.radioMeasurePanel.ampRadioButton.Unchecked += ampRadioButton_Unchecked;
            chartRibbon.radioMeasurePanel.voltRadioButton.Checked += voltRadioButton_Checked;
            chartRibbon.radioMeasurePanel.voltRadioButton.Unchecked += voltRadioButton_Unchecked;
            chartRibbon.radioMeasurePanel.wattRadioButton.Checked += wattRadioButton_Checked;
            chartRibbon.radioMeasurePanel.wattRadioButton.Unchecked += wattRadioButton_Unchecked;

            // Harmonics uses the left slider as a percentage control with a filled-rectangle
            // legend and hides the data source panel. Waveform uses line legends in red, green and
            // blue to match the volt, amp and watt polylines.
            switch (ChartType)
            {
                case ClsGlobal.ChartTypeEnum.Harmonics:
                    leftLabelLogSlider.Visibility = Visibility.Visible;
                    leftLabelLogSlider.legendLine.Visibility = Visibility.Hidden;
                    rightLabelLogSlider1.legendLine.Visibility = Visibility.Hidden;
                    rightLabelLogSlider2.legendLine.Visibility = Visibility.Hidden;
                    leftLabelLogSlider.legendRectangle.Visibility = Visibility.Visible;
                    rightLabelLogSlider1.legendRectangle.Visibility = Visibility.Visible;
                    rightLabelLogSlider2.legendRectangle.Visibility = Visibility.Visible;
                    chartRibbon.dataSourcePanel.Visibility = Visibility.Collapsed;
                    break;
                case ClsGlobal.ChartTypeEnum.Waveform:
                    leftLabelLogSlider.legendLine.Visibility = Visibility.Visible;
                    rightLabelLogSlider1.legendLine.Visibility = Visibility.Visible;
                    rightLabelLogSlider2.legendLine.Visibility = Visibility.Visible;
                    leftLabelLogSlider.legendLine.Stroke = Brushes.Red;
                    rightLabelLogSlider1.legendLine.Stroke = Brushes.Green;
                    rightLabelLogSlider2.legendLine.Stroke = Brushes.Blue;
                    leftLabelLogSlider.legendRectangle.Visibility = Visibility.Hidden;
                    rightLabelLogSlider1.legendRectangle.Visibility = Visibility.Hidden;
                    rightLabelLogSlider2.legendRectangle.Visibility = Visibility.Hidden;
                    break;
                case ClsGlobal.ChartTypeEnum.None:
                    break;
            }
        }
        #endregion
        #region Load and Setups
        /// <summary>
        /// Stores a saved setup and applies it at once. The parameters list amp harmonics before
        /// volt harmonics, which is not the order of the fields, so callers must pass them in the
        /// declared order.
        /// </summary>
        public void PriorSetupParams(string instHeader, bool voltWaveSelected, bool ampWaveSelected, bool wattWaveSelected, bool ampHarmSelected, bool voltHarmSelected, bool wattHarmSelected, double voltPKRange, double ampPKRange, double wattPKRange, double vPercentage, double aPercentage, double wPercentage, PowerLink.InstChNum selectedChannel, int selectedGroup)
        {
            this.HasPriorSetup = true;
            this.PriorHeader = instHeader;
            this.PriorVoltWaveSelected = voltWaveSelected;
            this.PriorAmpWaveSelected = ampWaveSelected;
            this.PriorWattWaveSelected = wattWaveSelected;
            this.PriorVoltHarmSelected = voltHarmSelected;
            this.PriorAmpHarmSelected = ampHarmSelected;
            this.PriorWattHarmSelected = wattHarmSelected;
            this.PriorVoltPKRange = voltPKRange;
            this.PriorAmpPKRange = ampPKRange;
            this.PriorWattPKRange = wattPKRange;
            this.PriorVPercentage = vPercentage;
            this.PriorAPercentage = aPercentage;
            this.PriorWPercentage = wPercentage;
            this.PriorSelectedChannel = selectedChannel;
            this.PriorSelectedGroup = selectedGroup;
            this.PriorSetup();
        }
        /// <summary>
        /// Applies the saved setup: it selects the instrument by header, sets the measure controls,
        /// restores channel and group, re-reads scales and, for waveforms, restores the saved
        /// ranges. HasPriorSetup stays true throughout so handlers fired by these changes do not
        /// set HasChanged, and it is cleared at the end even when there was nothing to apply.
        /// </summary>
        private void PriorSetup()
        {
            if (this.HasPriorSetup)
            {
                int ix = 0;
                // Items are cast to string, so the combo must hold header strings. Changing
                // SelectedIndex fires Instrument_SelectionChanged, which reconfigures for that
                // instrument; if no header matches, the selection is left as it was.
                foreach (string header in chartRibbon.pmPanel.instrumentComboBox.Items)
                {
                    if (header == this.PriorHeader)
                    {
                        chartRibbon.pmPanel.instrumentComboBox.SelectedIndex = ix;
                        break;
                    }
                    ix++;
                }
                // For harmonics, each saved measure ticks its radio button and restores its
                // percentage. If several saved flags are true, the later ones win, so watt
                // overrides amp, which overrides volt.
                switch (this.ChartType)
                {
                    case ClsGlobal.ChartTypeEnum.Harmonics:
                        this.VPercentage = this.PriorVPercentage;
                        this.APercentage = this.PriorAPercentage;
                        this.WPercentage = this.PriorWPercentage;
                        this.VoltHarmSelected = this.PriorVoltHarmSelected;
                        if (this.VoltHarmSelected)
                        {
                            // Setting IsChecked raises Checked only when the button was not
                            // already checked, so the helper is also called directly to make sure
                            // the slider and flags are updated.
                            chartRibbon.radioMeasurePanel.voltRadioButton.IsChecked = true;
                            this.voltRadioButtonChecked();
                            this.Percentage = this.VPercentage;
                            this.PercentageRecip = 100.0 / this.VPercentage;
                        }
                        this.AmpHarmSelected = this.PriorAmpHarmSelected;
                        if (this.AmpHarmSelected)
                        {
                            chartRibbon.radioMeasurePanel.ampRadioButton.IsChecked = true;
                            this.ampRadioButtonChecked();
                            this.Percentage = this.APercentage;
                            this.PercentageRecip = 100.0 / this.APercentage;
                        }
                        this.WattHarmSelected = this.PriorWattHarmSelected;
                        if (this.WattHarmSelected)
                        {
                            chartRibbon.radioMeasurePanel.wattRadioButton.IsChecked = true;
                            this.wattRadioButtonChecked();
                            this.Percentage = this.WPercentage;
                            this.PercentageRecip = 100.0 / this.WPercentage;
                        }
                        break;
                    case ClsGlobal.ChartTypeEnum.Waveform:
                        // Each checkbox is set to its saved state and the matching helper is
                        // called directly, because assigning an unchanged IsChecked raises no
                        // event.
                        this.VoltWaveSelected = this.PriorVoltWaveSelected;
                        if (this.VoltWaveSelected)
                        {
                            chartRibbon.radioMeasurePanel.voltCheckBox.IsChecked = true;
                            this.voltCheckBoxChecked();
                        }
                        else
                        {
                            chartRibbon.radioMeasurePanel.voltCheckBox.IsChecked = false;
                            this.voltCheckBoxUnchecked();
                        }
                        this.AmpWaveSelected = this.PriorAmpWaveSelected;
                        if (this.AmpWaveSelected)
                        {
                            chartRibbon.radioMeasurePanel.ampCheckBox.IsChecked = true;
                            this.ampCheckBoxChecked();
                        }
                        else
                        {
                            chartRibbon.radioMeasurePanel.ampCheckBox.IsChecked = false;
                            this.ampCheckBoxUnchecked();
                        }
                        this.WattWaveSelected = this.PriorWattWaveSelected;
                        if (this.WattWaveSelected)
                        {
                            chartRibbon.radioMeasurePanel.wattCheckBox.IsChecked = true;
                            this.wattCheckBoxChecked();
                        }
                        else
                        {
                            chartRibbon.radioMeasurePanel.wattCheckBox.IsChecked = false;
                            this.wattCheckBoxUnchecked();
                        }
                        break;
                    case ClsGlobal.ChartTypeEnum.None:
                        break;
                }

                // Checking the channel button fires Rad_Checked when it was not already checked,
                // which recomputes the group and scales and resets the auto-range flags.
                this.SelectedChannel = this.PriorSelectedChannel;
                this.SelectedGroup = this.PriorSelectedGroup;
                if (chartRibbon.radioButtonPanel.RadioButtonDict.ContainsKey(this.SelectedChannel))
                {
                    chartRibbon.radioButtonPanel.RadioButtonDict[this.SelectedChannel].IsChecked = true;
                }

                // Scales and auto-range flags are reset first; the waveform ranges are then
                // restored and pushed to the sliders. The *Set calls clear the Wave init flags, so
                // the next Waveform pass keeps the restored ranges instead of auto-ranging over
                // them.
                this.InitializedFlag = true;
                this.GetScales();
                this.SetInitValues();
                switch (this.ChartType)
                {
                    case ClsGlobal.ChartTypeEnum.Waveform:
                        this.VoltPKRange = this.PriorVoltPKRange;
                        this.VoltWaveSet();
                        this.AmpPKRange = this.PriorAmpPKRange;
                        this.AmpWaveSet();
                        this.WattPKRange = this.PriorWattPKRange;
                        this.WattWaveSet();
                        break;
                }
            }
            // Cleared unconditionally so any later change is treated as a user change.
            this.HasPriorSetup = false;
        }

        /// <summary>
        /// On the first call this shows the measure controls, fills the instrument combo and
        /// selects entry 0, which fires Instrument_SelectionChanged. It then copies the current
        /// control states into the selection flags and starts drawing.
        /// </summary>
        private void Load()
        {
            if (FirstTime)
            {
                FirstTime = false;
                DisplayRadioButtons();
                chartRibbon.pmPanel.FillCombo();
                chartRibbon.pmPanel.instrumentComboBox.SelectedIndex = 0;
            }
            // IsChecked is a nullable bool; a null value converts to false here.
            this.VoltHarmSelected = Convert.ToBoolean(chartRibbon.radioMeasurePanel.voltRadioButton.IsChecked);
            this.AmpHarmSelected = Convert.ToBoolean(chartRibbon.radioMeasurePanel.ampRadioButton.IsChecked);
            this.WattHarmSelected = Convert.ToBoolean(chartRibbon.radioMeasurePanel.wattRadioButton.IsChecked);
            this.VoltWaveSelected = Convert.ToBoolean(chartRibbon.radioMeasurePanel.voltCheckBox.IsChecked);
            this.AmpWaveSelected = Convert.ToBoolean(chartRibbon.radioMeasurePanel.ampCheckBox.IsChecked);
            this.WattWaveSelected = Convert.ToBoolean(chartRibbon.radioMeasurePanel.wattCheckBox.IsChecked);
            this.StartChart();
        }

        /// <summary>
        /// Shows the controls for the chart type and sets defaults: harmonics starts on amps,
        /// waveform on all three traces. Each helper called here draws immediately if an instrument
        /// is ready.
        /// </summary>
        private void DisplayRadioButtons()
        {
            chartRibbon.radioMeasurePanel.ShowForChart(ChartType);
            switch (ChartType)
            {
                case ClsGlobal.ChartTypeEnum.Harmonics:
                    chartRibbon.radioMeasurePanel.voltCheckBox.IsChecked = false;
                    chartRibbon.radioMeasurePanel.ampCheckBox.IsChecked = true;
                    chartRibbon.radioMeasurePanel.wattCheckBox.IsChecked = false;
                    ampRadioButtonChecked();
                    break;
                case ClsGlobal.ChartTypeEnum.Waveform:
                    // The helpers are called directly rather than through the checkboxes, so they
                    // run without setting HasChanged.
                    voltCheckBoxChecked();
                    ampCheckBoxChecked();
                    wattCheckBoxChecked();
                    break;
                case ClsGlobal.ChartTypeEnum.None:
                    break;
            }
        }
        #endregion
        #region Graphics Stuff
        #region Colours
        /// <summary>
        /// Three diagonal gradients running from a light tint at 10% to a dark shade at 90%, used
        /// for harmonic bars and the left legend rectangle: red for volts, green for amps, blue for
        /// watts.
        /// </summary>
        private void InitColours()
        {
            //=======
            // Green
            //=======
            GreenGradientBrush = new LinearGradientBrush();
            GreenGradientBrush.StartPoint = new Point(0, 0);
            GreenGradientBrush.EndPoint = new Point(1, 1);
            var ggs1 = new GradientStop();
            ggs1.Color = Colors.LawnGreen;
            ggs1.Offset = 0.1;
            GreenGradientBrush.GradientStops.Add(ggs1);
            var ggs2 = new GradientStop();
            ggs2.Color = Colors.Green;
            ggs2.Offset = 0.9;
            GreenGradientBrush.GradientStops.Add(ggs2);

            //======
            // Blue
            //======
            BlueGradientBrush = new LinearGradientBrush();
            BlueGradientBrush.StartPoint = new Point(0, 0);
            BlueGradientBrush.EndPoint = new Point(1, 1);
            var bgs1 = new GradientStop();
            bgs1.Color = Colors.CornflowerBlue;
            bgs1.Offset = 0.1;
            BlueGradientBrush.GradientStops.Add(bgs1);
            var bgs2 = new GradientStop();
            bgs2.Color = Colors.Blue;
            bgs2.Offset = 0.9;
            BlueGradientBrush.GradientStops.Add(bgs2);

            //======
            // Red
            //======
            RedGradientBrush = new LinearGradientBrush();
            RedGradientBrush.StartPoint = new Point(0, 0);
            RedGradientBrush.EndPoint = new Point(1, 1);
            var rgs1 = new GradientStop();
            rgs1.Color = Colors.MistyRose;
            rgs1.Offset = 0.1;
            RedGradientBrush.GradientStops.Add(rgs1);
            var rgs2 = new GradientStop();
            rgs2.Color = Colors.Red;
            rgs2.Offset = 0.9;
            RedGradientBrush.GradientStops.Add(rgs2);
        }
        #endregion
        #region Clear
        //==========================================================================================
        public void Clear()
        {
            // Removes every shape, including the tooltip label if Histogram added it.
            mainCanvas.Children.Clear();
        }
        //==========================================================================================
        #endregion

        public void MeasurementDone(Object sender, EventArgs e)
        {
            // Handler for the connection's NewDataReady event, subscribed by StartChart; redraws
            // the chart for its type, and the None type draws nothing.
            switch (ChartType)
            {
                case ClsGlobal.ChartTypeEnum.Harmonics:
                    Histogram();
                    break;
                case ClsGlobal.ChartTypeEnum.Waveform:
                    Waveform();
                    break;
            }
            
        }

        
        #region Harmonics
        /// <summary>
        /// Recomputes layout, fetches the selected channel's volt and amp waveforms, derives watts,
        /// auto-ranges any measure whose init flag is set, then builds the traces and scale labels
        /// and only after that clears the canvas and redraws. Any exception, such as a missing
        /// channel entry, abandons the redraw and is logged at debug level.
        /// </summary>
        public void Waveform()
        {
            try
            {
                WaveformDimensions();
                if (this.PMxxxx != null)
                {
                    // The fundamental values are passed to GetHarmonicWaveform along with the
                    // channel.
                    double vFund = PMxxxx.GetStdResult(PowerLink.MeasurementType.Vf, SelectedChannel, PowerLink.ResType.eMN_MVB);
                    double aFund = PMxxxx.GetStdResult(PowerLink.MeasurementType.Af, SelectedChannel, PowerLink.ResType.eMN_MVB);
                    float[] volts = PMxxxx.GetHarmonicWaveform(PowerLink.MeasurementType.VHarm,
                        vFund, SelectedChannel);

                    float[] amps = PMxxxx.GetHarmonicWaveform(PowerLink.MeasurementType.AHarm,
                        aFund, SelectedChannel);

                    // Watts are the sample-by-sample product and exist only when both arrays do.
                    // The loop runs over volts.Length, so amps must be at least that long; a
                    // shorter array throws and the catch below abandons the whole redraw.
                    float[] watts = null;
                    if (volts != null && amps != null)
                    {
                        watts = new float[volts.Length];
                        for (int i = 0; i < volts.Length; i++)
                        {
                            float volt = volts[i];
                            float amp = amps[i];
                            watts[i] = volt * amp;
                        }
                    }

                    // Auto-range for volts: find the peak absolute sample, then step through the
                    // range table. The start is entry 1, and each entry i from 1 to Count-2 that
                    // the peak exceeds moves the range to entry i+1. Example with an ascending
                    // table {0.5, 1, 10, 100, 1000} and scale 1: peak 42 goes from 1 to 10 to 100,
                    // then stops because 42 < 100. Entry 0 is never used, and the table needs at
                    // least two entries.
                    if (VoltWaveInit && volts != null)
                    {
                        for (int i = 0; i < volts.Length; i++)
                        {
                            if (Math.Abs(volts[i]) > voltMax)
                                voltMax = Math.Abs(volts[i]);
                        }
                        List<double> voltsP90 = PMxxxx.ListVoltageValueRanges();
                        VoltPKRange = voltsP90[1] * VoltScale;
                        for (int i = 1; i < voltsP90.Count - 1; i++)
                        {
                            if (voltMax > voltsP90[i] * VoltScale)
                                VoltPKRange = voltsP90[i + 1] * VoltScale;
                        }
                        VoltWaveSet();
                    }

                    if (AmpWaveInit && amps != null)
                    {
                        for (int i = 0; i < amps.Length; i++)
                        {
                            if (Math.Abs(amps[i]) > ampMax)
                                ampMax = Math.Abs(amps[i]);
                        }
                        // The selected channel's shunt picks the amp range table, so Instrument
                        // must be set and contain SelectedChannel; the table is then walked in the
                        // same way as for volts.
                        PowerLink.Shunt shunt = this.Instrument.PhysicalChannelDict[SelectedChannel].ChannelSetting.ShuntVal;
                        List<double> ampsP90 = PMxxxx.ListAmpValueRanges(shunt);
                        AmpPKRange = ampsP90[1] * AmpScale;
                        for (int i = 1; i < ampsP90.Count - 1; i++)
                        {
                            if (ampMax > ampsP90[i] * AmpScale)
                                AmpPKRange = ampsP90[i + 1] * AmpScale;
                        }
                        AmpWaveSet();
                    }

                    // Watts auto-range only after both volt and amp auto-ranges have completed.
                    // The range is the product of the peaks with 50% headroom: 10 A and 230 V give
                    // 3450. The slider top is the product of the two ranges times 100, with a
                    // floor of 9000: ranges of 10 and 100 give 100000.
                    if (WattWaveInit && !AmpWaveInit && !VoltWaveInit && watts != null)
                    {
                        for (int i = 0; i < watts.Length; i++)
                        {
                            if (Math.Abs(watts[i]) > wattMax)
                                wattMax = Math.Abs(watts[i]);
                        }
                        this.WattPKRange = ampMax * voltMax * 1.5;
                        this.WattTop = AmpPKRange * VoltPKRange * 100;
                        this.WattTop = this.WattTop < 9000 ? 9000 : this.WattTop;
                        WattWaveSet();
                    }
                    // Each sample advances one 1024th of the plot width, so a 1024-sample array
                    // spans exactly XLo to XHi.
                    CWidth = XHi - XLo;
                    double CHeight = YLo - YHi;
                    double PointStep = CWidth / 1024;
                    //---------------
                    // Volts values
                    //---------------
                    TextBlock VoltTheTop = new TextBlock();
                    TextBlock VoltTheBottom = new TextBlock();
                    PointCollection voltPoints = new PointCollection();
                    Polyline voltPolyline = new Polyline();
                    if (this.VoltWaveSelected && volts != null)
                    {
                        voltPolyline.Stroke = Brushes.Red;
                        voltPolyline.StrokeThickness = 1;
                        // Pixels per unit. Example: a plot 200 px high with VoltPKRange 100 gives
                        // 1 px per volt, so a 50 V sample is drawn 50 px above YCentre, because
                        // canvas Y grows downward.
                        double voltHalfScaler = (CHeight) / ((VoltPKRange) * 2);
                        for (int i = 0; i < volts.Length; i++)
                        {
                            voltPoints.Add(new Point((i * PointStep) + XLo, YCentre - ((double)volts[i] * voltHalfScaler)));
                        }
                        voltPolyline.Points = voltPoints;
                        // The ± range labels sit in the left margin, 18 px inside the top of the
                        // canvas and the bottom of the plot.
                        string scaleStringVolt = ClsNumeric.ThreeSigFig(VoltPKRange);
                        VoltTheTop.Text = scaleStringVolt;
                        VoltTheTop.MinWidth = 42;
                        VoltTheTop.FontSize = 10;
                        VoltTheTop.TextAlignment = TextAlignment.Right;
                        VoltTheTop.Foreground = Brushes.DarkRed;

                        Canvas.SetLeft(VoltTheTop, 2);
                        Canvas.SetTop(VoltTheTop, 18);        // Probably bodge up the 18 
                        VoltTheBottom.Text = "-" + scaleStringVolt;
                        VoltTheBottom.MinWidth = 42;
                        VoltTheBottom.FontSize = 10;
                        VoltTheBottom.TextAlignment = TextAlignment.Right;
                        VoltTheBottom.Foreground = Brushes.DarkRed;
                        Canvas.SetLeft(VoltTheBottom, 2);
                        Canvas.SetTop(VoltTheBottom, YLo - 18);
                    }
                    //------------------------------
                    // Setup the Amp values of scale
                    //------------------------------
                    TextBlock AmpTheTop = new TextBlock();
                    TextBlock AmpTheBottom = new TextBlock();
                    PointCollection ampPoints = new PointCollection();
                    Polyline ampPolyline = new Polyline();
                    if (this.AmpWaveSelected && amps != null)
                    {
                        ampPolyline.Stroke = Brushes.Green;
                        ampPolyline.StrokeThickness = 1;
                        double ampHalfScaler = (CHeight) / ((AmpPKRange) * 2);
                        for (int i = 0; i < amps.Length; i++)
                        {
                            ampPoints.Add(new Point((i * PointStep) + XLo, YCentre - ((double)amps[i] * ampHalfScaler)));
                        }
                        ampPolyline.Points = ampPoints;

                        string scaleStringAmp = ClsNumeric.ThreeSigFig(AmpPKRange);
                        AmpTheTop.Text = scaleStringAmp;
                        AmpTheTop.Width = 42;
                        AmpTheTop.FontSize = 10;
                        AmpTheTop.Foreground = Brushes.DarkGreen;

                        // CWidth + XBorder equals XHi because XLo equals XBorder, so the amp
                        // labels sit 8 px right of the plot.
                        Canvas.SetLeft(AmpTheTop, CWidth + XBorder + 8);
                        Canvas.SetTop(AmpTheTop, 18);

                        AmpTheBottom.Text = "-" + scaleStringAmp;
                        AmpTheBottom.Foreground = Brushes.DarkGreen;
                        AmpTheBottom.Width = 42;
                        AmpTheBottom.FontSize = 10;
                        Canvas.SetLeft(AmpTheBottom, CWidth + XBorder + 8);
                        Canvas.SetTop(AmpTheBottom, YLo - 18);
                    }
                    //-------------------------------
                    // Setup the Watt point of scale
                    //-------------------------------
                    TextBlock WattTheTop = new TextBlock();
                    TextBlock WattTheBottom = new TextBlock();
                    PointCollection wattPoints = new PointCollection();
                    Polyline wattPolyline = new Polyline();
                    if (this.WattWaveSelected && watts != null)
                    {
                        wattPolyline.Stroke = Brushes.Blue;
                        wattPolyline.StrokeThickness = 1;
                        double wattHalfScaler = (CHeight) / ((WattPKRange) * 2);

                        for (int i = 0; i < watts.Length; i++)
                        {
                            wattPoints.Add(new Point((i * PointStep) + XLo, YCentre - ((double)watts[i] * wattHalfScaler)));
                        }
                        wattPolyline.Points = wattPoints;


                        string scaleStringWatt = ClsNumeric.ThreeSigFig(WattPKRange);
                        WattTheTop.Text = scaleStringWatt;
                        WattTheTop.Width = 42;
                        WattTheTop.FontSize = 10;
                        WattTheTop.Foreground = Brushes.DarkBlue;

                        Canvas.SetLeft(WattTheTop, CWidth + XBorder + 8);
                        // Watt labels sit 12 px further inside than the amp labels so the two
                        // right-hand scales do not overlap.
                        Canvas.SetTop(WattTheTop, 30);

                        WattTheBottom.Text = "-" + scaleStringWatt;
                        WattTheBottom.Foreground = Brushes.DarkBlue;
                        WattTheBottom.Width = 42;
                        WattTheBottom.FontSize = 10;
                        Canvas.SetLeft(WattTheBottom, CWidth + XBorder + 8);
                        Canvas.SetTop(WattTheBottom, YLo - 30);
                    }
                    // The canvas is cleared only after every new shape is built, and the axes go
                    // in first so the traces are drawn over them.
                    mainCanvas.Children.Clear();
                    WaveformAxis();
                    // If a measure is selected but its array was null, an empty polyline and blank
                    // labels are added, so nothing shows for it.
                    if (this.VoltWaveSelected)
                    {
                        mainCanvas.Children.Add(voltPolyline);
                        mainCanvas.Children.Add(VoltTheTop);
                        mainCanvas.Children.Add(VoltTheBottom);
                    }

                    if (this.AmpWaveSelected)
                    {
                        mainCanvas.Children.Add(ampPolyline);
                        mainCanvas.Children.Add(AmpTheTop);
                        mainCanvas.Children.Add(AmpTheBottom);
                    }

                    if (this.WattWaveSelected)
                    {
                        mainCanvas.Children.Add(wattPolyline);
                        mainCanvas.Children.Add(WattTheTop);
                        mainCanvas.Children.Add(WattTheBottom);
                    }
                }
            }
            catch (Exception err)
            {
                ClsLogger.Error("Chart2D", "Waveform", err.Message, ClsLogger.Levels.DEBUG);
            }
        }

        /// <summary>
        /// Pushes the amp range and top to the right slider and clears the auto-range flag, so
        /// later passes keep this range until SetInitValues sets the flag again.
        /// </summary>
        private void AmpWaveSet()
        {
            rightLabelLogSlider1.Maximum = AmpTop;
            rightLabelLogSlider1.Value = AmpPKRange;
            AmpWaveInit = false;
        }
        private void WattWaveSet()
        {
            rightLabelLogSlider2.Maximum = WattTop;
            rightLabelLogSlider2.Value = WattPKRange;
            WattWaveInit = false;
        }
        private void VoltWaveSet()
        {
            leftLabelLogSlider.Maximum = VoltTop;
            leftLabelLogSlider.Value = VoltPKRange;
            VoltWaveInit = false;
        }

        /// <summary>
        /// Waveform layout: 60 px side margins for scale labels and 20 px top and bottom. Example:
        /// a 600 x 300 canvas gives XLo 60, XHi 540, YHi 20, YLo 280 and YCentre 150.
        /// </summary>
        private void WaveformDimensions()
        {
            XBorder = 60;
            YBorder = 20;
            YExtra = 15;
            XExtra = 15;
            XLo = XBorder;
            XHi = mainCanvas.ActualWidth - XBorder;
            YHi = YBorder;
            YLo = (mainCanvas.ActualHeight) - YBorder;
            XAxisHi = XHi + XExtra;
            YAxisHi = YBorder;
            YCentre = (YLo + YHi) / 2;
        }
        /// <summary>
        /// Draws a red axis at XLo next to the volt scale, a green one at XHi next to the amp
        /// scale, and the zero line at YCentre. It must follow WaveformDimensions, whose values it
        /// reads.
        /// </summary>
        public void WaveformAxis()
        {
            // Red Line Left
            var LeftRed = YAxis(XLo, Brushes.Red);
            for (int i = 0; i < LeftRed.Length; i++)
            {
                mainCanvas.Children.Add(LeftRed[i]);
            }
            // Green Line Right
            var RightGreen = YAxis(XHi, Brushes.Green);
            for (int i = 0; i < RightGreen.Length; i++)
            {
                mainCanvas.Children.Add(RightGreen[i]);
            }
            // Axis Lines Middle
            var xAxis = XAxis(YCentre);
            for (int i = 0; i < xAxis.Length; i++)
            {

                mainCanvas.Children.Add(xAxis[i]);
            }
        }
        #endregion
        #region Setups
        //==========================================================================================
        public void Histogram()
        {
            if (this.PMxxxx != null)
            {
                try
                {
                    // HarmSlider also loads Percentage and PercentageRecip for the checked
                    // measure, which undoes the 100 that SetInitValues wrote.
                    if (this.AmpHarmInit || this.VoltHarmInit || this.WattHarmInit)
                    {
                        HarmSlider();
                        this.AmpHarmInit = false;
                        this.VoltHarmInit = false;
                        this.WattHarmInit = false;

                    }
                    HistogramDimensions();
                    CWidth = XHi - XLo;
                    double CHeight = YLo - YHi;
                    HistogramAxis();
                    // Starts empty, so when no measure is selected only the axes are drawn.
                    Dictionary<int, ClsHarmBaseResult> harms = new Dictionary<int, ClsHarmBaseResult>();
                    if (AmpHarmSelected)
                    {
                        harms = PMxxxx.GetHarmonicResult(MeasurementType.AHarm, SelectedChannel);
                    }
                    else if (VoltHarmSelected)
                    {
                        harms = PMxxxx.GetHarmonicResult(MeasurementType.VHarm, SelectedChannel);
                    }
                    else if (WattHarmSelected)
                    {
                        harms = PMxxxx.GetHarmonicResult(MeasurementType.WHarm, SelectedChannel);
                    }
                    if (harms != null && harms.Count > 0)
                    {
                        // The key of the last entry enumerated is taken as the highest harmonic,
                        // so the results must be in ascending order. Missing keys below it leave
                        // empty slots.
                        int Range = harms.Count();
                        int MaxHarmonic = harms.ElementAt(Range - 1).Key;
                        if (Range > 0)
                        {
                            // Calculate the calculation constants
                            double DataWidth = CWidth / MaxHarmonic;
                            double BarWidth = DataWidth * 0.75;
                            double BarSpace = DataWidth - BarWidth;
                            double Unity = (YLo - YHi) * PercentageRecip * 0.1;
                            //------------------------
                            // Produce the percentage
                            // notation up the side
                            //------------------------
                            for (int i = 1; i <= 10; i++)
                            {

                                int Percent = i * 10;
                                if (Percent <= Percentage)
                                {
                                    // Draw the perc markers to 
                                    double Height = YLo - (Unity * i);
                                    Line Mark = new Line();
                                    Mark.Stroke = AxisBrush;
                                    Mark.StrokeThickness = 1;
                                    Mark.X1 = XLo - 3;
                                    Mark.X2 = XLo;
                                    Mark.Y1 = Height;
                                    Mark.Y2 = Height;
                                    mainCanvas.Children.Add(Mark);

                                    // Draw the text
                                    TextBlock Tb = new TextBlock();
                                    Tb.Width = 28;
                                    Tb.TextAlignment = TextAlignment.Right;
                                    Tb.Text = string.Format("{0}%", Percent.ToString());
                                    Canvas.SetLeft(Tb, 2);
                                    Canvas.SetTop(Tb, Height - 8);
                                    mainCanvas.Children.Add(Tb);
                                }
                            }

                            //--------------------------------
                            // Produce the harmonic rectangles
                            //--------------------------------
                            if (BarWidth >= 1)
                            {
                                // Bars are scaled against harmonic 1, which must be present or the
                                // lookup throws into the catch. A zero fundamental makes the
                                // ratios infinite or NaN.
                                double FundAmp = harms[1].MagAvg;
                                for (int i = 1; i <= MaxHarmonic; i++)
                                {
                                    // Draw the x ticks - for small and large
                                    double BaxisPos = (XLo + BarSpace) + ((i - 1) * DataWidth) + (BarWidth / 2);
                                    Line BarTick = new Line();
                                    BarTick.Stroke = AxisBrush;
                                    BarTick.StrokeThickness = 1;
                                    BarTick.X1 = BaxisPos;
                                    BarTick.X2 = BaxisPos;
                                    BarTick.Y1 = YLo;
                                    BarTick.Y2 = YLo + 3;
                                    mainCanvas.Children.Add(BarTick);

                                    if (harms.ContainsKey(i))
                                    {
                                        double perc = harms[i].MagAvg / FundAmp;
                                        // Example: a harmonic at 5% of the fundamental with
                                        // Percentage 10 (reciprocal 10) reaches half the plot
                                        // height.
                                        double BarHeight = CHeight * perc * PercentageRecip;
                                        double BarLeft = (XLo + BarSpace) + ((i - 1) * DataWidth);

                                        Polygon P = new Polygon();
                                        PointCollection pc = new PointCollection();
                                        // An off-scale bar is clipped to the full plot height and
                                        // given a point half a bar width above YHi to show that it
                                        // overflows.
                                        if (BarHeight > CHeight)
                                        {
                                            // Draw it with the extra bit at the top
                                            double half = BarWidth / 2;
                                            Point p1 = new Point(BarLeft + BarWidth, YHi);
                                            Point p2 = new Point(BarLeft + BarWidth, YLo);
                                            Point p3 = new Point(BarLeft, YLo);
                                            Point p4 = new Point(BarLeft, YHi);
                                            Point p5 = new Point(BarLeft + half, YHi - (half));
                                            pc.Add(p1);
                                            pc.Add(p2);
                                            pc.Add(p3);
                                            pc.Add(p4);
                                            pc.Add(p5);

                                        }
                                        else
                                        {
                                            Point p1 = new Point(BarLeft + BarWidth, YLo);
                                            Point p2 = new Point(BarLeft + BarWidth, YLo - BarHeight);
                                            Point p3 = new Point(BarLeft, YLo - BarHeight);
                                            Point p4 = new Point(BarLeft, YLo);
                                            pc.Add(p1);
                                            pc.Add(p2);
                                            pc.Add(p3);
                                            pc.Add(p4);
                                        }
                                        P.Points = pc;
                                        P.SnapsToDevicePixels = true;
                                        P.StrokeThickness = 1;
                                        if (VoltHarmSelected)
                                        {
                                            P.Fill = RedGradientBrush;
                                            P.Stroke = Brushes.DarkRed;
                                        }
                                        else if (AmpHarmSelected)
                                        {
                                            P.Fill = GreenGradientBrush;
                                            P.Stroke = Brushes.DarkGreen;
                                        }
                                        else
                                        {
                                            P.Fill = BlueGradientBrush;
                                            P.Stroke = Brushes.DarkBlue;
                                        }

                                        P.MouseEnter += Poly_MouseEnter;
                                        P.MouseLeave += Poly_MouseLeave;
                                        // Tooltip text is harmonic number, percent of fundamental
                                        // to one decimal, and magnitude with an SI prefix, for
                                        // example "5: 3.2% - 1.4 A". It is kept in Tag for
                                        // Poly_MouseEnter to read.
                                        string tip = string.Format("{0}: {1}% - {2}", i, ((perc * 100).ToString("N1")), CheckUnit(harms[i].MagAvg, HarmUnit));
                                        P.Tag = tip;
                                        mainCanvas.Children.Add(P);
                                    }
                                    // Below 20 results every harmonic number is drawn centred
                                    // under its tick; otherwise only every fifth harmonic gets a
                                    // longer tick and a number.
                                    if (Range < 20)
                                    {
                                        // Draw all the numbers here.
                                        TextBlock ReadBack = new TextBlock();
                                        ReadBack.Width = 24;
                                        ReadBack.TextAlignment = TextAlignment.Center;
                                        ReadBack.Text = i.ToString();
                                        Canvas.SetLeft(ReadBack, (BaxisPos - 12));
                                        Canvas.SetTop(ReadBack, YLo + 8);
                                        mainCanvas.Children.Add(ReadBack);
                                    }
                                    else
                                    {
                                        // Draw every fifth line for number calc
                                        int FivePosCalc = i % 5;		// 0 is at the beginning
                                        if (FivePosCalc == 0 || i == 0)
                                        {
                                            Line BarLongTick = new Line();
                                            BarLongTick.Stroke = AxisBrush;
                                            BarLongTick.X1 = BaxisPos;
                                            BarLongTick.X2 = BaxisPos;
                                            BarLongTick.Y1 = YLo;
                                            BarLongTick.Y2 = YLo + 6;
                                            BarLongTick.StrokeThickness = 1;
                                            mainCanvas.Children.Add(BarLongTick);
                                            //----------------
                                            // Now add the text
                                            //----------------
                                            TextBlock ReadBack = new TextBlock();
                                            ReadBack.Text = i.ToString();
                                            Canvas.SetLeft(ReadBack, BaxisPos - 5);
                                            Canvas.SetTop(ReadBack, YLo + 8);
                                            mainCanvas.Children.Add(ReadBack);
                                        }
                                    }
                                }
                                // The tooltip label is re-added because HistogramAxis cleared the
                                // canvas, and it goes in last so it draws over the bars.
                                mainCanvas.Children.Add(toolTipLabel);
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    ClsLogger.Error("Chart2D", "Histogram", err.Message, ClsLogger.Levels.DEBUG);
                }
            }
        }
        /// <summary>
        /// Shows the hovered bar's Tag text; mainCanvas_MouseMove positions the label. Errors are
        /// ignored so hovering can never fail.
        /// </summary>
        public void Poly_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                var me = sender as Polygon;
                toolTipLabel.Visibility = Visibility.Visible;
                toolTipLabel.Content = me.Tag.ToString();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Hides the tooltip when the pointer leaves a bar.
        /// </summary>
        public void Poly_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                toolTipLabel.Visibility = Visibility.Hidden;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Histogram layout: narrower 36 px side margins and 30 px top and bottom. The Y axis
        /// extends YExtra px above the plot and the X axis XExtra px past it, leaving room for
        /// arrowheads and off-scale bar tips.
        /// </summary>
        private void HistogramDimensions()
        {
            XBorder = 36;
            YBorder = 30;
            YExtra = 15;
            XExtra = 15;
            XLo = XBorder;
            XHi = mainCanvas.ActualWidth - XBorder;
            YHi = YBorder;
            YLo = (mainCanvas.ActualHeight) - YBorder;
            XAxisHi = XHi + XExtra;
            YAxisHi = YBorder - YExtra;
        }

        /// <summary>
        /// Builds the two axes and their arrowheads, then clears the canvas before adding them, so
        /// every Histogram pass starts from an empty canvas.
        /// </summary>
        private void HistogramAxis()
        {
            Line xOne = new Line();        // x axis
            xOne.Stroke = this.AxisBrush;
            xOne.StrokeThickness = 1;
            xOne.X1 = XLo;
            xOne.X2 = XAxisHi;
            xOne.Y1 = YLo;
            xOne.Y2 = YLo;

            Line yOne = new Line();        // y axis
            yOne.Stroke = this.AxisBrush;
            yOne.StrokeThickness = 1;
            yOne.X1 = XLo;
            yOne.X2 = XLo;
            yOne.Y1 = YLo;
            yOne.Y2 = YAxisHi;

            Line leftDown = new Line();
            leftDown.Stroke = this.AxisBrush;
            leftDown.StrokeThickness = 1;
            leftDown.X1 = XLo;
            leftDown.X2 = XLo + this.ArrowSize;
            leftDown.Y1 = YAxisHi;
            leftDown.Y2 = YAxisHi + this.ArrowSize;

            Line rightDown = new Line();
            rightDown.Stroke = this.AxisBrush;
            rightDown.StrokeThickness = 1;
            rightDown.X1 = XLo;
            rightDown.X2 = XLo - this.ArrowSize;
            rightDown.Y1 = YAxisHi;
            rightDown.Y2 = YAxisHi + this.ArrowSize;

            Line upDown = new Line();
            upDown.Stroke = this.AxisBrush;
            upDown.StrokeThickness = 1;
            upDown.X1 = XAxisHi;
            upDown.X2 = XAxisHi - this.ArrowSize;
            upDown.Y1 = YLo;
            upDown.Y2 = YLo - this.ArrowSize;

            Line downDown = new Line();
            downDown.Stroke = this.AxisBrush;
            downDown.StrokeThickness = 1;
            downDown.X1 = XAxisHi;
            downDown.X2 = XAxisHi - this.ArrowSize;
            downDown.Y1 = YLo;
            downDown.Y2 = YLo + this.ArrowSize;

            mainCanvas.Children.Clear();
            mainCanvas.Children.Add(xOne);
            mainCanvas.Children.Add(yOne);
            mainCanvas.Children.Add(upDown);
            mainCanvas.Children.Add(downDown);
            mainCanvas.Children.Add(leftDown);
            mainCanvas.Children.Add(rightDown);
        }
        //------------------------------
        // Return a small set of y axis
        // components based on pos, size
        // and indentation.
        //------------------------------
        public Line[] YAxis(double xPos, Brush axisBrush)
        {
            // A vertical line from YLo up to YAxisHi with two diagonal strokes forming an
            // arrowhead at the top; the caller adds the returned lines to the canvas.
            Line axis = new Line();
            axis.Stroke = axisBrush;
            axis.StrokeThickness = 1;
            axis.X1 = xPos;
            axis.X2 = xPos;
            axis.Y1 = YLo;
            axis.Y2 = YAxisHi;

            Line left = new Line();
            left.Stroke = axisBrush;
            left.StrokeThickness = 1;
            left.X1 = xPos;
            left.X2 = xPos + this.ArrowSize;
            left.Y1 = YAxisHi;
            left.Y2 = YAxisHi + this.ArrowSize;

            Line right = new Line();
            right.Stroke = axisBrush;
            right.StrokeThickness = 1;
            right.X1 = xPos;
            right.X2 = xPos - this.ArrowSize;
            right.Y1 = YAxisHi;
            right.Y2 = YAxisHi + this.ArrowSize;
            Line[] yAxis = new Line[] { axis, left, right };
            return yAxis;
        }
        /// <summary>
        /// A single horizontal line across the plot at yPos, returned as an array to match YAxis.
        /// </summary>
        public Line[] XAxis(double yPos)
        {
            Line xAxis = new Line();
            xAxis.Stroke = this.AxisBrush;
            xAxis.StrokeThickness = 1;
            xAxis.X1 = XLo;
            xAxis.X2 = XHi;
            xAxis.Y1 = yPos;
            xAxis.Y2 = yPos;
            Line[] xAxiss = new Line[] { xAxis };
            return xAxiss;
        }
        #endregion
        #endregion
        #region Mouse
        /// <summary>
        /// In harmonics mode the tooltip follows the pointer 15 px right and 10 px down. It flips
        /// to 100 px left once the pointer passes CWidth - 100; with CWidth 500, a pointer at X 450
        /// puts it at 350.
        /// </summary>
        private void mainCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (ChartType == ClsGlobal.ChartTypeEnum.Harmonics)
                {
                    Point mouse = e.GetPosition(mainCanvas);
                    double ToolX = mouse.X + 15;
                    if (mouse.X > CWidth - 100)
                    {
                        ToolX = mouse.X - 100;
                    }
                    Canvas.SetLeft(toolTipLabel, ToolX);
                    Canvas.SetTop(toolTipLabel, mouse.Y + 10);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region LabelLogSlider
        /// <summary>
        /// Ignored until InitializedFlag is set. In harmonics the linear slider value is the
        /// full-scale percent, stored for whichever measure is checked. In waveform mode the inner
        /// slider value is treated as a natural log, so 4.605 becomes a range of about 100.
        /// </summary>
        private void leftLabelLogSlider_Slide(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (InitializedFlag)
            {
                try
                {
                    switch (ChartType)
                    {
                        case ClsGlobal.ChartTypeEnum.Harmonics:
                            Percentage = e.NewValue;
                            // The slider minimum of 1 set in HarmSlider keeps the reciprocal at or
                            // below 100.
                            PercentageRecip = 100.0 / Percentage;
                            if (chartRibbon.radioMeasurePanel.voltRadioButton.IsChecked == true)
                            {
                                VPercentage = Percentage;
                            }
                            if (chartRibbon.radioMeasurePanel.ampRadioButton.IsChecked == true)
                            {
                                APercentage = Percentage;
                            }
                            if (chartRibbon.radioMeasurePanel.wattRadioButton.IsChecked == true)
                            {
                                WPercentage = Percentage;
                            }
                            Histogram();
                            break;
                        case ClsGlobal.ChartTypeEnum.Waveform:
                            VoltPKRange = Math.Exp(e.NewValue);
                            Waveform();
                            break;
                        case ClsGlobal.ChartTypeEnum.None:
                            break;

                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Gated on AmpWaveSelected instead of InitializedFlag, and it only acts in waveform mode.
        /// </summary>
        private void rightLabelLogSlider1_Slide(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.AmpWaveSelected)
            {
                try
                {
                    switch (ChartType)
                    {
                        case ClsGlobal.ChartTypeEnum.Waveform:
                            AmpPKRange = Math.Exp(e.NewValue);
                            Waveform();
                            break;
                        case ClsGlobal.ChartTypeEnum.None:
                            break;
                        case ClsGlobal.ChartTypeEnum.Harmonics:
                            break;

                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void rightLabelLogSlider2_Slide(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.WattWaveSelected)
            {
                try
                {
                    switch (ChartType)
                    {
                        case ClsGlobal.ChartTypeEnum.Waveform:
                            // If the observed watt peak has reached the slider top, the auto-range
                            // flag is set again, so the next Waveform pass recomputes the watt
                            // range and top.
                            WattPKRange = Math.Exp(e.NewValue);
                            if (wattMax >= WattTop)
                                WattWaveInit = true;
                            Waveform();
                            break;
                        case ClsGlobal.ChartTypeEnum.None:
                            break;
                        case ClsGlobal.ChartTypeEnum.Harmonics:
                            break;

                    }
                }
                catch (Exception err)
                {
                    ClsLogger.Error("Chart2D", "rightLabelLogSlider2_Slide", err.Message, ClsLogger.Levels.DEBUG);
                }
            }
        }
        #endregion
        #region Setup Methods

        /// <summary>
        /// Creates NumChans disabled buttons tagged 1 to N in columns 0 to N-1, with number labels
        /// in row 1 below them. The grid is cleared but the dictionaries are not, so a second call
        /// would throw on duplicate keys. Keys are cast to InstChNum from the channel number.
        /// </summary>
        private void ShowForCount(int NumChans)
        {
            chartRibbon.radioButtonPanel.horiGrid.Children.Clear();
            for (int i = 1; i <= NumChans; i++)
            {
                RadioButton r = new RadioButton();
                r.Visibility = Visibility.Visible;
                r.IsEnabled = false;
                r.Checked += Rad_Checked;
                r.Tag = i;
                Grid.SetColumn(r, i - 1);

                chartRibbon.radioButtonPanel.RadioButtonDict.Add((InstChNum)i, r);

                Label l = new Label();
                l.Content = i.ToString();
                Grid.SetColumn(l, i - 1);
                Grid.SetRow(l,1);
                chartRibbon.radioButtonPanel.LabelDict.Add(i, l);
                chartRibbon.radioButtonPanel.horiGrid.Children.Add(r);
                chartRibbon.radioButtonPanel.horiGrid.Children.Add(l);
            }
        }

        /// <summary>
        /// Enables buttons 1 to channelCount and disables the rest up to 6, the count created in
        /// Init. Counts above 6 only touch buttons that exist.
        /// </summary>
        public void EnableChannelButtons(int channelCount)
        {
            for (int i = 1; i <= channelCount; i++)
            {
                if (chartRibbon.radioButtonPanel.RadioButtonDict.ContainsKey((InstChNum)i))
                {
                    chartRibbon.radioButtonPanel.RadioButtonDict[(InstChNum)i].IsEnabled = true;
                    chartRibbon.radioButtonPanel.LabelDict[i].IsEnabled = true;
                }
            }
            for (int j = channelCount + 1; j <= 6; j++)
            {
                if (chartRibbon.radioButtonPanel.RadioButtonDict.ContainsKey((InstChNum)j))
                {
                    chartRibbon.radioButtonPanel.RadioButtonDict[(InstChNum)j].IsEnabled = false;
                    chartRibbon.radioButtonPanel.LabelDict[j].IsEnabled = false;
                }
            }
        }


        #endregion
        #region Render Modes
        /// <summary>
        /// Checkbox handlers run the helper and then mark a user change unless a saved setup is
        /// being replayed.
        /// </summary>
        private void voltCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            voltCheckBoxChecked();
            if (!this.HasPriorSetup) this.HasChanged = true;
        }
        /// <summary>
        /// Turns the left slider into a log slider from MINIMUM to VoltTop, seeds it with the
        /// current range and shows it. InitializedFlag is set so slider moves redraw again after an
        /// earlier uncheck cleared it.
        /// </summary>
        private void voltCheckBoxChecked()
        {
            leftLabelLogSlider.ChartScaling = ChartScalingEnum.Log;
            leftLabelLogSlider.Title = "Volts";
            leftLabelLogSlider.Maximum = VoltTop;
            leftLabelLogSlider.Minimum = MINIMUM;
            leftLabelLogSlider.Step = 10;
            leftLabelLogSlider.TickFrequency = 10;
            leftLabelLogSlider.Visibility = Visibility.Visible;
            leftLabelLogSlider.Value = VoltPKRange;
            VoltWaveSelected = true;
            InitializedFlag = true;  // so in wave form only does not get set to false preventing pushing mins slider below 1 and chart not updating. opps.
            StartChart();
            Waveform();
        }
        private void voltCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            voltCheckBoxUnchecked();
            StartChart();
            Waveform();
            if (!this.HasPriorSetup) this.HasChanged = true;
        }
        /// <summary>
        /// Clearing InitializedFlag stops the left slider from redrawing until a checked helper
        /// sets it again. The slider is hidden only in waveform mode, because in harmonics it is
        /// the percent control.
        /// </summary>
        private void voltCheckBoxUnchecked()
        {
            InitializedFlag = false;
            if (ChartType == ClsGlobal.ChartTypeEnum.Waveform)
                leftLabelLogSlider.Visibility = Visibility.Hidden;
            VoltWaveSelected = false;
        }
        //-------------------------
        // Selection filter stuff
        //-------------------------

        private void ampCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ampCheckBoxChecked();
            if (!this.HasPriorSetup) this.HasChanged = true;
        }
        private void ampCheckBoxChecked()
        {
            rightLabelLogSlider1.ChartScaling = ChartScalingEnum.Log;
            rightLabelLogSlider1.Title = "Amps";
            rightLabelLogSlider1.Maximum = AmpTop;
            rightLabelLogSlider1.Minimum = MINIMUM;
            rightLabelLogSlider1.Step = 10;
            rightLabelLogSlider1.TickFrequency = 10;
            rightLabelLogSlider1.Visibility = Visibility.Visible;
            rightLabelLogSlider1.Value = AmpPKRange;
            AmpWaveSelected = true;
            InitializedFlag = true;
            StartChart();
            Waveform();
        }
        private void ampCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ampCheckBoxUnchecked();
            StartChart();
            Waveform();
            if (!this.HasPriorSetup) this.HasChanged = true;
        }
        /// <summary>
        /// Hides the amp slider and drops the amp trace from the next redraw.
        /// </summary>
        private void ampCheckBoxUnchecked()
        {
            InitializedFlag = false;
            rightLabelLogSlider1.Visibility = Visibility.Hidden;
            AmpWaveSelected = false;
        }

        private void wattCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            wattCheckBoxChecked();
            if (!this.HasPriorSetup) this.HasChanged = true;
        }
        private void wattCheckBoxChecked()
        {
            rightLabelLogSlider2.ChartScaling = ChartScalingEnum.Log;
            rightLabelLogSlider2.Title = "Watts";
            rightLabelLogSlider2.Maximum = WattTop;
            rightLabelLogSlider2.Minimum = MINIMUM;
            rightLabelLogSlider2.Step = 10;
            rightLabelLogSlider2.TickFrequency = 10;
            rightLabelLogSlider2.Visibility = Visibility.Visible;
            rightLabelLogSlider2.Value = WattPKRange;
            WattWaveSelected = true;
            InitializedFlag = true;
            StartChart();
            Waveform();
        }
        private void wattCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            wattCheckBoxUnchecked();
            StartChart();
            Waveform();
            if (!this.HasPriorSetup) this.HasChanged = true;
        }
        /// <summary>
        /// Hides the watt slider and drops the watt trace from the next redraw.
        /// </summary>
        private void wattCheckBoxUnchecked()
        {
            InitializedFlag = false;
            rightLabelLogSlider2.Visibility = Visibility.Hidden;
            WattWaveSelected = false;
        }
        //========= Radio Buttons ===================================================================
        private void voltRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            voltRadioButtonChecked();
            HasChanged = true;
        }
        /// <summary>
        /// HarmSlider resets the left slider to percent mode first, then volts becomes the only
        /// harmonic measure. StartChart sets the legend colour and unit and subscribes to new data,
        /// and Histogram redraws at once.
        /// </summary>
        private void voltRadioButtonChecked()
        {
            HarmSlider();
            leftLabelLogSlider.Title = "Volt %";
            AmpHarmSelected = false; 
            VoltHarmSelected = true;
            WattHarmSelected = false;
            InitializedFlag = true;
            StartChart();
            Histogram();

        }
        /// <summary>
        /// Same sequence as voltRadioButtonChecked, for watts.
        /// </summary>
        private void wattRadioButtonChecked()
        {
            HarmSlider();
            leftLabelLogSlider.Title = "Watt %";
            AmpHarmSelected = false;
            VoltHarmSelected = false;
            WattHarmSelected = true;
            InitializedFlag = true;
            StartChart();
            Histogram();
        }
        private void wattRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            wattRadioButtonChecked();
            if (!this.HasPriorSetup) this.HasChanged = true;
        }
        /// <summary>
        /// Radio unchecked handlers clear the slider title and their measure flag; the Checked
        /// handler of the newly chosen button sets them again.
        /// </summary>
        private void voltRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            InitializedFlag = false;
            leftLabelLogSlider.Title = "";
            VoltHarmSelected = false;
        }
        private void wattRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            InitializedFlag = false;
            leftLabelLogSlider.Title = "";
            WattHarmSelected = false;
        }
        private void ampRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            ampRadioButtonChecked();
            if (!this.HasPriorSetup) this.HasChanged = true;
        }
        private void ampRadioButtonChecked()
        {
            HarmSlider();
            leftLabelLogSlider.Title = "Amp %";
            AmpHarmSelected = true;
            VoltHarmSelected = false;
            WattHarmSelected = false;
            InitializedFlag = true;
            StartChart();
            Histogram();
        }
        private void ampRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            InitializedFlag = false;
            leftLabelLogSlider.Title = "";
            AmpWaveSelected = false;
        }
        //==============================================================================================//
        private void HarmSlider()                                           // Nothing in here should need carbon copying
        {
            toolTipLabel.Visibility = Visibility.Hidden;
            leftLabelLogSlider.ChartScaling = ChartScalingEnum.None;

            leftLabelLogSlider.Maximum = 100;
            leftLabelLogSlider.Minimum = 1;
            leftLabelLogSlider.TickFrequency = 100;
            leftLabelLogSlider.Step = 1;
            if (chartRibbon.radioMeasurePanel.voltRadioButton.IsChecked == true)
            {
                PercentageRecip = 100.0 / VPercentage;
                this.Percentage = this.VPercentage;
                leftLabelLogSlider.Value = VPercentage;
            }

            if (chartRibbon.radioMeasurePanel.ampRadioButton.IsChecked == true)
            {
                this.PercentageRecip = 100.0 / this.APercentage;
                this.Percentage = this.APercentage;
                leftLabelLogSlider.Value = APercentage;
            }
            if (chartRibbon.radioMeasurePanel.wattRadioButton.IsChecked == true)
            {
                PercentageRecip = 100.0 / WPercentage;
                this.Percentage = this.WPercentage;
                leftLabelLogSlider.Value = WPercentage;
            }

        }

        /// <summary>
        /// Only for a real channel: reads that channel's scaling from Instrument, which must be set
        /// and contain the channel. Example: VoltTopUnscaled 1000 with scaling 10 gives a volt
        /// slider top of 10000.
        /// </summary>
        private void GetScales()
        {
            if ((int)this.SelectedChannel > 0)
            {
                this.VoltScale = this.Instrument.PhysicalChannelDict[this.SelectedChannel].ChannelSetting.VoltScaling;
                this.AmpScale = this.Instrument.PhysicalChannelDict[this.SelectedChannel].ChannelSetting.AmpScaling;
                this.VoltTop = this.VoltTopUnscaled * this.VoltScale;
                this.AmpTop = this.AmpTopUnscaled * this.AmpScale;
            }
        }

        //==========================================================================================
        private void Instrument_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            this.SetUpForInstrument(cmb.SelectedIndex);
            if (!this.HasPriorSetup) this.HasChanged = true;
        }

        /// <summary>
        /// The combo index is used directly into ClsSettingData.Instruments, so the list and the
        /// combo must share order. This copies the instrument's header, connection and link,
        /// enables its channels and sets type-specific ceilings; other types keep the previous
        /// ceilings. It then rescales for channel 1, resets auto-ranging, restores default measures
        /// and ticks channel 1. StartChart runs even if setup threw.
        /// </summary>
        private void SetUpForInstrument(int idx)
        {
            try
            {
                if (idx >= 0)
                {
                    this.Instrument = ClsSettingData.Instruments[idx];
                    this.PMName = this.Instrument.Header;
                    this.PMConnection = this.Instrument.PMConnection;
                    this.InstrType = this.Instrument.InstrumentType;
                    this.EnableChannelButtons(this.Instrument.ChannelsUsed);
                    this.SelectedChannel = (PowerLink.InstChNum)1;
                    this.PMxxxx = this.Instrument.PMConnection.PMxxxx;
                    switch (this.Instrument.InstrumentType)
                    {
                        case PowerLink.InstrumentType.InnovativeIPA:
                            this.VoltTopUnscaled = 900;
                            this.AmpTopUnscaled = 100;
                            this.VoltTop = 900;
                            this.AmpTop = 100;
                            break;
                        case PowerLink.InstrumentType.PMM:
                            this.VoltTopUnscaled = 1000;
                            this.AmpTopUnscaled = 100;
                            this.VoltTop = 1000;
                            this.AmpTop = 100;
                            break;
                        case PowerLink.InstrumentType.PMMFull:
                            this.VoltTopUnscaled = 1000;
                            this.AmpTopUnscaled = 200;
                            this.VoltTop = 1000;
                            this.AmpTop = 200;
                            break;
                        case PowerLink.InstrumentType.RPM:
                        case PowerLink.InstrumentType.SPM:
                        case PowerLink.InstrumentType.RPMNxG:
                            this.VoltTopUnscaled = 2000;
                            this.AmpTopUnscaled = 200;
                            this.VoltTop = 2000;
                            this.AmpTop = 200;
                            break;
                    }
                    // Channel 1 is set again just before GetScales, which reads the scaling for
                    // SelectedChannel.
                    this.SelectedChannel = (PowerLink.InstChNum)1;
                    this.GetScales();
                    this.SetInitValues();
                    this.DisplayRadioButtons();
                    if (chartRibbon.radioButtonPanel.RadioButtonDict.ContainsKey((PowerLink.InstChNum)1))
                    {
                        chartRibbon.radioButtonPanel.RadioButtonDict[(PowerLink.InstChNum)1].IsChecked = true;
                    }
                }
            }
            catch (Exception err)
            {
                ClsLogger.Error("Chart2D", "InstrumentSelection", err.Message, ClsLogger.Levels.DEBUG);
            }
            this.StartChart();
        }

        /// <summary>
        /// Re-reads the instrument at the current combo index and takes its current connection and
        /// link, then StartChart subscribes MeasurementDone to that connection.
        /// </summary>
        public void Restart()
        {
            //------------------------
            // Reget the Instrument
            // and put a new link in
            // Re-EnableChannelButtons
            //------------------------
            try
            {
                int intIndex = chartRibbon.pmPanel.instrumentComboBox.SelectedIndex;
                ClsInstrument inst = ClsSettingData.Instruments[intIndex];
                this.EnableChannelButtons(this.Instrument.ChannelsUsed);
                this.PMConnection = inst.PMConnection;
                this.PMxxxx = inst.PMConnection.PMxxxx;

            }
            catch (Exception err)
            {
                ClsLogger.Error("Chart2D", "Restart", err.Message, ClsLogger.Levels.DEBUG);
            }
            this.StartChart();
        }
        //------------------------------
        // Got a shiny channel button
        //------------------------------
        private void Rad_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rad = sender as RadioButton;
            this.SelectedChannel = (InstChNum)(Convert.ToInt32(rad.Tag));
            if (!this.HasPriorSetup) this.HasChanged = true;
            foreach (KeyValuePair<int, ClsPhysicalGroup> kpp in PMConnection.Instrument.PhysicalGroupDict)
            {
                foreach (int iTest in kpp.Value.AttachedChannelList)
                {
                    if (iTest == (int)SelectedChannel)
                    {
                        SelectedGroup = kpp.Key;
                    }
                }
            }
            GetScales();
            SetInitValues();
            StartChart();
        }

        /// <summary>
        /// Sets all six auto-range flags again, so the next pass re-derives ranges and slider
        /// settings. PercentageRecip is left as it is; HarmSlider recomputes both percentage values
        /// on the next Histogram pass.
        /// </summary>
        private void SetInitValues()
        {
            this.Percentage = 100;
            this.VoltWaveInit = true;
            this.AmpWaveInit = true;
            this.WattWaveInit = true;
            this.AmpHarmInit = true;
            this.VoltHarmInit = true;
            this.WattHarmInit = true;
        }

        /// <summary>
        /// Needs an instrument and a real channel. The legend colour and unit follow the harmonic
        /// flags, with watt winning if several are set. If any measure for the chart type is
        /// selected, it draws once and subscribes MeasurementDone, removing it first so repeated
        /// calls leave one subscription on this connection.
        /// </summary>
        private void StartChart()
        {
            if (this.PMName.Length > 0 && (int)this.SelectedChannel > 0)
            {
                if (this.AmpHarmSelected)
                {
                    leftLabelLogSlider.legendRectangle.Stroke = Brushes.DarkGreen;
                    leftLabelLogSlider.legendRectangle.Fill = GreenGradientBrush; ;
                    this.HarmUnit = "A";
                }

                if (this.VoltHarmSelected)
                {
                    leftLabelLogSlider.legendRectangle.Stroke = Brushes.DarkRed;
                    leftLabelLogSlider.legendRectangle.Fill = RedGradientBrush;
                    this.HarmUnit = "V";
                }
                if (this.WattHarmSelected)
                {
                    leftLabelLogSlider.legendRectangle.Stroke = Brushes.DarkBlue;
                    leftLabelLogSlider.legendRectangle.Fill = BlueGradientBrush;
                    this.HarmUnit = "W";
                }
                switch (ChartType)
                {
                    case ClsGlobal.ChartTypeEnum.Harmonics:
                        if (this.AmpHarmSelected || this.VoltHarmSelected || this.WattHarmSelected)
                        {
                            Histogram();
                            this.PMConnection.NewDataReady -= MeasurementDone;
                            this.PMConnection.NewDataReady += MeasurementDone;
                        }
                        break;
                    case ClsGlobal.ChartTypeEnum.Waveform:
                        if (this.AmpWaveSelected || this.VoltWaveSelected || this.WattWaveSelected)
                        {
                            Waveform();
                            this.PMConnection.NewDataReady -= MeasurementDone;
                            this.PMConnection.NewDataReady += MeasurementDone;
                        }
                        break;
                }
            }
        }
        #endregion
        #region Helpers

        /// <summary>
        /// Scales a value into the 1 to 999 range with an SI prefix and one decimal in the current
        /// culture. Example: 0.0042 with "A" gives "4.2 mA", and 2500000 with "W" gives "2.5 MW".
        /// The mega test comes before the kilo test so large values are not caught as kilo. Zero
        /// gives "0.0 A " with a trailing space. NaN matches no branch and keeps its unit.
        /// </summary>
        public string CheckUnit(double val, string un)
        {
            double setVal = val;
            if (val == 0)
            {
                un = un + " ";
            }
            else if (Math.Abs(val) < 0.000001)
            {
                setVal *= 1E9;
                un = "n" + un;
            }
            else if (Math.Abs(val) < 0.001)
            {
                setVal *= 1E6;
                un = "μ" + un;
            }
            else if (Math.Abs(val) < 1)
            {
                setVal *= 1E3;
                un = "m" + un;
            }
            else if (Math.Abs(val) >= 1 && Math.Abs(val) < 1000)
            {
            }
            else if (Math.Abs(val) >= 1000000)
            {
                setVal /= 1000000.0;
                un = "M" + un;
            }
            else if (Math.Abs(val) >= 1000)
            {
                setVal /= 1000.0;
                un = "k" + un;
            }
            return (setVal.ToString("N1") + " " + un);
        }

        #endregion
        #region Resize
        /// <summary>
        /// Both dimension methods read the canvas's ActualWidth and ActualHeight on every pass, so
        /// a redraw is all that is needed to fit the new size.
        /// </summary>
        private void Resize()
        {
            switch (ChartType)
            {
                case ClsGlobal.ChartTypeEnum.Harmonics:
                    Histogram();
                    break;
                case ClsGlobal.ChartTypeEnum.Waveform:
                    Waveform();
                    break;
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Redraws whenever the control's size changes.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Resize();
        }
        #endregion
    }
}
