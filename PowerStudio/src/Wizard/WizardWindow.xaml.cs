using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PowerLink;
using PowerStudio.ProgramData;
using PowerStudio.UserData;

namespace PowerStudio.Wizard {
    /// <summary>
    /// Base class for Application Wizard windows
    /// </summary>
    public abstract partial class WizardWindow : Window {
        /// <summary>
        /// Paired names for the positional bool arguments of ClsWizardPage, so each page's button
        /// states read as words.
        /// </summary>
        protected const bool NextEnabled = true;
        protected const bool NextDisabled = false;
        protected const bool PreviousEnabled = true;
        protected const bool PreviousDisabled = false;
        protected const bool FinishEnabled = true;
        protected const bool FinishDisabled = false;
        protected const bool HelpEnabled = true;
        protected const bool HelpDisabled = false;
        protected const bool CancelEnabled = true;
        protected const bool CancelDisabled = false;
        protected const string PMConnectionString = "Please connect your Power Analyzer as shown below. Connect Power Analyzer \"Hi\" inputs where indicated with \"+\".";

        /// <summary>
        /// Pages show in list order, and _PageIndex indexes this list.
        /// </summary>
        List<ClsWizardPage> _Pages = new List<ClsWizardPage>();
        int _PageIndex;
        bool _NextButtonEnabled;
        bool _PreviousButtonEnabled;
        bool _FinishButtonEnabled;
        bool _HelpButtonEnabled;
        bool _CancelButtonEnabled = true;

        /// <summary>
        /// Default constructor for Wizard window
        /// </summary>
        public WizardWindow() {
            InitializeComponent();
            Help.Help.SetFilename(this, Properties.Resources.ProgHelpFile);

            _PageIndex = 0;
            // Every button starts disabled. The first PageShow replaces these states with that
            // page's own flags.
            NextButtonEnabled = NextDisabled;
            PreviousButtonEnabled = PreviousDisabled;
            FinishButtonEnabled = FinishDisabled;
            HelpButtonEnabled = HelpDisabled;
            CancelButtonEnabled = CancelDisabled;
        }

        /// <summary>
        /// Returns the current page index of the wizard.
        /// </summary>
        public int PageIndex {
            get { return _PageIndex; }
        }

        /// <summary>
        /// Returns the currently active page in the wizard.
        /// </summary>
        public virtual ClsWizardPage CurrentPage {
            // Throws if no pages are registered or the index is outside the list.
            get { return _Pages[_PageIndex]; }
        }

        /// <summary>
        /// Adds a Wizard page to the wizard.
        /// </summary>
        /// <param name="newPage">The new page to add to the wizard window.</param>
        public virtual void PageAdd(ClsWizardPage newPage) {
            _Pages.Add(newPage);
        }

        /// <summary>
        /// Returns the number of registered pages on the wizard.
        /// </summary>
        public int PageCount {
            get { return _Pages.Count; }
        }

        /// <summary>
        /// Removes a Wizard page from the wizard.
        /// This function keeps the current page index within the remaining pages.
        /// </summary>
        /// <param name="p">The position where the page will be removed.</param>
        public virtual void PageRemove(int p) {
            // A position outside the list is ignored rather than thrown.
            if ((p >= 0) && (p <= _Pages.Count - 1)) {
                _Pages.RemoveAt(p);

                // Pulls the index back onto the new last page. Removing the only page leaves it at
                // -1.
                if (_PageIndex > _Pages.Count - 1)
                    _PageIndex = _Pages.Count - 1;
            }
        }

        /// <summary>
        /// Clears all pages from the wizard.
        /// </summary>
        public virtual void PagesClear() {
            // The index is not reset here. LedConstructor follows every clear with PageShow to
            // bring it back into range.
            _Pages.Clear();
        }

