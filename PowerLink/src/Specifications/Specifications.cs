using System.Collections.Generic;
using System.Linq;
using System;


namespace PowerLink.Specifications
{
    /// <summary>
    /// Holds one instrument model's accuracy tables and turns a reading into an absolute
    /// uncertainty. Each table maps a lower frequency bound in Hz to the row that applies from that
    /// bound upward.
    /// </summary>
    internal class ClsInstrumentSpecification
    {
        // Backing fields for PROPERTIES
        private InstrumentType _Instrument;

        // Set of Properties
        public InstrumentType Instrument
        {
            get
            {
                return _Instrument;
            }
            set
            {
                // Tables are rebuilt only when the model changes, so assigning the same model
                // again keeps the current tables untouched.
                if (value != _Instrument)
                {
                    _Instrument = value;

                    // Each case clears and refills only the tables it names. A table a case does
                    // not touch keeps whatever an earlier model put in it.
                    switch (_Instrument)
                    {   // Setup Specification Dictionaries by Instrument

                        // This should not be used but is here to acknowledge the setting of Instrument last
                        // This is to make sure the other SpecDictionaries haven't put other data inside
                        case InstrumentType.NONE:
                            // Leaves every table as it was, so switching to NONE does not empty
                            // the tables filled for an earlier model.
                            break;

                        case InstrumentType.PM1000:
                        /* ------------------------------------------------------------------------------------------------------
                         *                                 Uncertainty
                         * Measure Range Specific:     % of Reading      % of Range      Freq Factor       Other Factor    Const
                         *                              
                         *    0.2% Range                   0.1              0.4              0                 0            0.005      
                         *    2% Range                     0.1              0.1             0.02               0            0.004          
                         *                                
                         *    FREQUENCY >> 45-63Hz         0.05             0.05             0                 0            0          
                         *    FREQUENCY << 45-63Hz         0.1              0.1             0.02              0            0.004
                         *    
                         ------------------------------------------------------------------------------------------------------ */
                            //Vrms, Vdc
                            VrmsSpecsDict.Clear();
                            // Row keys are lower bounds. A reading at 0.005 Hz uses the 0 row, at
                            // 50 Hz the 45 row, and at 70 Hz the 65.01 row.
                            VrmsSpecsDict.Add(0, new BaseSpecification(rdg: 0.1, rng: 0.4, ffactor: 0, otherf: 0, constant: 0.005));
                            VrmsSpecsDict.Add(0.01, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.004));
                            VrmsSpecsDict.Add(45, new BaseSpecification(rdg: 0.05, rng: 0.05, ffactor: 0, otherf: 0, constant: 0));
                            // The key 65.01 rather than 65 keeps 65 Hz itself on the 45 row.
                            VrmsSpecsDict.Add(65.01, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.004));

                            //Vpk
                            VpkSpecsDict.Clear();
                            VpkSpecsDict.Add(0, new BaseSpecification(rdg: 0.5, rng: 0.5, ffactor: 0.02, otherf: 0, constant: 0));

                            //Arms, Adc (Internal 30A)
                            ArmsInt1SpecsDict.Clear();
                            ArmsInt1SpecsDict.Add(0, new BaseSpecification(rdg: 0.1, rng: 0.4, ffactor: 0, otherf: 0, constant: 0.001));
                            ArmsInt1SpecsDict.Add(0.01, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.001));
                            ArmsInt1SpecsDict.Add(45, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0, otherf: 0, constant: 0));
                            ArmsInt1SpecsDict.Add(65.01, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.001));

                            //Apk (NO INTERNAL SHUNTS for Adc)
                            ApkInt1SpecsDict.Clear();
                            ApkInt1SpecsDict.Add(0, new BaseSpecification(rdg: 0.5, rng: 0.5, ffactor: 0.02, otherf: 0, constant: 0));

