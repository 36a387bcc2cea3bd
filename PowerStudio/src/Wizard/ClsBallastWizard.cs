/*
 * Runs the ballast measurement wizard on top of the generic WizardWindow. It picks the pages for a
 * wizard ID and takes a DeepCopy of the matching measurement app for the instrument type. The
 * pages then set tube, current and frequency choices through its properties. On finish it sets
 * wiring, summing, shunt and modulation frequency on that copy and applies it to the instrument.
 * The selector page at index 0 can store RestartWithNewID, and NextPage then rebuilds the wizard
 * for that ID instead of advancing. The 1A shunt choice comes from comparing the peak currents
 * with CurrentTreshold, and applies to PM6000, PM5100 and PM5300 only.
 */
using System;

using PowerLink;
using PowerStudio.ProgramData;
using PowerStudio.UserData;
using PowerStudio.Logger;
using PowerStudio.Setup.Panels;
using PowerStudio.Setup;
using PowerStudio.Util;
using PowerStudio.Help;

namespace PowerStudio.Wizard
{
    public class ClsBallastWizard : WizardWindow
    {
        #region Constants
        /// <summary>
        /// Compared with &lt;= against the peak currents. A peak of 1.4 selects the 1A shunt, and
        /// 1.5 does not.
        /// </summary>
        private const double CurrentTreshold = 1.414; //If the current in the group is going to be equal or less than this value, the shunt needs to be 1A.
        #endregion

        #region Member Variables
        
        //Wizard Common
        private ClsMeasurementApp _BallastApp = null;
        /// <summary>
        /// Set once in the constructor and read for instrument type and fitted channel count, so it
        /// must not be null.
        /// </summary>
        private ClsInstrument _Instrument = null;
        private WizID _WizardID;
        /// <summary>
        /// Both shunt flags are overwritten by their getters on every read, so assigning them
        /// directly would have no lasting effect.
        /// </summary>
        private bool _InputGroupIsUsing1AShunt=false;
        private bool _OutputGroupIsUsing1AShunt=false;
        private bool _TubeWithFilaments = false;
        private bool _IsDualTube = false;
        /// <summary>
        /// With the threshold of 1.414, these defaults give no 1A shunt for the input (1.5) and a
        /// 1A shunt for the output (1.4) on the three supported types.
        /// </summary>
        private double _PeakInputCurrent = 1.5;
        private double _PeakOutputCurrent = 1.4;
        /// <summary>
        /// Passed to SetBallastModFreq for the output group when the wizard finishes.
        /// </summary>
        private int _BallastModeFrequency = 50;

        #endregion

        #region Constructor

        /// <summary>
        /// The instrument is stored before BallastConstructor runs, because that method reads
        /// _Instrument.
        /// </summary>
        public ClsBallastWizard(WizID id, ClsInstrument instr)
        {
            _Instrument = instr;
            BallastConstructor(id);
        }
        
