using System;

using PowerLink;
using PowerStudio.ProgramData;
using PowerStudio.UserData;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Wizard window for the PWM drive applications. Each WizID builds its own page list: the
    /// output wizard measures the drive output in group 1, and the efficiency wizard measures the
    /// drive input in group 1 and its output in group 2. On Finish, the PWM drive app that matches
    /// the phase choices is copied, its shunts and current scaling are set from the sensing
    /// choices, and it is applied to the instrument.
    /// </summary>
    public class ClsPWMDriveWizard : WizardWindow
    {
        #region Constants
        /// <summary>
        /// A peak current at or below this selects the 1 A shunt. For example, 1.4 selects it and
        /// 1.5 does not.
        /// </summary>
        private const double CurrentTreshold = 1.414;

        /// <summary>
        /// Sensing values the pages compare against. NoSensing marks a side that is not measured,
        /// such as the input of the output-only wizard.
        /// </summary>
        public static class SensingConfiguration
        {
            public const CurrentSense NoSensing = CurrentSense.None;
        }
        #endregion

        #region Member Variables
        /// <summary>
        /// Must not be null: the constructor, InstrumentType and FinishWizard dereference it.
        /// </summary>
        private ClsInstrument _Instrument = null;
        private WizID _WizardID;
        private WizID _RestartWithNewID = WizID.None;

        /// <summary>
        /// Starting values match the pages' own: a 10 A peak, a 100:1 current transformer and a
        /// 1 V/A transducer (stored as its reciprocal, 1 A/V).
        /// </summary>
        private double _PeakInputCurrent = 10;
        private double _PeakOutputCurrent = 10;
        private bool _InputIs3Phase = false;
        private bool _OutputIs3Phase = false;
        private CurrentSense _InputSensing = CurrentSense.DirectMeasure;
        private CurrentSense _OutputSensing = CurrentSense.DirectMeasure;
        private double _InputCurrentScaling = 100;
        private double _OutputCurrentScaling = 100;
        private double _InputExtShuntScaling = 1.0;
        private double _OutputExtShuntScaling = 1.0;
        #endregion

        #region Constructor
        public ClsPWMDriveWizard(WizID id, ClsInstrument instr)
        {
            _Instrument = instr;
            PWMDriveConstructor(id);
        }

        /// <summary>
        /// Also runs again when NextPage restarts with a new ID, so it clears the shown content and
        /// pages before rebuilding.
        /// </summary>
        private void PWMDriveConstructor(WizID id)
        {
            ThisPage.Content = null;
            PagesClear();

            switch (id)
            {
                case WizID.PWMDrive:
                    // The selector page alone, left only through a restart.
                    AddSelectorPage();
                    PageShow(0);
                    break;

                case WizID.PWMDriveOutput:
                    // The selector stays as page 0 so Back can reach it; the wizard opens at page 1.
                    AddSelectorPage();

                    PageAdd(new ClsWizardPage(new UcPWMDriveWizardOutputPage(this),
                        "PWM Drive Output Wizard",
                        "This wizard is used to measure the output of a PWM motor drive as shown in the schematic diagram.",
                        "PWM Drive Output Application", NextEnabled, PreviousEnabled, FinishDisabled, HelpEnabled, CancelEnabled));

                    PageAdd(new ClsWizardPage(new UcPWMDriveWizardOutputSensingPage(this),
                        "PWM Drive Output Wizard (Output current)",
                        "The drive output current can be measured directly, through a current transformer or through a voltage output current transducer.",
                        "PWM Drive Output Application", NextEnabled, PreviousEnabled, FinishDisabled, HelpEnabled, CancelEnabled));

                    PageAdd(new ClsWizardPage(new UcPWMDriveWizardUltimatePage(this),
                        "PWM Drive Output Wizard",
                        PMConnectionString,
                        "PWM Drive Output Application", NextDisabled, PreviousEnabled, FinishEnabled, HelpEnabled, CancelEnabled));
                    PageShow(1);
                    break;

                case WizID.PWMDriveEfficiency:
                    AddSelectorPage();

                    PageAdd(new ClsWizardPage(new UcPWMDriveWizardInputPage(this),
                        "PWM Drive Efficiency Wizard (Drive input)",
                        "This wizard assumes a mains input to a PWM motor drive as shown in the schematic diagram.",
                        "PWM Drive Efficiency Application", NextEnabled, PreviousEnabled, FinishDisabled, HelpEnabled, CancelEnabled));

                    PageAdd(new ClsWizardPage(new UcPWMDriveWizardInputSensingPage(this),
                        "PWM Drive Efficiency Wizard (Input current)",
                        "The drive input current can be measured directly, through a current transformer or through a voltage output current transducer.",
                        "PWM Drive Efficiency Application", NextEnabled, PreviousEnabled, FinishDisabled, HelpEnabled, CancelEnabled));

                    PageAdd(new ClsWizardPage(new UcPWMDriveWizardOutputPage(this),
                        "PWM Drive Efficiency Wizard (Drive output)",
                        "Simultaneously measuring power at the drive input and output allows accurate efficiency measurements.",
                        "PWM Drive Efficiency Application", NextEnabled, PreviousEnabled, FinishDisabled, HelpEnabled, CancelEnabled));

                    PageAdd(new ClsWizardPage(new UcPWMDriveWizardOutputSensingPage(this),
                        "PWM Drive Efficiency Wizard (Output current)",
                        "The drive output current can be measured directly, through a current transformer or through a voltage output current transducer.",
                        "PWM Drive Efficiency Application", NextEnabled, PreviousEnabled, FinishDisabled, HelpEnabled, CancelEnabled));

                    PageAdd(new ClsWizardPage(new UcPWMDriveWizardUltimatePage(this),
                        "PWM Drive Efficiency Wizard",
                        PMConnectionString,
                        "PWM Drive Efficiency Application", NextDisabled, PreviousEnabled, FinishEnabled, HelpEnabled, CancelEnabled));
                    PageShow(1);
                    break;

                default:
                    // Thrown after the page list has been cleared and before _WizardID changes.
                    throw new ArgumentException("An attempt to create an instance of ClsPWMDriveWizard class using incorrect WizardID: " + id);
            }

            _WizardID = id;

            switch (_WizardID)
            {
                case WizID.PWMDriveOutput:
                    // Only the output is measured, so the input side has no sensing and no
                    // connection rows.
                    _InputIs3Phase = false;
                    _InputSensing = SensingConfiguration.NoSensing;
                    Help.Help.SetKeyword(this, "PWM Drive Output Application");
                    break;

                case WizID.PWMDriveEfficiency:
                    _InputSensing = CurrentSense.DirectMeasure;
                    Help.Help.SetKeyword(this, "PWM Drive Efficiency Application");
                    break;
            }
        }

        /// <summary>
        /// Page 0 of every variant. Next stays disabled until a choice on it sets a restart ID.
        /// </summary>
        private void AddSelectorPage()
        {
            PageAdd(new ClsWizardPage(new UcPWMDriveWizardSelectorPage(this),
                "PWM Drive Wizard",
                Properties.Resources.ProgPublisher + " Power Analyzers measure the complex, high frequency waveforms at the input and output of PWM motor drives.",
                "Applications Wizard", NextDisabled, PreviousDisabled, FinishDisabled, HelpEnabled, CancelEnabled));
        }
        #endregion

        #region Getters/Setters
        public WizID WizardID
        {
            get { return _WizardID; }
        }

        public InstrumentType InstrumentType
        {
            get { return _Instrument.InstrumentType; }
        }

        public ClsInstrument Instrument
        {
            get { return _Instrument; }
        }

        /// <summary>
        /// Set RestartWithNewID on the first page when the wizard must restart with a new ID, e.g.
        /// WizID.PWMDriveOutput. Write-only: NextPage reads it and clears it.
        /// </summary>
        public WizID RestartWithNewID
        {
            set { _RestartWithNewID = value; }
        }

        public bool InputIs3Phase
        {
            get { return _InputIs3Phase; }
            set { _InputIs3Phase = value; }
        }

        public bool OutputIs3Phase
        {
            get { return _OutputIs3Phase; }
            set { _OutputIs3Phase = value; }
        }

        public double PeakInputCurrent
        {
            get { return _PeakInputCurrent; }
            set { _PeakInputCurrent = value; }
        }

        public double PeakOutputCurrent
        {
            get { return _PeakOutputCurrent; }
            set { _PeakOutputCurrent = value; }
        }

        /// <summary>
        /// Worked out from the peak on every read, so it follows later PeakInputCurrent changes.
        /// The connection table and FinishWizard decide per instrument type what it means.
        /// </summary>
        public bool InputGroupIsUsing1AShunt
        {
            get { return _PeakInputCurrent <= CurrentTreshold; }
        }

        public bool OutputGroupIsUsing1AShunt
        {
            get { return _PeakOutputCurrent <= CurrentTreshold; }
        }

        public CurrentSense InputSensing
        {
            get { return _InputSensing; }
            set { _InputSensing = value; }
        }

        public CurrentSense OutputSensing
        {
            get { return _OutputSensing; }
            set { _OutputSensing = value; }
        }

        /// <summary>
        /// Current transformer ratio, primary over secondary, e.g. 100 for 100:1.
        /// </summary>
        public double InputCurrentScaling
        {
            get { return _InputCurrentScaling; }
            set { _InputCurrentScaling = value; }
        }

        public double OutputCurrentScaling
        {
            get { return _OutputCurrentScaling; }
            set { _OutputCurrentScaling = value; }
        }

        /// <summary>
        /// Transducer scaling in A/V, the reciprocal of the V/A the sensing page shows.
        /// </summary>
        public double InputExtShuntScaling
        {
            get { return _InputExtShuntScaling; }
            set { _InputExtShuntScaling = value; }
        }

        public double OutputExtShuntScaling
        {
            get { return _OutputExtShuntScaling; }
            set { _OutputExtShuntScaling = value; }
        }
        #endregion

        #region Member Functions
        /// <summary>
        /// From page 0 with a pending restart ID, the wizard is rebuilt for that ID instead of
        /// advancing.
        /// </summary>
        public override void NextPage()
        {
            if (NextButtonEnabled && (PageIndex <= PageCount - 1))
            {
                if ((_RestartWithNewID != WizID.None) && (PageIndex == 0))
                {
                    PWMDriveConstructor(_RestartWithNewID);
                    _RestartWithNewID = WizID.None;
                }
                else
                {
                    base.NextPage();
                }
            }
        }

        /// <summary>
        /// The phase choices pick the app by the channels they need: a three-phase side takes two
        /// channels and a single-phase side one. The pages allow a three-phase input only with a
        /// three-phase output. If applying throws, the window stays open.
        /// </summary>
        public override void FinishWizard()
        {
            if (FinishButtonEnabled)
            {
                ClsMeasurementApp app = null;

                switch (_WizardID)
                {
                    case WizID.PWMDriveOutput:
                        app = ClsProgData.MeasurementApps[_OutputIs3Phase ? MeasurementAppID.AppPWMDriveOutput2Ch : MeasurementAppID.AppPWMDriveOutput1Ch,
                                                          _Instrument.InstrumentType].DeepCopy();
                        SetUpSensing(app, _OutputSensing, _OutputCurrentScaling, _OutputExtShuntScaling, OutputGroupIsUsing1AShunt, 1);
                        break;

                    case WizID.PWMDriveEfficiency:
                        MeasurementAppID id;
                        if (_InputIs3Phase)
                            id = MeasurementAppID.AppPWMDriveEfficiency4Ch;
                        else if (_OutputIs3Phase)
                            id = MeasurementAppID.AppPWMDriveEfficiency3Ch;
                        else
                            id = MeasurementAppID.AppPWMDriveEfficiency2Ch;

                        app = ClsProgData.MeasurementApps[id, _Instrument.InstrumentType].DeepCopy();
                        SetUpSensing(app, _InputSensing, _InputCurrentScaling, _InputExtShuntScaling, InputGroupIsUsing1AShunt, 1);
                        SetUpSensing(app, _OutputSensing, _OutputCurrentScaling, _OutputExtShuntScaling, OutputGroupIsUsing1AShunt, 2);
                        break;

                    default:
                        // The selector-only wizard has no app, and null is what is applied.
                        break;
                }

                _Instrument.ApplyMeasurementApp(app);
                base.FinishWizard();
            }
        }

        /// <summary>
        /// Sets one group's shunt and current scaling from its sensing method. A transducer goes to
        /// the external shunt input with its A/V scaling, and a current transformer scales by its
        /// ratio. Direct and transformer sensing take the internal 1 A shunt where the connection
        /// table asks for it (Mellato and Norma); otherwise the app's shunt is left as it is.
        /// </summary>
        private void SetUpSensing(ClsMeasurementApp app, CurrentSense sense, double ctScaling, double extScaling, bool use1AShunt, int grp)
        {
            switch (sense)
            {
                case CurrentSense.VoltageOutputTransducer:
                    // PM1000, PM3000 and PM300 number their external shunt 1; the others 2.
                    if ((_Instrument.InstrumentType == InstrumentType.PM1000) ||
                        (_Instrument.InstrumentType == InstrumentType.PM3000) ||
                        (_Instrument.InstrumentType == InstrumentType.PM300))
                        app.Groups.SetShunt(Shunt.External, grp);
                    else
                        app.Groups.SetShunt(Shunt.PA4External, grp);
                    app.Groups.SetCurrentScaling(extScaling, grp);
                    return;

                case CurrentSense.CurrentTransformer:
                    app.Groups.SetCurrentScaling(ctScaling, grp);
                    break;
            }

            if (use1AShunt &&
                ((_Instrument.InstrumentType == InstrumentType.Mellato) ||
                 (_Instrument.InstrumentType == InstrumentType.Norma)))
            {
                app.Groups.SetShunt(Shunt.Internal1A, grp);
            }
        }

        /// <summary>
        /// The schematic follows the wizard and its phase choices, e.g. "PWMDriveOut3Ph.png" for a
        /// three-phase output, or "PWMDriveInpOut1Ph3Ph.png" for the efficiency wizard with a
        /// single-phase input and a three-phase output. The selector alone gives "PWMDrive.png".
        /// </summary>
        public string SchematicName()
        {
            string name = "PWMDrive";

            switch (_WizardID)
            {
                case WizID.PWMDriveOutput:
                    name += "Out" + PhaseName(_OutputIs3Phase);
                    break;
                case WizID.PWMDriveEfficiency:
                    name += "InpOut" + PhaseName(_InputIs3Phase) + PhaseName(_OutputIs3Phase);
                    break;
            }

            name += ".png";
            return name;
        }

        private static string PhaseName(bool is3Phase)
        {
            return is3Phase ? "3Ph" : "1Ph";
        }
        #endregion
    }
}