        /// <summary>
        /// Updates the Wizard Layout according to the _PageIndex member 
        /// variable that is usually set by PageShow(int newPage) function.
        /// </summary>
        public virtual void UpdateWizardWithCurrentPage() {
            // All button states and the content come from the page's flags, so a button enabled by
            // hand stays that way only until the next page change.
            titleLabel.Content = _Pages[_PageIndex].Title;
            headerTextBlock.Text = _Pages[_PageIndex].Header;
            NextButtonEnabled = _Pages[_PageIndex].CanSelectNext;
            PreviousButtonEnabled = _Pages[_PageIndex].CanSelectPrevious;
            FinishButtonEnabled = _Pages[_PageIndex].CanSelectFinish;
            HelpButtonEnabled = _Pages[_PageIndex].CanSelectHelp;
            CancelButtonEnabled = _Pages[_PageIndex].CanSelectCancel;
            ThisPage.Content = _Pages[_PageIndex].Content;
        }

        /// <summary>
        /// Makes a specific page active.
        /// </summary>
        /// <param name="newPage">0 .. PageCount -1.</param>
        public virtual void PageShow(int newPage) {
            // Out-of-range requests are clamped. With three pages, PageShow(5) shows page 2 and
            // PageShow(-1) shows page 0.
            if (newPage > _Pages.Count - 1)
                _PageIndex = _Pages.Count - 1;
            else if (newPage < 0)
                _PageIndex = 0;
            else
                _PageIndex = newPage;

            UpdateWizardWithCurrentPage();
        }

        /// <summary>
        /// Retrieves or sets whether Next Button should be enabled.
        /// </summary>
        public virtual bool NextButtonEnabled {
            get { return _NextButtonEnabled; }
            set {
                // The control and the field change together, so the getter always matches the
                // button.
                nextButton.IsEnabled = value;
                _NextButtonEnabled = value;
            }
        }

        /// <summary>
        /// Activates the next page(if any) in the Wizard.
        /// </summary>
        public virtual void NextPage() {
            // Checks the stored flag, so a call from code cannot pass a page that disabled Next.
            // On the last page it does nothing.
            if (_NextButtonEnabled && (_PageIndex < _Pages.Count - 1)) {
                _PageIndex++;
                UpdateWizardWithCurrentPage();
            }
        }

        /// <summary>
        /// Event handling method for "Next" button click event.
        /// </summary>
        /// <param name="sender">Button sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void nextButton_Click(object sender, RoutedEventArgs e) {
            NextPage();
        }

        /// <summary>
        /// Retrieves or sets whether Previous Button should be enabled.
        /// </summary>
        public virtual bool PreviousButtonEnabled {
            get { return _PreviousButtonEnabled; }
            set {
                previousButton.IsEnabled = value;
                _PreviousButtonEnabled = value;
            }
        }