        /// <summary>
        /// Clears the page content and the page list, then rebuilds. Plain Ballast shows only the
        /// selector. The other IDs put the selector at index 0 and open on page 1. An unknown ID
        /// throws before _WizardID or _BallastApp change.
        /// </summary>
        private void BallastConstructor(WizID id)
        {
            ThisPage.Content = null;     

            PagesClear();
            
            switch (id)
            {
                case WizID.Ballast:
                    PageAdd(new ClsWizardPage(new UcBallastWizardSelectorPage(this), "Ballast Wizard", Properties.Resources.ProgPublisher + " Power Analyzers allow accurate measurement of highly modulated high frequency signals produced by modern electronic lighting ballasts.", "Applications Wizard", false, false, false, true, true));
                    PageShow(0);
                    break;
                case WizID.BallastInput:
                    PageAdd(new ClsWizardPage(new UcBallastWizardSelectorPage(this), "Ballast Wizard", Properties.Resources.ProgPublisher + " Power Analyzers allow accurate measurement of highly modulated high frequency signals produced by modern electronic lighting ballasts.", "Applications Wizard", true, false, false, true, true));
                    PageAdd(new ClsWizardPage(new UcBallastWizardInputPage(this), "Ballast Input Wizard", Properties.Resources.ProgPublisher + " Power Analyzers feature fully isolated, floating inputs for the easy and safe connection of the AC power to be measured.", "Ballast Input Application", true, true, false, true, true));
                    PageAdd(new ClsWizardPage(new UcBallastWizardUltimatePage(this), "Ballast Input Wizard", PMConnectionString, "Ballast Input Application", false, true, true, true, true));
                    PageShow(1);
                    break;
                case WizID.BallastOutput:
                    PageAdd(new ClsWizardPage(new UcBallastWizardSelectorPage(this), "Ballast Wizard", Properties.Resources.ProgPublisher + " Power Analyzers allow accurate measurement of highly modulated high frequency signals produced by modern electronic lighting ballasts.", "Applications Wizard", false, false, false, true, true));
                    PageAdd(new ClsWizardPage(new UcBallastWizardOutputPage(this), "Electronic Ballast Output Wizard", "The Ballast CT simplifies the measurement of tube current in high frequency electronic lighting ballasts by isolating common mode switching voltages and separating heater current.", "Ballast Output Application", true, true, false, true, true));
                    PageAdd(new ClsWizardPage(new UcBallastWizardUltimatePage(this), "Electronic Ballast Output Wizard", PMConnectionString, "Ballast Output Application", false, true, true, true, true));
                    PageShow(1);
                    break;
                case WizID.BallastEfficiency:
                    PageAdd(new ClsWizardPage(new UcBallastWizardSelectorPage(this), "Ballast Wizard", Properties.Resources.ProgPublisher + " Power Analyzers allow accurate measurement of highly modulated high frequency signals produced by modern electronic lighting ballasts.", "Applications Wizard", false, false, false, true, true));
                    PageAdd(new ClsWizardPage(new UcBallastWizardInputPage(this), "Electronic Ballast Efficiency Wizard (Ballast Input)", Properties.Resources.ProgPublisher + " Power Analyzers feature fully isolated, floating inputs for the easy and safe connection of the AC power to be measured", "Ballast Efficiency Application", true, true, false, true, true));
                    PageAdd(new ClsWizardPage(new UcBallastWizardOutputPage (this), "Electronic Ballast Efficiency Wizard (Ballast Output)", "The Ballast CT simplifies the measurement of tube current in high frequency electronic lighting ballasts by isolating common mode switching voltages and separating heater current.", "Ballast Efficiency Application", true, true, false, true, true));
                    PageAdd(new ClsWizardPage(new UcBallastWizardUltimatePage(this), "Electronic Ballast Efficiency Wizard", PMConnectionString, "Ballast Efficiency Application", false, true, true, true, true));
                    PageShow(1); 
                    break;
                default:
                    throw new ArgumentException("An attempt to create an instance of ClsBallastWizard class using incorrect WizardID: " + id);
            }

            _WizardID = id;

            // Picks the template for the ID and instrument type and keeps the result of DeepCopy,
            // so edits made on finish act on the copy rather than on the entry in ClsProgData.
            switch (_WizardID)
            {
                case WizID.Ballast:
                    _BallastApp = null;
                    break;
                case WizID.BallastInput:
                    _BallastApp = ClsProgData.MeasurementApps[MeasurementAppID.AppBallastInput, _Instrument.InstrumentType].DeepCopy();
                    // Forces single tube with filaments for input. SchematicName depends on these
                    // flags.
                    IsDualTube = false;
                    TubeWithFilaments = true;
                    Help.Help.SetKeyword(this, "Ballast Input Application");
                    break;
                case WizID.BallastOutput:
                    // Two or more fitted channels select the 2-channel output template. Fewer
                    // select the 1-channel one.
                    if (_Instrument.PMIdentity.FittedChannels.Count >= 2)
                        _BallastApp = ClsProgData.MeasurementApps[MeasurementAppID.AppBallastOutput2Ch, _Instrument.InstrumentType].DeepCopy();
                    else
                        _BallastApp = ClsProgData.MeasurementApps[MeasurementAppID.AppBallastOutput1Ch, _Instrument.InstrumentType].DeepCopy();

                    IsDualTube = false;
                    Help.Help.SetKeyword(this, "Ballast Output Application");
                    break;
                case WizID.BallastEfficiency:
                    // Three or more fitted channels select the 3-channel efficiency template,
                    // otherwise the 2-channel one. IsDualTube is not reset here, so a value from
                    // before a restart is kept.
                    if (_Instrument.PMIdentity.FittedChannels.Count >= 3)
                        _BallastApp = ClsProgData.MeasurementApps[MeasurementAppID.AppBalastEfficiency3Ch, _Instrument.InstrumentType].DeepCopy();
                    else
                    _BallastApp = ClsProgData.MeasurementApps[MeasurementAppID.AppBalastEfficiency2Ch, _Instrument.InstrumentType].DeepCopy();
                    Help.Help.SetKeyword(this, "Ballast Efficiency Application");
                    break;
                default:
                    _BallastApp = null;
                    break;
            }  
        }
        #endregion

