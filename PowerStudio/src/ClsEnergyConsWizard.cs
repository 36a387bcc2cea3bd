/*
 * Drives an energy consumption setup wizard for one instrument. It builds a page list from a
 * wizard id and collects the user's choices through properties that the page controls set. On
 * Finish it writes those choices into a measurement app and hands that app to the instrument. With
 * the Energy id there is a single selector page, and a new id stored in RestartWithNewID is picked
 * up by NextPage, which rebuilds the pages instead of advancing. The choice fields survive that
 * rebuild, since only the page list and the app are replaced.
 */
using System;
using System.Windows;

using PowerLink;

using PowerStudio.Help;
using PowerStudio.ProgramData;
using PowerStudio.UserData;
using PowerStudio.Wizard;

namespace PowerStudio
{
    /// <summary>
    /// Inherits PageAdd, PageShow, PagesClear, ThisPage, PageIndex, PageCount and the button state
    /// from WizardWindow, since none of them is declared here.
    /// </summary>
    public class ClsEnergyConsWizard
        : WizardWindow
    {
        private WizID _WizardID;
        private ClsMeasurementApp _EnergyConsApp;
        private ClsInstrument _Instrument;
        private Boolean _Is3Phase;
        private Boolean _Is3Phase4Wire;
        /// <summary>
        /// The default of 10 lies above CurrentTreshold, so IsUsing1AShunt is false until a page
        /// sets a peak of 1.414 or lower.
        /// </summary>
        private Double _PeakCurrent = 10;
        private Boolean _IsUsing1AShunt = false;
        /// <summary>
        /// Limit for IsUsing1AShunt: a peak at or below it selects the shunt, so 1.414 gives true
        /// and 1.5 gives false.
        /// </summary>
        private const Double CurrentTreshold = 1.414;
        private Boolean _TotalPowerRequested;
        private Boolean _CVARsRequested;
        /// <summary>
        /// Starts at 1, so FinishWizard has a target PF even if the options page never writes one.
        /// </summary>
        private Double _TargetPF        = 1;
        /// <summary>
        /// None means no restart is pending; NextPage checks this on page 0 and resets it after
        /// rebuilding.
        /// </summary>
        private WizID _RestartWithNewID = WizID.None;

        public ClsEnergyConsWizard( WizID id, ClsInstrument instr )
        {
            // Must be set before EnergyConsConstructor runs, because the EnergyConsumption branch
            // reads the instrument type through this field.
            _Instrument = instr;
            EnergyConsConstructor( id );
        }

        /// <summary>
        /// Rebuilds the whole page list for id and reloads the measurement app. It is called from
        /// the constructor and again from NextPage when a restart is pending, so it first drops the
        /// current page content and pages.
        /// </summary>
        private void EnergyConsConstructor( WizID id )
        {
            ThisPage.Content = null;
            PagesClear();
            switch ( id )
            {
                case WizID.Energy:
                    {
                        // The five flags after the help keyword are Next, Previous, Finish, Help
                        // and Cancel in ClsWizardPage order, so this lone page allows only Help
                        // and Cancel.
                        PageAdd( new ClsWizardPage(
                                   new UcEnergyConsWizardSelectorPage( this ),
                                   "Energy Consumption Wizard",
                                   @"All manufacturers are under constant pressure to make more energy-efficient products. " +
                                   Properties.Resources.ProgPublisher + @" Analyzers are perfect for measuring the total " +
                                   @"energy consumption over time.",
                                   "Applications Wizard",
                                   false,
                                   false,
                                   false,
                                   true,
                                   true ) );
                        PageShow( 0 );
                    }
                    break;

                case WizID.EnergyConsumption:
                    {
                        PageAdd( new ClsWizardPage(
                                   new UcEnergyConsWizardSelectorPage( this ),
                                   "Energy Consumption Wizard",
                                   @"All manufacturers are under constant pressure to make more energy-efficient products. " +
                                   Properties.Resources.ProgPublisher + @" Analyzers are perfect for measuring the total " +
                                   @"energy consumption over time.",
                                   "Applications Wizard",
                                   false,
                                   false,
                                   false,
                                   true,
                                   true ) );
                        // Config page flags allow Next but not Previous.
                        PageAdd( new ClsWizardPage(
                                   new UcEnergyConsWizardConfigPage( this ),
                                   "Energy Consumption Wizard",
                                   Properties.Resources.ProgPublisher + @" Power Analyzers are designed to provide clear " +
                                   @"and accurate measurements of electrical power and energy on all " +
                                   @"electrical products.",
                                   "Energy Consumption Application",
                                   true,
                                   false,
                                   false,
                                   true,
                                   true ) );
                        // Watt meters skip the options page, so their list has three pages and the
                        // last one sits at index 2 instead of 3.
                        if ( InstrumentType != InstrumentType.WattMeter ) 
                        {
                            PageAdd( new ClsWizardPage(
                                       new UcEnergyConsWizardOptionsPage( this ),
                                       "Energy Consumption Wizard",
                                       "If required, the analyzer can calculate the value of VAr's required to correct the average" +
                                       " power factor of your product to a target power factor value.",
                                       "Energy Consumption Application",
                                       true,
                                       true,
                                       false,
                                       true,
                                       true ) );
                        }
                        // The last page allows Previous and Finish but not Next, and its header
                        // text is the PMConnectionString value.
                        PageAdd( new ClsWizardPage(
                                   new UcEnergyConsWizardUltimatePage( this ),
                                   "Energy Consumption Wizard",
                                   PMConnectionString,
                                   "Energy Consumption Application",
                                   false,
                                   true,
                                   true,
                                   true,
                                   true ) );
                        // Starts on the config page at index 1; the selector page stays in the
                        // list at index 0 but is not shown first.
                        PageShow( 1 );
                    }
                    break;

                default:
                    // Any id other than Energy or EnergyConsumption ends here, before _WizardID is
                    // assigned.
                    throw new ArgumentException( "An attempt to create an instance of ClsEnergyConsumptionWizard class using " +
                                                 "incorrect WizardID: " + id );
            }
            _WizardID = id;
            switch ( _WizardID )
            {
                case WizID.Energy:
                    // The selector-only wizard has no app, so FinishWizard later passes null to
                    // ApplyMeasurementApp for this id.
                    _EnergyConsApp = null;
                    break;

                case WizID.EnergyConsumption:
                    // Looks up the energy consumption app for this instrument type in
                    // ClsProgData.MeasurementApps and keeps the DeepCopy result, which
                    // FinishWizard edits and applies.
                    _EnergyConsApp = ClsProgData.MeasurementApps[ MeasurementAppID.AppEnergyConsumption, _Instrument.InstrumentType ].DeepCopy();
                    Help.Help.SetKeyword( this, "Energy Consumption Application" );
                    break;

                default:
                    {
                        _EnergyConsApp = null;
                    }
                    break;
            }
        }
        #region Class properties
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

        public Boolean Is3Phase
        {
            get
            {
                return _Is3Phase;
            }
            set
            {
                _Is3Phase = value;
            }
        }

        public Boolean Is3Phase4Wire
        {
            get
            {
                return _Is3Phase4Wire;
            }
            set
            {
                _Is3Phase4Wire = value;
            }
        }

        public Double PeakCurrent
        {
            get
            {
                return _PeakCurrent;
            }
            set
            {
                _PeakCurrent = value;
            }
        }

        /// <summary>
        /// Recomputes the flag from _PeakCurrent on every read, so it always follows the latest
        /// PeakCurrent; the field only keeps the last answer. Example: a PeakCurrent of 1.2 gives
        /// true, the default 10 gives false.
        /// </summary>
        public Boolean IsUsing1AShunt
        {
            get
            {
                if ( _PeakCurrent <= CurrentTreshold )
                {
                    _IsUsing1AShunt = true;
                }
                else
                {
                    _IsUsing1AShunt = false;
                }
                return _IsUsing1AShunt;
            }
        }

        public Boolean TotalPowerRequested
        {
            get
            {
                return _TotalPowerRequested;
            }
            set
            {
                _TotalPowerRequested = value;
            }
        }

        public Boolean CVARsRequested
        {
            get
            {
                return _CVARsRequested;
            }
            set
            {
                _CVARsRequested = value;
            }
        }

        public Double TargetPF
        {
            get
            {
                return _TargetPF;
            }
            set
            {
                _TargetPF = value;
            }
        }

        /// <summary>
        /// Write-only; NextPage is the only reader of the stored id.
        /// </summary>
        public WizID RestartWithNewID
        {
            set
            {
                _RestartWithNewID = value;
            }
        }
        #endregion

        #region Methods for ClsWizard child class
        public override void NextPage()
        {
            // Advances only when Next is enabled and the index is within the page list.
            if ( NextButtonEnabled && ( PageIndex <= PageCount - 1 ) )
            {
                // A pending id on page 0 replaces the advance: the wizard is rebuilt for that id,
                // which for EnergyConsumption opens at index 1.
                if ( ( _RestartWithNewID != WizID.None ) && ( PageIndex == 0 ) )
                {
                    EnergyConsConstructor( _RestartWithNewID );
                    // Cleared after the rebuild, so a later Next from page 0 advances normally.
                    _RestartWithNewID = WizID.None;
                }
                else
                {
                    base.NextPage();
                }
            }
        }

        public override void FinishWizard()
        {
            // Finish does nothing while its button is disabled.
            if ( FinishButtonEnabled )
            {
                switch ( _WizardID )
                {
                    // Nothing to configure here; _EnergyConsApp is still null from the
                    // constructor.
                    case WizID.Energy:
                    break;

                    case WizID.EnergyConsumption:
                    {
                        // Single phase leaves the app's wiring as loaded; three phase sets
                        // Channel1and2 to the 4-wire or 3-wire wiring.
                        if ( Is3Phase )
                        {
                            if ( _Is3Phase4Wire )
                            {
                                _EnergyConsApp.Groups.SetWiring( InstChNum.Channel1and2, Wiring.ThreePhase4Wire, 1 );
                            }
                            else
                            {
                                _EnergyConsApp.Groups.SetWiring( InstChNum.Channel1and2, Wiring.ThreePhase3Wire, 1 );
                            }
                        }
                        // Taken together, the three shunt checks select Twentieth1A for
                        // PowerMeter, DryCal and WattMeter when IsUsing1AShunt holds; other
                        // instrument types keep the app's shunt.
                        if ( IsUsing1AShunt && ( _Instrument.InstrumentType == InstrumentType.PowerMeter ) )
                        {
                            _EnergyConsApp.Groups.SetShunt( Shunt.Twentieth1A, 1 );
                        }
                        if ( IsUsing1AShunt && ( _Instrument.InstrumentType == InstrumentType.DryCal ) )
                        {
                            _EnergyConsApp.Groups.SetShunt( Shunt.Twentieth1A, 1 );
                        }
                        if ( IsUsing1AShunt && ( _Instrument.InstrumentType == InstrumentType.WattMeter ) )
                        {
                            _EnergyConsApp.Groups.SetShunt( Shunt.Twentieth1A, 1 );
                        }
                        // CVAr and the target PF are applied only for DryCal, the only type for
                        // which the options page shows the compensation choice.
                        if ( CVARsRequested && ( _Instrument.InstrumentType == InstrumentType.DryCal ) )
                        {
                            _EnergyConsApp.Groups.SetStdMeasurement( MeasurementType.CVAr, true, 1 );
                            _EnergyConsApp.Groups.SetIntegTargetPF( _TargetPF, 1 );
                        }
                        // Summed results are only switched on here; false leaves the app's setting
                        // as loaded.
                        if ( TotalPowerRequested )
                        {
                            _EnergyConsApp.Groups.SetSumResults( true, 1 );
                        }
                    }
                    break;

                    default:
                    {
                        _EnergyConsApp = null;
                    }
                    break;
                }
                // Reached on every path through the switch, including Energy with a null app;
                // base.FinishWizard runs after the app is applied.
                _Instrument.ApplyMeasurementApp( _EnergyConsApp );
                base.FinishWizard();
            }
        }
        #endregion

        /// <summary>
        /// Builds the image file name that the wizard pages load from /Images/Wizard/: "Integr"
        /// plus a phase part plus ".png". For example, three phase with 3 wires gives
        /// Integr3Ph3W.png.
        /// </summary>
        public string SchematicName()
        {
            String schematicName;

            schematicName = "Integr";
            if ( Is3Phase )
            {
                if ( _Is3Phase4Wire )
                {
                    schematicName += "3Ph4W";
                }
                else
                {
                    schematicName += "3Ph3W";
                }
            }
            else
            {
                // When Is3Phase is false the result is Integr1Ph.png, whatever _Is3Phase4Wire
                // holds.
                schematicName += "1Ph";
            }
            schematicName += ".png";
            return schematicName;
        }
    }
}