        /// <summary>
        /// Event handling method for "Back" button click event.
        /// </summary>
        /// <param name="sender">Button sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void previousButton_Click(object sender, RoutedEventArgs e) {
            PreviousPage();
        }

        /// <summary>
        /// Activates the previous page(if any) in the Wizard.
        /// </summary>
        public virtual void PreviousPage() {
            // Checks the stored flag as NextPage does. On page 0 it does nothing.
            if (_PreviousButtonEnabled && (_PageIndex > 0)) {
                _PageIndex--;
                UpdateWizardWithCurrentPage();
            }
        }

        /// <summary>
        /// Retrieves or sets whether Finish Button should be enabled.
        /// </summary>
        public virtual bool FinishButtonEnabled {
            get { return _FinishButtonEnabled; }
            set {
                finishButton.IsEnabled = value;
                _FinishButtonEnabled = value;
            }
        }

        /// <summary>
        /// Event handling method for "Finish" click event on Finish Button.
        /// </summary>
        /// <param name="sender">Button sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void finishButton_Click(object sender, RoutedEventArgs e) {
            FinishWizard();
        }

        /// <summary>
        /// Triggers the finish method for the wizard. This function automatically 
        /// closes the wizard and sets the DialogResult to true.
        /// </summary>
        public virtual void FinishWizard() {
            // Setting DialogResult closes a window shown with ShowDialog, so nothing closes while
            // Finish is disabled.
            if (_FinishButtonEnabled) {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Retrieves or sets whether Help Button should be enabled. This button instantiates
        /// standard PowerStudio help window with the appropriate help page in the index.
        /// To enable Help Page, set CanSelectHelp property on the respective
        /// Wizard page to "true" and specify a valid help keyword string eg. Power Factor Application.
        /// Clicking on the Help Button will show appropriate help topic for the index entry.
        /// </summary>
        public virtual bool HelpButtonEnabled {
            get { return _HelpButtonEnabled; }
            set {
                helpButton.IsEnabled = value;
                _HelpButtonEnabled = value;
            }
        }

        /// <summary>
        /// Event handling method for "Help" button click event.
        /// </summary>
        /// <param name="sender">Button sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void helpButton_Click(object sender, RoutedEventArgs e) {
            if (_HelpButtonEnabled) {
                // Set the help keyword for the current wizard page
                System.Windows.DependencyObject dop = e.OriginalSource as System.Windows.DependencyObject;
                Help.Help.SetKeyword(dop, _Pages[PageIndex].HelpKeyword);

                // Show the help screen
                Help.Help.ShowPowerStudioHelp(e);
            }
        }

        /// <summary>
        /// Retrieves or sets whether Cancel Button should be enabled.
        /// </summary>
        public virtual bool CancelButtonEnabled {
            get { return _CancelButtonEnabled; }
            set {
                cancelButton.IsEnabled = value;
                _CancelButtonEnabled = value;
            }
        }

        /// <summary>
        /// Event handling method for "Cancel" button click event.
        /// </summary>
        /// <param name="sender">Button sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void cancelButton_Click(object sender, RoutedEventArgs e) {
            if (_CancelButtonEnabled) {
                CancelWizard();
            }
        }

        /// <summary>
        /// Triggers the cancel method for the wizard. This function automatically closes the wizard and 
        /// sets the DialogResult to false.
        /// </summary>
        public virtual void CancelWizard() {
            // Sets the result whatever CancelButtonEnabled holds. Only the click handler checks
            // that flag.
            DialogResult = false;
        }

        /// <summary>
        /// Resurns reference to the Wizard page title label control.
        /// </summary>
        public Label PageLabel {
            get { return titleLabel; }
        }

        /// <summary>
        /// Resurns reference to the Wizard page header text control.
        /// </summary>
        public TextBlock PageHeader {
            get { return headerTextBlock; }
        }
    }

    /// <summary>
    /// Builds the LED input, output or efficiency page sequence from a WizID. On Finish it
    /// configures the measurement app and applies it to the instrument.
    /// </summary>
    public class ClsLedWizard : WizardWindow {
        /// <summary>
        /// A peak current at or below this selects the 1 A shunt on PM3000A, PM3100A and
        /// PM3100A_PLUS. For example, a peak of 1.4 selects it and 1.5 does not.
        /// </summary>
        const double CurrentTreshold = 1.414;

        ClsMeasurementApp _LedApp;
        ClsInstrument _Instrument;

        WizID _WizardID;

        /// <summary>
        /// Starting peaks until pages change them. Input 1.5 is above the threshold and output 1.4
        /// is below it.
        /// </summary>
        double _PeakInputCurrent = 1.5;
        bool _InputGroupIsUsing1AShunt;
        
        double _PeakOutputCurrent = 1.4;
        bool _OutputGroupIsUsing1AShunt;

        WizID _RestartWithNewID;

        public ClsLedWizard(WizID id, ClsInstrument instr) {
            // Must be set before LedConstructor, which reads the instrument type.
            _Instrument = instr;
            LedConstructor(id);
        }

        /// <summary>
        /// Also runs again when NextPage restarts with a new ID, so it clears the shown content and
        /// pages before rebuilding.
        /// </summary>
        void LedConstructor(WizID id) {
            // Clear old content shown in the wizard base area
            ThisPage.Content = null;
            PagesClear();

            switch (id) {
                // The selector page alone, with Next disabled, so this variant leaves page 0 only
                // through a restart.
                case WizID.LED:
                    // Disable Next & Prev buttons on the start page
                    PageAdd(new ClsWizardPage(
                     new UcLedWizardSelectorPage(this),
                     "LED Inverter Wizard",
                     Properties.Resources.ProgPublisher + " Power Analyzers are ideal for input and output measurements on LED inverters, where both waveforms can be complex due to high frequency components.",
                     "Applications Wizard", NextDisabled, PreviousDisabled, FinishDisabled, HelpEnabled, CancelEnabled));
                    PageShow(0);
                    break;

                // Each variant keeps the selector as page 0 so Back can reach it, and opens at
                // page 1.
                case WizID.LedInput:
                    PageAdd(new ClsWizardPage(new UcLedWizardSelectorPage(this),
                     "LED Inverter Wizard",
                     Properties.Resources.ProgPublisher + " Power Analyzers are ideal for input and output measurements on LED inverters, where both waveforms are complex because of high frequency components.",
                     "Applications Wizard", NextDisabled, PreviousDisabled, FinishDisabled, HelpEnabled, CancelEnabled));

                    PageAdd(new ClsWizardPage(new UcLedWizardInputPage(this),
                        "LED Inverter Input Wizard",
                        "This wizard is used to measure the mains input to an LED inverter as shown in the schematic diagram.",
                        "LED Inverter Input Application", NextEnabled, PreviousEnabled, FinishDisabled, HelpEnabled, CancelEnabled));

                    PageAdd(new ClsWizardPage(new UcLedWizardUltimatePage(this),
                        "LED Inverter Input Wizard",
                        PMConnectionString,
                        "LED Inverter Input Application", NextDisabled, PreviousEnabled, FinishEnabled, HelpEnabled, CancelEnabled));
                    PageShow(1);
                    break;

                case WizID.LedOutput:
                    PageAdd(new ClsWizardPage(new UcLedWizardSelectorPage(this),
                       "LED Inverter Wizard",
                       Properties.Resources.ProgPublisher + " Power Analyzers are ideal for input and output measurements on LED drivers, where both waveforms can be complex due to high frequency components.",
                     "Applications Wizard", NextDisabled, PreviousDisabled, FinishDisabled, HelpEnabled, CancelEnabled));

                    PageAdd(new ClsWizardPage(new UcLedWizardOutputPage(this),
                       "LED Inverter Output Wizard",
                       "The LED Inverter output may contain significant ripple current at its switching frequency and harmonics of the line input frequency.",
                     "LED Inverter Output Application", NextEnabled, PreviousEnabled, FinishDisabled, HelpEnabled, CancelEnabled));

                    PageAdd(new ClsWizardPage(new UcLedWizardUltimatePage(this),
                        "LED Inverter Output Wizard",
                        PMConnectionString,
                        "LED Inverter Output Application", NextDisabled, PreviousEnabled, FinishEnabled, HelpEnabled, CancelEnabled));
                    PageShow(1);
                    break;

                case WizID.LedEfficiency:
                    PageAdd(new ClsWizardPage(new UcLedWizardSelectorPage(this),
                      "LED Inverter Wizard",
                       Properties.Resources.ProgPublisher + " Power Analyzers are ideal for input and output measurements on LED drivers, where both waveforms can be complex due to high frequency components.",
                     "Applications Wizard", NextDisabled, PreviousDisabled, FinishDisabled, HelpEnabled, CancelEnabled));

                    PageAdd(new ClsWizardPage(new UcLedWizardInputPage(this),
                        "LED Inverter Efficiency Wizard (Inverter input)",
                        "This wizard assumes a mains input to an LED inverter as shown in the schematic diagram.",
                        "LED Inverter Efficiency Application", NextEnabled, PreviousEnabled, FinishDisabled, HelpEnabled, CancelEnabled));

                    PageAdd(new ClsWizardPage(new UcLedWizardOutputPage(this),
                        "LED Inverter Efficiency Wizard (Inverter output)",
                        "Simultaneously measuring power at the LED Inverter inputs and outputs allows accurate efficiency measurements.",
                        "LED Inverter Efficiency Application", NextEnabled, PreviousEnabled, FinishDisabled, HelpEnabled, CancelEnabled));

                    PageAdd(new ClsWizardPage(new UcLedWizardUltimatePage(this),
                        "LED Inverter Efficiency Wizard",
                        PMConnectionString,
                        "LED Inverter Efficiency Application", NextDisabled, PreviousEnabled, FinishEnabled, HelpEnabled, CancelEnabled));
                    PageShow(1);
                    break;

                default:
                    // An ID with no LED page set throws here, before _WizardID changes. The page
                    // list has already been cleared by then.
                    throw (new ArgumentException("An attempt to create an instance of ClsLedWizard class using incorrect WizardID: " + id.ToString()));
            }

            _WizardID = id;
            switch (_WizardID) {
                case WizID.LED:
                    // The selector alone has no measurement app to apply.
                    _LedApp = null;
                    break;

                case WizID.LedInput:
                    // The app matches both the variant and the instrument type. FinishWizard sets
                    // shunts on this object and then applies it.
                    _LedApp = ClsProgData.MeasurementApps[MeasurementAppID.AppInverterInput, _Instrument.InstrumentType].DeepCopy();
                    Help.Help.SetKeyword(this, "LED Inverter Input Application");
                    break;

                case WizID.LedOutput:
                    _LedApp = ClsProgData.MeasurementApps[MeasurementAppID.AppInverterOutput, _Instrument.InstrumentType].DeepCopy();
                    Help.Help.SetKeyword(this, "LED Inverter Output Application");
                    break;

                case WizID.LedEfficiency:
                    _LedApp = ClsProgData.MeasurementApps[MeasurementAppID.AppInverterEfficiency, _Instrument.InstrumentType].DeepCopy();
                    Help.Help.SetKeyword(this, "LED Inverter Efficiency Application");
                    break;

                default:
                    _LedApp = null;
                    break;
            }
        }

        /// <summary>
        /// retrives the wizard ID
        /// </summary>
        public WizID WizardID {
            get { return _WizardID; }
        }

        /// <summary>
        /// Returns the type of the instrument to which this wizard is to be applied.
        /// </summary>
        public InstrumentType InstrumentType {
            get { return _Instrument.InstrumentType; }
        }

        /// <summary>
        /// Returns a reference to a reference instrument to which this wizard is to be applied.
        /// </summary>
        public ClsInstrument Instrument {
            get { return _Instrument; }
        }

        public double PeakInputCurrent {
            get { return _PeakInputCurrent; }
            set { _PeakInputCurrent = value; }
        }

        public bool InputGroupIsUsing1AShunt {
            get {
                // Recomputed from the current peak and instrument type on every read, with the
                // field holding only the last answer. Any other instrument type always gives
                // false.
                if ((_Instrument.InstrumentType == InstrumentType.PM3000A) ||
                    (_Instrument.InstrumentType == InstrumentType.PM3100A) ||
                    (_Instrument.InstrumentType == InstrumentType.PM3100A_PLUS)) {
                    if (_PeakInputCurrent <= CurrentTreshold)
                        _InputGroupIsUsing1AShunt = true;
                    else
                        _InputGroupIsUsing1AShunt = false;
                } else _InputGroupIsUsing1AShunt = false;

                return _InputGroupIsUsing1AShunt;
            }
        }

        public double PeakOutputCurrent {
            get { return _PeakOutputCurrent; }
            set { _PeakOutputCurrent = value; }
        }

        public bool OutputGroupIsUsing1AShunt {
            get {
                // Same rule as the input group, applied to the output peak.
                if ((_Instrument.InstrumentType == InstrumentType.PM3000A) ||
                    (_Instrument.InstrumentType == InstrumentType.PM3100A) ||
                    (_Instrument.InstrumentType == InstrumentType.PM3100A_PLUS)) {
                    if (_PeakOutputCurrent <= CurrentTreshold)
                        _OutputGroupIsUsing1AShunt = true;
                    else
                        _OutputGroupIsUsing1AShunt = false;
                } else _OutputGroupIsUsing1AShunt = false;

                return _OutputGroupIsUsing1AShunt;
            }
        }

        /// <summary>
        /// Set RestartWithNewID on the first page of the wizard when you know that
        /// you need to abandon the current wizard and restart using a new ID, e.g. WizID.Ballast. 
        /// Use this wizard ID if you need to restart the wizard with startup configuration.
        /// </summary>
        public WizID RestartWithNewID {
            // Write-only. NextPage reads it and clears it after it is used.
            set { _RestartWithNewID = value; }
        }

        /// <summary>
        /// Overridden NextPage to add capability to restart wizard with new id.
        /// </summary>
        public override void NextPage() {
            // A restart happens only from page 0 and only when an ID was set. Otherwise the base
            // advance runs.
            if (NextButtonEnabled && (PageIndex <= PageCount - 1)) {
                if ((_RestartWithNewID != WizID.None) && (PageIndex == 0)) {
                    // Reinitialize the wizard from 1st page
                    LedConstructor(_RestartWithNewID);

                    // Clear the RestartWithNewID to avoid looping
                    _RestartWithNewID = WizID.None;
                }
                else base.NextPage();
            }
        }

        /// <summary>
        /// Overrides the FinishWizard to configure the instrument as per the user
        /// selections in the various pages of the ClsLedWizard. 
        /// </summary>
        public override void FinishWizard() {
            if (FinishButtonEnabled) {
                switch (_WizardID) {
                    case WizID.LedInput:
                        SetUpLedInput(1);
                        break;

                    case WizID.LedOutput:
                        SetUpLedOutput(1);
                        break;

                    // Efficiency uses group 1 for the input and group 2 for the output. The
                    // single-sided variants use group 1 only.
                    case WizID.LedEfficiency:
                        SetUpLedInput(1);
                        SetUpLedOutput(2);
                        break;

                    default:
                        _LedApp = null;
                        break;
                }

                // Applied only after the shunts are set. If applying throws, base.FinishWizard
                // never runs and the window stays open.
                _Instrument.ApplyMeasurementApp(_LedApp);
                base.FinishWizard();
            }
        }


        /// <summary>
        /// Helper function to set up the LED input configuration
        /// </summary>
        /// <param name="grp">The group (1 or 2) for which the input configuration is being set up.</param>
        void SetUpLedInput(int grp) {
            // Only the three listed types can reach here, and each gets the same 1 A shunt. Above
            // the threshold, the app's existing shunt is left as it is.
            if (InputGroupIsUsing1AShunt) {
                if (_Instrument.InstrumentType == InstrumentType.PM3000A) {
                    _LedApp.Groups.SetShunt(Shunt.I1A, grp);
                }

                if (_Instrument.InstrumentType == InstrumentType.PM3100A) {
                    _LedApp.Groups.SetShunt(Shunt.I1A, grp);
                }

                if (_Instrument.InstrumentType == InstrumentType.PM3100A_PLUS) {
                    _LedApp.Groups.SetShunt(Shunt.I1A, grp);
                }
            }
        }

        /// <summary>
        /// Helper function to set up the LED output configuration
        /// </summary>
        /// <param name="grp">The group (1 or 2) for which the output configuration is being set up.</param>
        void SetUpLedOutput(int grp) {
            if (OutputGroupIsUsing1AShunt) {
                if (_Instrument.InstrumentType == InstrumentType.PM3000A) {
                    _LedApp.Groups.SetShunt(Shunt.I1A, grp);
                }

                if (_Instrument.InstrumentType == InstrumentType.PM3100A) {
                    _LedApp.Groups.SetShunt(Shunt.I1A, grp);
                }

                if (_Instrument.InstrumentType == InstrumentType.PM3100A_PLUS) {
                    _LedApp.Groups.SetShunt(Shunt.I1A, grp);
                }
            }
        }

        /// <summary>
        /// Retrieves the schematic file nemae for the specific wizard instance.
        /// </summary>
        /// <returns>A string with the name of the schematic file.</returns>
        public string SchematicName() {
            // For example, LedEfficiency gives "LedInpOut.png", while LED or any other ID gives
            // "Led.png".
            string schName = "Led";

            switch (_WizardID) {
                case WizID.LedInput:
                    schName += "Inp";
                    break;

                case WizID.LedOutput:
                    schName += "Out";
                    break;

                case WizID.LedEfficiency:
                    schName += "InpOut";
                    break;
            }

            schName += ".png";
            return schName;
        }
    }
}