        #region Getters/Setters
        public WizID WizardID
        { 
            get 
            { 
                return _WizardID; 
            } 
        }

        public InstrumentType InstrumentType
        {
            get 
            { 
                return _Instrument.InstrumentType; 
            }
        }

        public ClsInstrument Instrument
        {
            get 
            {
                return _Instrument;
            }
        }

        public double PeakInputCurrent
        {
            get
            {
                return _PeakInputCurrent;
            }
            set 
            {
                _PeakInputCurrent = value; 
            }
        }

        /// <summary>
        /// Recomputed on every read from the instrument type and _PeakInputCurrent. Any other
        /// instrument type always gives false.
        /// </summary>
        public bool InputGroupIsUsing1AShunt
        {
            get 
            {
                if ((_Instrument.InstrumentType == InstrumentType.PM6000) || (_Instrument.InstrumentType == InstrumentType.PM5100) || (_Instrument.InstrumentType == InstrumentType.PM5300))
                {
                    if (_PeakInputCurrent <= CurrentTreshold)
                        _InputGroupIsUsing1AShunt = true;
                    else
                        _InputGroupIsUsing1AShunt = false;
                }
                else
                    _InputGroupIsUsing1AShunt = false;

                return _InputGroupIsUsing1AShunt;
            }

        }

        public double PeakOutputCurrent
        {
            get
            {
                return _PeakOutputCurrent;
            }
            set 
            { 
                _PeakOutputCurrent = value; 
            }
        }

        /// <summary>
        /// Same rule as the input flag, but using _PeakOutputCurrent.
        /// </summary>
        public bool OutputGroupIsUsing1AShunt
        {
            get 
            {
                if ((_Instrument.InstrumentType == InstrumentType.PM6000) || (_Instrument.InstrumentType == InstrumentType.PM5100) || (_Instrument.InstrumentType == InstrumentType.PM5300))
                {
                    if (_PeakOutputCurrent <= CurrentTreshold)
                        _OutputGroupIsUsing1AShunt= true;
                    else
                        _OutputGroupIsUsing1AShunt = false;
                }
                else
                    _OutputGroupIsUsing1AShunt = false;

                return _OutputGroupIsUsing1AShunt;
            }
        }

        public int BallastModeFrequency
        {
            get
            {
                return _BallastModeFrequency;
            }
            set 
            {
                _BallastModeFrequency = value; 
            }
        }

        public bool TubeWithFilaments
        {
            get
            {
                return _TubeWithFilaments;
            }
            set 
            {
                _TubeWithFilaments = value; 
            }
        }

        public bool IsDualTube
        {
            get
            {
                return _IsDualTube;
            }
            set
            {
                _IsDualTube = value;
            }
        }