                            //Arms, Adc (Internal 1A)
                            ArmsInt2SpecsDict.Clear();
                            ArmsInt2SpecsDict.Add(0, new BaseSpecification(rdg: 0.1, rng: 0.4, ffactor: 0, otherf: 0, constant: 0.001));
                            ArmsInt2SpecsDict.Add(0.01, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.001));
                            ArmsInt2SpecsDict.Add(45, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0, otherf: 0, constant: 0.0016));
                            ArmsInt2SpecsDict.Add(65.01, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.001));

                            //Apk (NO INTERNAL SHUNTS for Adc)
                            ApkInt2SpecsDict.Clear();
                            ApkInt2SpecsDict.Add(0, new BaseSpecification(rdg: 0.5, rng: 0.5, ffactor: 0.02, otherf: 0, constant: 0));

                            //Watts = (Vdc +Vrms)*Id+(Iq+Iac)*Measurement Voltage + (Vrms*Iac * (PF - cos (acos (PF) + Phase Error))).
                            //Watts = Watts reading * 1/PF * pct of rdg * 0.01 + 1/pf * rang pk *rang V * Rang A * 0.01 + 1/PF * Hz * 1E-5 * PF Factor * Watts Rdg / PF
                            //NOTE: Range Uncertainty included in Reading Uncertainty
                            WattsSpecsDict.Clear();
                            // From 45 Hz up to 65.01 Hz the Watts row has zero percent of reading
                            // and a positive other factor. GetMeasUncertainty takes that pair to
                            // mean power uncertainty is built from the voltage and current parts.
                            WattsSpecsDict.Add(0, new BaseSpecification(rdg: 0.2, rng: 0.4, ffactor: 0, otherf: 0, constant: 0.004));
                            WattsSpecsDict.Add(10, new BaseSpecification(rdg: 0.2, rng: 0.1, ffactor: 0.05, otherf: 0, constant: 0.004));
                            WattsSpecsDict.Add(45, new BaseSpecification(rdg: 0.0, rng: 0.0, ffactor: 0, otherf: 0.1, constant: 0.0));
                            WattsSpecsDict.Add(65.01, new BaseSpecification(rdg: 0.2, rng: 0.1, ffactor: 0.05, otherf: 0, constant: 0.004));
                            break;



                        // This model fills phase tables and an external shunt table that the
                        // previous case leaves alone.
                        case InstrumentType.PA1000:
                        /* ------------------------------------------------------------------------------------------------------
                         *                                 Uncertainty
                         * Measure Range Specific:          % of Reading        % of Range      Freq Factor    Other Factor    Const
                         *                              
                         *    0.2% Range                  0.1                 0.1             0              0                0.05
                         *    2% Range                    0.1                 0.1             0.02           0                0.05
                         *                                
                         *    FREQUENCY >> 10-850Hz         0.05             0.05             0              0               0.05
                         *    FREQUENCY << 10-850Hz         0.1              0.1              0.02           0               0.05
                         *    
                         * Phase Spec:
                         *      Initial to 45 deg    1% Rdg (Ix/I)           0.1                 0              0               0.01
                         *      45 to 65 Hz          2% Rdg (Ix/I)           0.2/f               0.005          0.005         0.01
                         *      65 to 440 Hz         2.5% Rdg (Ix/I)         0.25/f              0.005          0.005         0.01
                         *      440 to 1000 Hz       2.5% Rdg (Ix/I)         0.25/f              0              0.005         0.01
                         *      
                         *      DISPLAYED PHASE SPEC APPEARS TO BE CALCULATED BASED ON 45-65Hz for COMPUTATION. Below Phase Spec
                         *      is extracted from manual for I/V fundamental inputs (45-65Hz).
                         *      
                         *                           V/I Phase         Range/Reading
                         *      Initial - 1 deg       1% Rdg + 1% Rng/Rdg + 0.1 + 0.01
                         *      1 deg - 5 deg         1% Rdg + 2% Rng/Rdg + 0.1/Freq + 0.005/Freq + 0.01
                         *      5 deg - 60 deg        1% Rdg + 1% Rng/Rdg + 0.1/Freq + 0.005/freq + 0.01
                         *      59 deg - 91 deg       1% Rdg + 0.01/Rdg
                         *      
                         ------------------------------------------------------------------------------------------------------ */
                            //Vrms, Vdc
                            VrmsSpecsDict.Clear();
                            VrmsSpecsDict.Add(0, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0, otherf: 0, constant: 0.05));
                            VrmsSpecsDict.Add(10, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.05));
                            VrmsSpecsDict.Add(45, new BaseSpecification(rdg: 0.05, rng: 0.05, ffactor: 0, otherf: 0, constant: 0.05));
                            // The key 850.01 rather than 850 keeps 850 Hz itself on the 45 row.
                            VrmsSpecsDict.Add(850.01, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.05));
                            //Vphase Spec.
                            VphasSpecsDict.Clear();
                            // AbsPhaseUncertainty reads these fields differently from
                            // AbsUncertainty. The range field is divided by the range peak, and
                            // the frequency factor is scaled by 0.001 rather than 0.00001.
                            VphasSpecsDict.Add(0, new BaseSpecification(rdg: 0.01, rng: 0.2, ffactor: 0.005, otherf: 0, constant: 0.1)); //0.005figure based on 45-65Hz

                            //Vpk
                            VpkSpecsDict.Clear();
                            VpkSpecsDict.Add(0, new BaseSpecification(rdg: 0.5, rng: 0.5, ffactor: 0.02, otherf: 0.0, constant: 0.5));

                            //Arms, Adc
                            ArmsInt1SpecsDict.Clear();
                            ArmsInt1SpecsDict.Add(0, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0, otherf: 0, constant: 0.008));
                            ArmsInt1SpecsDict.Add(10, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.004));
                            ArmsInt1SpecsDict.Add(45, new BaseSpecification(rdg: 0.05, rng: 0.05, ffactor: 0, otherf: 0, constant: 0.004));
                            ArmsInt1SpecsDict.Add(850.01, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.004));
                            //Aphase Spec 2PFactor used due to fact that max uncertainty doesn't change over Ireq, where as PA4000 does
                            Aphas1SpecsDict.Clear();
                            // Written as a quotient so the range term stays tied to the 0.9
                            // divisor.
                            Aphas1SpecsDict.Add(0, new BaseSpecification(rdg: 0.01, rng: 0.2 / 0.9, ffactor: 0.005, otherf: 0, constant: 0.1)); //0.005figure based on 45-65Hz

                            //Apk
                            ApkInt1SpecsDict.Clear();
                            ApkInt1SpecsDict.Add(0, new BaseSpecification(rdg: 0.5, rng: 0.5, ffactor: 0.02, otherf: 0, constant: 0.024));

                            //IntSHUNT2
                            //Arms, Adc
                            ArmsInt2SpecsDict.Clear();
                            ArmsInt2SpecsDict.Add(0, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0, otherf: 0, constant: 0.000166));
                            ArmsInt2SpecsDict.Add(10, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.000083));
                            ArmsInt2SpecsDict.Add(45, new BaseSpecification(rdg: 0.05, rng: 0.05, ffactor: 0, otherf: 0, constant: 0.000083));
                            ArmsInt2SpecsDict.Add(850.01, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.000083));
                            //Aphase Spec 2PFactor used due to fact that max uncertainty doesn't change over Ireq, where as PA4000 does
                            Aphas2SpecsDict.Clear();
                            Aphas2SpecsDict.Add(0, new BaseSpecification(rdg: 0.01, rng: 0.0033333333333333335, ffactor: 0.005, otherf: 0, constant: 0.1)); //0.005figure based on 45-65Hz

                            //Apk 
                            ApkInt2SpecsDict.Clear();
                            ApkInt2SpecsDict.Add(0, new BaseSpecification(rdg: 0.5, rng: 0.5, ffactor: 0.02, otherf: 0, constant: 0.0005));

                            //EXT Shunt    
                            //Arms, Adc
                            ArmsExtSpecsDict.Clear();
                            ArmsExtSpecsDict.Add(0, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0, otherf: 0, constant: 0.0001));
                            ArmsExtSpecsDict.Add(10, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.00005));
                            ArmsExtSpecsDict.Add(45, new BaseSpecification(rdg: 0.05, rng: 0.05, ffactor: 0, otherf: 0, constant: 0.00005));
                            ArmsExtSpecsDict.Add(850.01, new BaseSpecification(rdg: 0.1, rng: 0.1, ffactor: 0.02, otherf: 0, constant: 0.00005));
                            //Aphase Spec 2PFactor used due to fact that max uncertainty doesn't change over Ireq, where as PA4000 does
                            AphasExtSpecsDict.Clear();
                            AphasExtSpecsDict.Add(0, new BaseSpecification(rdg: 0.01, rng: 0.0033333333333333335, ffactor: 0.005, otherf: 0, constant: 0.1)); //0.005figure based on 45-65Hz

                            //Apk 
                            ApkExtSpecsDict.Clear();
                            ApkExtSpecsDict.Add(0, new BaseSpecification(rdg: 0.5, rng: 0.5, ffactor: 0.02, otherf: 0, constant: 0.0003));

                            //Watts = (Vdc +Vrms)*Id+(Iq+Iac)*Measurement Voltage + (Vrms*Iac * (PF - cos (acos (PF) + Phase Error))).
                            //Watts = Watts reading * 1/PF * pct of rdg * 0.01 + 1/pf * rang pk *rang V * Rang A * 0.01 + 1/PF * Hz * 1E-5 * PF Factor * Watts Rdg / PF
                            //NOTE: Range Uncertainty included in Reading Uncertainty
                            WattsSpecsDict.Clear();
                            // An all-zero Watts row makes GetMeasUncertainty use the path that
                            // combines voltage, current and phase terms at every frequency.
                            WattsSpecsDict.Add(0, new BaseSpecification(rdg: 0.0, rng: 0.0, ffactor: 0, otherf: 0.0, constant: 0));
                            break;

                        // These models fill no table, so they keep the previous model's tables, or
                        // none if set first.
                        case InstrumentType.PM6000:
                            break;

                        case InstrumentType.PM3000:
                            break;

                        case InstrumentType.PM300:
                            break;

                        case InstrumentType.PA4000:
                        /* ------------------------------------------------------------------------------------------------------
                         *                                 Uncertainty
                         * Measure Range Specific:          % of Reading        % of Range      Freq Factor    Other Factor    Const
                         *                              
                         *    0.2% Range                  0.05                 0.1            0              0                 0.05
                         *    2% Range                    0.05                 0.05           0.02            0                0.02
                         *                                
                         *    FREQUENCY >> 10-850Hz         0.04               0.04             0              0                0.02
                         *    FREQUENCY << 10-850Hz         0.05               0.05             0.02            0                0.02
                         *    
                         * Phase Spec:
                         *          Initial to 45 deg       0.005 Rdg (Ix/I)       0.1              0              0               0.025
                         *          45 to 1000 Hz           0.005 Rdg (Irng/Ireq)   0.005/f          0.002          0.002           0.025
                         *        i.e. Vlimit  i,e, uncert is the absolute max uncertainty, PF is then derived
                         *             <22deg    (0.005 Rdg * (Vrdg/Vrng)) + (Vplim/Vrng) + 0.005/f + 0.002 + 0.025
                         *              22-90deg  (0.005 Rdg * (Vpkrdg/Vpklim / PF)) + (Vplim/Vrng) + 0.005/f + 0.002 + 0.025
                         *           
                         *      
                         ------------------------------------------------------------------------------------------------------ */
                            //Vrms, Vdc
                            VrmsSpecsDict.Clear();
                            // Same row bounds as PA1000, but with tighter percentages and
                            // constants.
                            VrmsSpecsDict.Add(0, new BaseSpecification(rdg: 0.05, rng: 0.1, ffactor: 0, otherf: 0, constant: 0.05));
                            VrmsSpecsDict.Add(10, new BaseSpecification(rdg: 0.05, rng: 0.05, ffactor: 0.02, otherf: 0, constant: 0.02));
                            VrmsSpecsDict.Add(45, new BaseSpecification(rdg: 0.04, rng: 0.04, ffactor: 0, otherf: 0, constant: 0.02));
                            VrmsSpecsDict.Add(850.01, new BaseSpecification(rdg: 0.05, rng: 0.05, ffactor: 0.02, otherf: 0, constant: 0.02));
                            //Vphase Spec.
                            VphasSpecsDict.Clear();
                            VphasSpecsDict.Add(0, new BaseSpecification(rdg: 0.005, rng: 0.1, ffactor: 0.002, otherf: 0, constant: 0.025));

                            //Vpk
                            VpkSpecsDict.Clear();
                            VpkSpecsDict.Add(0, new BaseSpecification(rdg: 0.2, rng: 0.1, ffactor: 0.01, otherf: 0.0, constant: 0.05));

                            //Arms, Adc
                            ArmsInt1SpecsDict.Clear();
                            ArmsInt1SpecsDict.Add(0, new BaseSpecification(rdg: 0.05, rng: 0.1, ffactor: 0, otherf: 0, constant: 0.00533));
                            ArmsInt1SpecsDict.Add(10, new BaseSpecification(rdg: 0.05, rng: 0.05, ffactor: 0.02, otherf: 0, constant: 0.00213));
                            ArmsInt1SpecsDict.Add(45, new BaseSpecification(rdg: 0.04, rng: 0.04, ffactor: 0, otherf: 0, constant: 0.00213));
                            ArmsInt1SpecsDict.Add(850.01, new BaseSpecification(rdg: 0.05, rng: 0.05, ffactor: 0.02, otherf: 0, constant: 0.00213));
                            //Aphase Spec 2PFactor used due to fact that max uncertainty doesn't change over Ireq, where as PA4000 does
                            Aphas1SpecsDict.Clear();
                            // rng holds 1/9, about 0.1111.
                            Aphas1SpecsDict.Add(0, new BaseSpecification(rdg: 0.005, rng: 0.11111111111111112, ffactor: 0.002, otherf: 0, constant: 0.025));

                            //Apk
                            ApkInt1SpecsDict.Clear();
                            ApkInt1SpecsDict.Add(0, new BaseSpecification(rdg: 0.2, rng: 0.1, ffactor: 0.01, otherf: 0, constant: 0.032));

                            //IntSHUNT2
                            //Arms, Adc
                            ArmsInt2SpecsDict.Clear();
                            ArmsInt2SpecsDict.Add(0, new BaseSpecification(rdg: 0.05, rng: 0.1, ffactor: 0, otherf: 0, constant: 0.0000833));
                            ArmsInt2SpecsDict.Add(10, new BaseSpecification(rdg: 0.05, rng: 0.05, ffactor: 0.02, otherf: 0, constant: 0.0000333));
                            ArmsInt2SpecsDict.Add(45, new BaseSpecification(rdg: 0.04, rng: 0.04, ffactor: 0, otherf: 0, constant: 0.0000333));
                            ArmsInt2SpecsDict.Add(850.01, new BaseSpecification(rdg: 0.05, rng: 0.05, ffactor: 0.02, otherf: 0, constant: 0.0000333));
                            //Aphase Spec 2PFactor used due to fact that max uncertainty doesn't change over Ireq, where as PA1000 does
                            Aphas2SpecsDict.Clear();
                            Aphas2SpecsDict.Add(0, new BaseSpecification(rdg: 0.005, rng: 0.0016666666666666668, ffactor: 0.002, otherf: 0, constant: 0.025));

                            //Apk 
                            ApkInt2SpecsDict.Clear();
                            ApkInt2SpecsDict.Add(0, new BaseSpecification(rdg: 0.2, rng: 0.1, ffactor: 0.01, otherf: 0, constant: 0.0005));

                            //EXT Shunt    
                            //Arms, Adc
                            ArmsExtSpecsDict.Clear();
                            ArmsExtSpecsDict.Add(0, new BaseSpecification(rdg: 0.05, rng: 0.1, ffactor: 0, otherf: 0, constant: 0.00005));
                            ArmsExtSpecsDict.Add(10, new BaseSpecification(rdg: 0.05, rng: 0.05, ffactor: 0.02, otherf: 0, constant: 0.00002));
                            ArmsExtSpecsDict.Add(45, new BaseSpecification(rdg: 0.04, rng: 0.04, ffactor: 0, otherf: 0, constant: 0.00002));
                            ArmsExtSpecsDict.Add(850.01, new BaseSpecification(rdg: 0.05, rng: 0.05, ffactor: 0.02, otherf: 0, constant: 0.00002));
                            //Aphase Spec 2PFactor used due to fact that max uncertainty doesn't change over Ireq, where as PA1000 does
                            AphasExtSpecsDict.Clear();
                            AphasExtSpecsDict.Add(0, new BaseSpecification(rdg: 0.005, rng: 0.001, ffactor: 0.002, otherf: 0, constant: 0.025));

                            //Apk 
                            ApkExtSpecsDict.Clear();
                            ApkExtSpecsDict.Add(0, new BaseSpecification(rdg: 0.2, rng: 0.1, ffactor: 0.01, otherf: 0, constant: 0.0003));

                            //Watts = (Vdc +Vrms)*Id+(Iq+Iac)*Measurement Voltage + (Vrms*Iac * (PF - cos (acos (PF) + Phase Error))).
                            //Watts = Watts reading * 1/PF * pct of rdg * 0.01 + 1/pf * rang pk *rang V * Rang A * 0.01 + 1/PF * Hz * 1E-5 * PF Factor * Watts Rdg / PF
                            //NOTE: Range Uncertainty included in Reading Uncertainty
                            WattsSpecsDict.Clear();
                            // All zeros here too, so power always uses the combined voltage,
                            // current and phase path.
                            WattsSpecsDict.Add(0, new BaseSpecification(rdg: 0.0, rng: 0.0, ffactor: 0, otherf: 0.0, constant: 0));
                            break;

                        default:
                            break;

                    }

                }
            }
        }// END Instrument Property

        // Backing fields for PROPERTIES
        private Dictionary<double, BaseSpecification> VrmsSpecsDict = new Dictionary<double, BaseSpecification>();
        private Dictionary<double, BaseSpecification> VphasSpecsDict = new Dictionary<double, BaseSpecification>();
        private Dictionary<double, BaseSpecification> VpkSpecsDict = new Dictionary<double, BaseSpecification>();
        private Dictionary<double, BaseSpecification> ArmsInt1SpecsDict = new Dictionary<double, BaseSpecification>();
        private Dictionary<double, BaseSpecification> Aphas1SpecsDict = new Dictionary<double, BaseSpecification>();
        private Dictionary<double, BaseSpecification> ApkInt1SpecsDict = new Dictionary<double, BaseSpecification>();
        private Dictionary<double, BaseSpecification> ArmsInt2SpecsDict = new Dictionary<double, BaseSpecification>();
        private Dictionary<double, BaseSpecification> Aphas2SpecsDict = new Dictionary<double, BaseSpecification>();
        private Dictionary<double, BaseSpecification> ApkInt2SpecsDict = new Dictionary<double, BaseSpecification>();
        private Dictionary<double, BaseSpecification> ArmsExtSpecsDict = new Dictionary<double, BaseSpecification>();
        private Dictionary<double, BaseSpecification> AphasExtSpecsDict = new Dictionary<double, BaseSpecification>();
        private Dictionary<double, BaseSpecification> ApkExtSpecsDict = new Dictionary<double, BaseSpecification>();
        private Dictionary<double, BaseSpecification> WattsSpecsDict = new Dictionary<double, BaseSpecification>();

        //Constructor
        public ClsInstrumentSpecification(InstrumentType Inst)
        {
            // Goes through the property setter so the tables get filled. Passing NONE leaves every
            // table empty.
            Instrument = Inst;
        }

        /// <summary>
        /// Returns the row with the largest key not above Freq. A null or empty table gives a row
        /// with the default values 0.1, 0.1, 0.02, 0 and 0.004.
        /// </summary>
        private BaseSpecification GetSpecForFequency(Dictionary<double, BaseSpecification> Specs, double Freq)
        {
            BaseSpecification SpecToUse = new BaseSpecification();

            if (Specs != null)
                if (Specs.Count > 0)
                    SpecToUse = Specs.Where(x => x.Key <= Freq).OrderBy(y => y.Key).Last().Value;

            return SpecToUse;
        }

        /// <summary>
        /// Returns an absolute uncertainty in reading units. Vrdg and Ardg are divided by group
        /// scaling before the tables are applied and multiplied back after. Measurement types not
        /// listed return 0.
        /// </summary>
        public double GetMeasUncertainty(MeasurementType measType, double Reading, double Vrdg, double Ardg, ClsGroup group, double PF, double Freq, double VrngPk, double ArngPk)
        {
            double Unc = 0;

            //We need all the uncertainties as they are all used for some value, i.e. Watts needs Vrdg, Ardg, PF
            double Uvrdg, Uardg, Uvphs, Uaphs;
            BaseSpecification Spec;
            // The peak current table of the group's shunt, picked with the rms tables below.
            Dictionary<double, BaseSpecification> ApkSpecs;
            // This is the voltage phase row. The same variable is reused below for the current
            // phase row.
            BaseSpecification SpecPhase = (GetSpecForFequency(VphasSpecsDict, Freq));
            Shunt intShunt = group.ShuntType;
            // Caps PF at 1 so that Math.Acos(PF) below stays defined.
            PF = PF > 1 ? 1 : PF;

            Spec = (GetSpecForFequency(VrmsSpecsDict, Freq));
            // The voltage uncertainty is needed for every type, because Watts uses it too. A
            // VoltageScaling of zero gives NaN or infinity here.
            Uvrdg = Spec.AbsUncertainty(Vrdg / group.VoltageScaling, VrngPk / group.VoltageScaling, Freq, 0) * group.VoltageScaling;
            Uvphs = SpecPhase.AbsPhaseUncertainty(Vrdg / group.VoltageScaling,VrngPk / group.VoltageScaling, Freq);

            switch (intShunt)
            {
                case Shunt.Internal1A:
                    Spec = GetSpecForFequency(ArmsInt2SpecsDict, Freq);
                    SpecPhase = (GetSpecForFequency(Aphas2SpecsDict, Freq));
                    ApkSpecs = ApkInt2SpecsDict;
                    break;

                case Shunt.PA4External:
                    Spec = GetSpecForFequency(ArmsExtSpecsDict, Freq);
                    SpecPhase = (GetSpecForFequency(AphasExtSpecsDict, Freq));
                    ApkSpecs = ApkExtSpecsDict;
                    break;

                case Shunt.Internal30A:
                // Any other shunt value uses the Internal30A tables.
                default:
                    Spec = GetSpecForFequency(ArmsInt1SpecsDict, Freq);
                    SpecPhase = (GetSpecForFequency(Aphas1SpecsDict, Freq));
                    ApkSpecs = ApkInt1SpecsDict;
                    break;
            }
            
            // The same scale, look up, scale back steps as for voltage, using CurrentScaling.
            Uardg = Spec.AbsUncertainty(Ardg / group.CurrentScaling, ArngPk / group.CurrentScaling, Freq, 0) * group.CurrentScaling;
           
            Uaphs = SpecPhase.AbsPhaseUncertainty(Ardg / group.CurrentScaling, ArngPk / group.CurrentScaling, Freq);

            switch (measType)
            {
                case MeasurementType.Vrms:
                case MeasurementType.Vdc:
                    Unc = Uvrdg;
                    break;

                case MeasurementType.Arms:
                case MeasurementType.Adc:
                    Unc = Uardg;
                    break;

                case MeasurementType.Watts:
                case MeasurementType.Wav:                    
                    //Watts = ((Vdc +Vrms)*Id+(Iq+Iac)*Measurement Voltage ) - (Vrms*Iac * (PF - cos (acos (PF) + Phase Error))).
                    Spec = GetSpecForFequency(WattsSpecsDict, Freq);
                    // The row's PercentReading and OtherFactor together pick one of three ways to
                    // build power uncertainty.
                    if (Spec.PercentReading == 0)
                    {
                        if (Spec.OtherFactor > 0)           // always positive as we use uncertainty of phase multiplies Hz
                        {
                            // Adds the relative voltage and current uncertainties and applies the
                            // sum to the power reading. If Vrdg or Ardg is 0, the result is
                            // infinity or NaN.
                            Unc = ((Uvrdg / Vrdg) + (Uardg / Ardg)) * Reading;
                        }
                        else
                        {
                            //#1 = Vdc or Vrms uncertainty due to frequency response * Ardg
                            Unc = Uvrdg * Ardg * PF;   //Absolute Unc

                            //#2 = Adc or Arms uncertainty due to frequency response * Vrdg
                            Unc += Uardg * Vrdg * PF;  //Absolute Unc

                            //#3 = Vrdg * Ardg * (PF - cos (acos (PF) + Phase Error))
                            double Rads = Math.Acos(PF);                    // i.e. phase compensation needed for PF > "rads"
                            // Phase uncertainties are in degrees. For example, 0.1 plus 0.05
                            // degrees gives about 0.00262 rad.
                            double AbsPhsUnc = (Uvphs + Uaphs) * (Math.PI / 180.0);   // Absolute uncertainty about the calced phase (degrees to rads)
                            // The drop in power from shifting the phase angle by the uncertainty.
                            // At PF 1 with 0.00262 rad, the factor is 1 - cos(0.00262), about
                            // 3.4e-6.
                            double Unc3 = Vrdg * Ardg * (PF - (Math.Cos(Rads + AbsPhsUnc)));
                            Unc += Unc3;
                        }
                    }

                    //Add the range spec
                    Unc += Spec.AbsUncertainty(Reading, VrngPk * ArngPk, Freq / PF, 1 / PF);
                    break;

                case MeasurementType.VA:
                    // A null table gives the default row, so these types use fixed default factors
                    // whatever the instrument.
                    Spec = GetSpecForFequency(null, Freq);
                    Unc = Spec.AbsUncertainty(Reading, VrngPk * ArngPk, Freq, 0);
                    break;

                case MeasurementType.VAr:
                    Spec = GetSpecForFequency(null, Freq);
                    Unc = Spec.AbsUncertainty(Reading, VrngPk * ArngPk, Freq, 0);
                    break;

                case MeasurementType.Freq:
                    Spec = GetSpecForFequency(null, Freq);
                    // A range of 0 makes the range term vanish, leaving percent of reading,
                    // frequency and the constant.
                    Unc = Spec.AbsUncertainty(Reading,0, Freq, 0); //No Range
                    break;

                case MeasurementType.PF:
                case MeasurementType.PFav:
                    Spec = GetSpecForFequency(null, Freq);
                    Unc = Spec.AbsUncertainty(Reading,0, Freq, 0);  //No Range
                    break;

                case MeasurementType.Vpkp:
                case MeasurementType.Vpkn:
                case MeasurementType.Vpk:
                    Spec = GetSpecForFequency(VpkSpecsDict, Freq);
                    Unc = Spec.AbsUncertainty(Reading, VrngPk, Freq, 0);  
                    break;

                case MeasurementType.Apkp:
                case MeasurementType.Apkn:
                case MeasurementType.Apk:
                    Spec = GetSpecForFequency(ApkSpecs, Freq);
                    Unc = Spec.AbsUncertainty(Reading, ArngPk, Freq, 0);  
                    break;

                case MeasurementType.Vcf:
                    Spec = GetSpecForFequency(null, Freq);
                    Unc = Spec.AbsUncertainty(Reading, VrngPk, Freq, 0);
                    break;

                case MeasurementType.Acf:
                    Spec = GetSpecForFequency(null, Freq);
                    Unc = Spec.AbsUncertainty(Reading, ArngPk, Freq, 0);
                    break;

                case MeasurementType.Vthd:
                    Spec = GetSpecForFequency(null, Freq);
                    Unc = Spec.AbsUncertainty(Reading, VrngPk, Freq, 0);
                    break;

                case MeasurementType.Athd:
                    Spec = GetSpecForFequency(null, Freq);
                    Unc = Spec.AbsUncertainty(Reading, ArngPk, Freq, 0);
                    break;

                case MeasurementType.VHarm:
                    Spec = GetSpecForFequency(null, Freq);
                    Unc = Spec.AbsUncertainty(Reading, VrngPk, Freq, 0); 
                    break;

                case MeasurementType.AHarm:
                    Spec = GetSpecForFequency(null, Freq);
                    Unc = Spec.AbsUncertainty(Reading, ArngPk, Freq, 0); 
                    break;

                case MeasurementType.Vrmn:
                case MeasurementType.Armn:
                case MeasurementType.Z:
                case MeasurementType.X:
                case MeasurementType.Hr:
                case MeasurementType.WHr:
                case MeasurementType.VAHr:
                case MeasurementType.VArHr:
                case MeasurementType.AHr:
                case MeasurementType.CVAr:
                case MeasurementType.VArHf:
                case MeasurementType.Vf:
                case MeasurementType.Af:
                case MeasurementType.Wf:
                case MeasurementType.VAf:
                case MeasurementType.VArf:
                case MeasurementType.PFf:
                case MeasurementType.Vrmnf:
                case MeasurementType.Armnf:
                case MeasurementType.Vdf:
                case MeasurementType.Vtif:
                case MeasurementType.Atif:
                case MeasurementType.WHarm:
                case MeasurementType.Arng:
                default:
                    Unc = 0; break;
            }

            return Unc;
        }
    }


    /// <summary>
    /// One row of an accuracy table. Percent fields are in percent, and the frequency factor is
    /// applied per 100 kHz.
    /// </summary>
    internal class BaseSpecification
    {
        public BaseSpecification(double rdg, double rng, double ffactor, double otherf, double constant)
        {
                PercentReading = rdg;
                PercentRange = rng;
                FrequencyFactor = ffactor;
                OtherFactor = otherf;
                Const = constant;
        }

        /// <summary>
        /// The default row, returned when a table is null or empty.
        /// </summary>
        public BaseSpecification()
        {

        }

        // Backing fields for PROPERTIES
        double _PercentReading = 0.1;
        double _PercentRange = 0.1;
        double _FrequencyFactor = 0.02;
        double _OtherFactor = 0;
        double _Const = 0.004;

        public double PercentReading { get { return _PercentReading; } private set { _PercentReading = value; } }
        public double PercentRange { get { return _PercentRange; } private set { _PercentRange = value; } }
        public double FrequencyFactor { get { return _FrequencyFactor; } private set { _FrequencyFactor = value; } }
        public double OtherFactor { get { return _OtherFactor; } private set { _OtherFactor = value; } }
        public double Const { get { return _Const; } private set { _Const = value; } }

        /// <summary>
        /// The sum of percent of reading, percent of range, a frequency term, an "other" term and a
        /// constant. For example, with 0.1, 0.1, 0.02, 0 and 0.004 at reading 100, range 200 and 1
        /// kHz: 0.1 + 0.2 + 0.02 + 0 + 0.004 = 0.324.
        /// </summary>
        public double AbsUncertainty(double reading, double rangepk, double freqhz, double other)
        {
            double rdg = (PercentReading * 0.01 * reading);
            double rng = (PercentRange * 0.01 * rangepk );
            // freqhz × 1e-5 × factor × reading. At 1000 Hz with factor 0.02 and reading 100, this
            // is 0.02.
            double freq = (freqhz * 0.00001 * FrequencyFactor * reading);
            double othr = (OtherFactor * 0.01 * other * reading);

            double Result = rdg + rng + freq + othr + Const;  //OldStyle
            return Result;
        }

        /// <summary>
        /// Returns a phase uncertainty in degrees. PercentReading is multiplied by range/reading,
        /// so it grows as the reading falls. A zero reading or range gives infinity.
        /// </summary>
        public double AbsPhaseUncertainty(double reading, double rangepk, double freqhz)
        {
            double rdg = PercentReading * (rangepk/reading);
            double rng = PercentRange / (rangepk);
            // freqhz × 0.001 × factor. At 50 Hz with factor 0.005, this is 0.00025.
            double freq = (freqhz * 0.001 * FrequencyFactor);

            double Result = rdg + rng + freq + Const; //Old Style
            return Result;
        }
    }

}    