        private WizID _RestartWithNewID;
        /// <summary>
        /// Write-only. It is read only by NextPage, which clears it to WizID.None after a restart.
        /// </summary>
        public WizID RestartWithNewID
        {
            set { _RestartWithNewID = value; }
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// Acts only when Next is enabled. On page 0 with a pending restart ID, it rebuilds the
        /// wizard for that ID, which shows page 1 of the new page set. Otherwise the base class
        /// advances.
        /// </summary>
        public override void NextPage() 
        {
            if (NextButtonEnabled) 
            {
                if (PageIndex <= PageCount - 1) 
                {
                    if (_RestartWithNewID != WizID.None && PageIndex == 0) 
                    {
                        BallastConstructor(_RestartWithNewID);
                        _RestartWithNewID = WizID.None;
                    }
                    else
                        base.NextPage(); 
                }
            }
        }

        /// <summary>
        /// Input uses group 1. Output uses group 1. Efficiency uses group 1 for input and group 2
        /// for output. A dual tube gets pmW1 wiring with summed results on the output group, and a
        /// single tube gets pmW1ph1. Plain Ballast sets the app to null, which is what
        /// ApplyMeasurementApp then receives.
        /// </summary>
        public override void FinishWizard()
        {
            if (FinishButtonEnabled) 
            {
                switch (_WizardID)
                {
                    case WizID.BallastInput: 
                        SetUpBallastInput(1);
                        break;
                    case WizID.BallastOutput:
                        if (_IsDualTube)
                        {
                            _BallastApp.Groups.SetWiring(InstChNum.pmChannelAC1, Wiring.pmW1, 1);
                            _BallastApp.Groups.SetSumResults(true, 1);
                            SetUpBallastOutput(1);
                        }
                        else
                        {
                            _BallastApp.Groups.SetWiring(InstChNum.pmChannelAC1, Wiring.pmW1ph1, 1);
                            SetUpBallastOutput(1);
                        }
                        break;
                    case WizID.BallastEfficiency:
                        SetUpBallastInput(1);
                        if (_IsDualTube)
                        {
                            _BallastApp.Groups.SetWiring(InstChNum.pmChannelAC2, Wiring.pmW1, 2);
                            _BallastApp.Groups.SetSumResults(true, 2);
                            SetUpBallastOutput(2);
                        }
                        else
                        {
                            _BallastApp.Groups.SetWiring(InstChNum.pmChannelAC2, Wiring.pmW1ph1, 2);
                            SetUpBallastOutput(2);
                        }
                        break;
                    default:
                        _BallastApp = null;
                        break;
                }

                // The app is applied before the base finish runs.
                _Instrument.ApplyMeasurementApp(_BallastApp);
                
                base.FinishWizard();                                    
            }
        }
                
        /// <summary>
        /// Every branch sets the same 1A shunt. Since InputGroupIsUsing1AShunt can only be true for
        /// these three types, any true result sets it. Otherwise the template's shunt is kept.
        /// </summary>
        private void SetUpBallastInput(int grp) 
        {   
            if (InputGroupIsUsing1AShunt)
            {
                if (_Instrument.InstrumentType == InstrumentType.PM6000) 
                {
                    _BallastApp.Groups.SetShunt(Shunt.pm1A, grp);
                }

                if (_Instrument.InstrumentType == InstrumentType.PM5300) 
                {
                    _BallastApp.Groups.SetShunt(Shunt.pm1A, grp);
                }

                if (_Instrument.InstrumentType == InstrumentType.PM5100)
                {
                    _BallastApp.Groups.SetShunt(Shunt.pm1A, grp);
                }
            }
        }

        /// <summary>
        /// Same shunt rule as the input, using the output flag. The modulation frequency is set
        /// whether or not the shunt changes.
        /// </summary>
        private void SetUpBallastOutput(int grp)
        {
            if (OutputGroupIsUsing1AShunt)
            {
                if (_Instrument.InstrumentType == InstrumentType.PM6000)
                {
                    _BallastApp.Groups.SetShunt(Shunt.pm1A, grp);
                }

                if (_Instrument.InstrumentType == InstrumentType.PM5300)
                {
                    _BallastApp.Groups.SetShunt(Shunt.pm1A, grp);
                }

                if (_Instrument.InstrumentType == InstrumentType.PM5100)
                {
                    _BallastApp.Groups.SetShunt(Shunt.pm1A, grp);
                }
            }

            _BallastApp.Groups.SetBallastModFreq(_BallastModeFrequency,grp);
        }

        /// <summary>
        /// Builds an image file name from the ID and the flags. For example, efficiency with a dual
        /// tube and no filaments gives "BallastEfficiency" → "BallastInpOutDual.png". Ballast
        /// input, with the flags the constructor sets and no later change, gives
        /// "BallastInpSingleFilam.png".
        /// </summary>
        public string SchematicName()
        {
            string name = "Ballast";

            switch (_WizardID)
            {
                case WizID.BallastInput:
                    name += "Inp";
                    break;
                case WizID.BallastOutput:
                    name += "Out";
                    break;
                case WizID.BallastEfficiency:
                    name += "InpOut";
                    break;
                default:
                    break;
            }

            if (IsDualTube)
            {
                name += "Dual";
            }
            else
            {
                name += "Single";
            }

            if (TubeWithFilaments)
            {
                name += "Filam";
            }

            name += ".png";

            return name;
        }
        #endregion
    }
}
