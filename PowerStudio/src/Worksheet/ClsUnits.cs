/*
 * Builds a catalogue of measurement rows keyed by display name in UnitDict. Each row holds its
 * unit text and measurement type, and harmonic rows also hold a harmonic number and phase flag.
 * SetRowsToDisplay marks the entries whose settings flags are on, then numbers the marked entries
 * from 0 in dictionary enumeration order and stores the total in UnitCount. Reset clears the marks
 * and indices before a new selection.
 */
using System;
using System.Collections.Generic;
using PowerStudio.UserData;
using PowerLink;

namespace PowerStudio.Worksheet
{
    /// <summary>
    /// One measurement row. IsUsed and Idx say whether the row is displayed and at which position.
    /// </summary>
    public class ClsUnit
    {

        #region Members

        public string Name { get { return _Name; } set { _Name = value; } }
        public string Units { get { return _Units; } set { _Units = value; } }
        public bool IsUsed { get { return _IsUsed; } set { _IsUsed = value; } }
        public int Idx { get { return _Idx; } set { _Idx = value; } }
        public bool bPhase { get { return _bPhase; } set { _bPhase = value; } }
        public int nHarm { get { return _nHarm; } set { _nHarm = value; } }
        public MeasurementType Meas { get { return _Meas; } set { _Meas = value; } }

        #endregion

        #region Privates
        private string _Name = "";
        private string _Units = "";
        private bool _IsUsed = false;
        /// <summary>
        /// -1 means the row has no display position.
        /// </summary>
        private int _Idx = -1;
        private bool _bPhase = false;
        /// <summary>
        /// -1 marks a row that is not a harmonic; harmonic rows hold 1 to 99.
        /// </summary>
        private int _nHarm = -1;
        private MeasurementType _Meas;
        #endregion

        public ClsUnit()
        {
        }

        /// <summary>
        /// Every new row starts unused with Idx -1, whatever the caller's intent.
        /// </summary>
        public ClsUnit(string name, string units, MeasurementType meas, int harm, bool phas)
        {
            Name = name;
            Units = units;
            Meas = meas;
            IsUsed = false;
            Idx = -1;
            nHarm = harm;
            bPhase = phas;
        }

    }

    public class ClsUnits
    {

        #region Members
        /// <summary>
        /// Keys are display names such as "Vrms", "Vpk+" or "Vh3m", and SetRowsToDisplay looks rows
        /// up by these same strings.
        /// </summary>
        public Dictionary<string, ClsUnit> UnitDict = new Dictionary<string, ClsUnit>();

        /// <summary>
        /// Only SetIdx writes this count; Reset leaves it as it was.
        /// </summary>
        public int UnitCount;
        #endregion

        #region Constructor
        public ClsUnits()
        {
            InitMeas();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Dictionary.Add throws on a duplicate name.
        /// </summary>
        private void Add(string name, string units, MeasurementType meas, int nHarm = -1, bool bPhase = false)
        {
            UnitDict.Add(name, new ClsUnit(name, units, meas, nHarm, bPhase));
        }

        private void Clear()
        {
            UnitDict.Clear();
        }

        /// <summary>
        /// Rebuilds the catalogue from every MeasurementType value. Most types get one entry named
        /// after the enum value. Peak polarity types are renamed with "+" or "-", and harmonic
        /// types expand into many entries.
        /// </summary>
        private void InitMeas()
        {
            Clear();

            // Any exception, such as a duplicate key, logs a warning and ends the loop, so the
            // catalogue keeps only the entries added before the failure.
            try
            {
                foreach (MeasurementType type in Enum.GetValues(typeof(MeasurementType)))
                {
                    switch (type)
                    {
                        case MeasurementType.Vrms:
                        case MeasurementType.Vpk:
                        case MeasurementType.Vdc:
                        case MeasurementType.Vcf:
                        case MeasurementType.Vrmnf:
                        case MeasurementType.Vf:
                            Add(type.ToString(), "V", type);
                            break;
                        case MeasurementType.Arms:
                        case MeasurementType.Apk:
                        case MeasurementType.Adc:
                        case MeasurementType.Acf:
                        case MeasurementType.Armnf:
                        case MeasurementType.Af:
                            Add(type.ToString(), "A", type);
                            break;
                        case MeasurementType.Watts:
                        case MeasurementType.CVAr:
                        case MeasurementType.Wf:
                            Add(type.ToString(), "W", type);
                            break;
                        case MeasurementType.VA:
                        case MeasurementType.VAf:
                            Add(type.ToString(), "VA", type);
                            break;
                        case MeasurementType.VAr:
                        case MeasurementType.VArf:
                            Add(type.ToString(), "VAR", type);
                            break;
                        case MeasurementType.Freq:
                            Add(type.ToString(), "Hz", type);
                            break;
                        // Stored as "Vpk+" rather than the enum name, so it matches the key
                        // SetRowsToDisplay passes to Set.
                        case MeasurementType.Vpkp:
                            Add("Vpk+", "V", type);
                            break;
                        case MeasurementType.Vpkn:
                            Add("Vpk-", "V", type);
                            break;
                        case MeasurementType.Apkp:
                            Add("Apk+", "A", type);
                            break;
                        case MeasurementType.Apkn:
                            Add("Apk-", "A", type);
                            break;
                        case MeasurementType.Z:
                        case MeasurementType.R:
                        case MeasurementType.X:
                            Add(type.ToString(), "Ω", type);
                            break;
                        case MeasurementType.FreqRes:
                            // The unit text is the type's own name with "s" appended.
                            Add(type.ToString(), type.ToString() + "s", type);
                            break;
                        case MeasurementType.Vthd:
                        case MeasurementType.Athd:
                        case MeasurementType.Vdf:
                        case MeasurementType.Adf:
                        case MeasurementType.ErrorStatusL1:
                        case MeasurementType.ErrorStatusL2:
                            Add(type.ToString(), "", type);
                            break;
                        case MeasurementType.VHarm:
                            // Each voltage harmonic from 1 to 99 gets a magnitude key in volts and
                            // a phase key in degrees with bPhase true. For example, harmonic 3
                            // gives "Vh3m" and "Vh3p", 198 entries in total.
                            for (int harm = 1; harm <= 99; harm++)
                            {
                                Add(string.Format("Vh{0}m", harm), "V", type, harm);
                                Add(string.Format("Vh{0}p", harm), "°", type, harm, true);
                            }
                            break;
                        case MeasurementType.AHarm:
                            for (int harm = 1; harm <= 99; harm++)
                            {
                                Add(string.Format("Ah{0}m", harm), "A", type, harm);
                                Add(string.Format("Ah{0}p", harm), "°", type, harm, true);
                            }
                            break;
                        // Power harmonics get magnitude entries only, so there are 99 "Wh{n}m"
                        // keys and no phase keys.
                        case MeasurementType.WHarm:
                            for (int harm = 1; harm <= 99; harm++)
                            {
                                Add(string.Format("Wh{0}m", harm), "W", type, harm);
                            }
                            break;
                        case MeasurementType.FrequencyEfficiency:
                        case MeasurementType.InputEfficiency:
                        case MeasurementType.OutputEfficiency:
                        case MeasurementType.ThreePhaseEfficiency:
                            Add(type.ToString(), "%", type);
                            break;
                        // Any type not listed above is kept under its enum name with an empty
                        // unit.
                        default:
                            Add(type.ToString(), "", type);
                            break;
                    }
                }

            }
            catch (Exception o)
            {
                Logger.ClsLogger.Error("UcMeasureFrame", "Init", o.Message, Logger.ClsLogger.Levels.WARN);
            }
        }

        /// <summary>
        /// Names missing from the catalogue are ignored. Only IsUsed changes here; positions are
        /// assigned later by SetIdx.
        /// </summary>
        private void Set(string unit)
        {
            if (UnitDict.ContainsKey(unit))
            {
                UnitDict[unit].IsUsed = true;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only ever sets IsUsed and never clears it, so marks from an earlier call remain unless
        /// Reset is called first.
        /// </summary>
        public void SetRowsToDisplay(ClsMeasureSetting meas)
        {

            if (meas.Vrms)
                Set("Vrms");
            if (meas.Arms)
                Set("Arms");
            if (meas.Watts)
                Set("Watts");
            if (meas.VA)
                Set("VA");
            if (meas.VAr)
                Set("VAr");
            if (meas.Freq)
                Set("Freq");
            if (meas.PF)
                Set("PF");
            if (meas.Vpkp)
                Set("Vpk+");
            if (meas.Vpkn)
                Set("Vpk-");
            if (meas.Apkp)
                Set("Apk+");
            if (meas.Apkn)
                Set("Apk-");
            if (meas.Vpk)
                Set("Vpk");
            if (meas.Apk)
                Set("Apk");
            if (meas.Vdc)
                Set("Vdc");
            if (meas.Adc)
                Set("Adc");
            if (meas.Vcf)
                Set("Vcf");
            if (meas.Acf)
                Set("Acf");
            if (meas.Vrmn)
                Set("Vrmn");
            if (meas.Armn)
                Set("Armn");
            if (meas.Vf)
                Set("Vf");
            if (meas.Af)
                Set("Af");
            if (meas.Wf)
                Set("Wf");
            if (meas.VAf)
                Set("VAf");
            if (meas.VArf)
                Set("VArf");
            if (meas.PFf)
                Set("PFf");
            if (meas.Vrmnf)
                Set("Vrmnf");
            if (meas.Armnf)
                Set("Armnf");
            if (meas.Hr)
                Set("Hr");
            if (meas.WHr)
                Set("WHr");
            if (meas.VAHr)
                Set("VAHr");
            if (meas.VArHr)
                Set("VArHr");
            if (meas.AHr)
                Set("AHr");
            if (meas.Wav)
                Set("Wav");
            if (meas.PFav)
                Set("PFav");
            if (meas.CVAr)
                Set("CVAr");
            if (meas.VAHf)
                Set("VAHf");
            if (meas.VArHf)
                Set("VArHf");
            if (meas.Z)
                Set("Z");
            if (meas.R)
                Set("R");
            if (meas.X)
                Set("X");
            if (meas.VThd)
                Set("Vthd");
            if (meas.AThd)
                Set("Athd");
            if (meas.Vdf)
                Set("Vdf");
            if (meas.Adf)
                Set("Adf");
            // The loop counts i up to VoltRange, and a VoltSeq of 1 steps by 2 to pick odd
            // harmonics only. For example, VoltRange 7 with VoltSeq 1 runs i = 0, 2, 4, 6 and
            // marks harmonics 1, 3, 5 and 7, both magnitude and phase. Any other VoltSeq marks
            // harmonics 1 through 7.
            if (meas.VoltHarm)
            {
                int vhBump = 1;
                int vInc = 1;
                if (meas.VoltSeq == 1)
                    vInc = 2;
                for (int i = 0; i < meas.VoltRange; i += vInc)
                {
                    Set(string.Format("Vh{0}m", vhBump));
                    Set(string.Format("Vh{0}p", vhBump));

                    vhBump += vInc;
                }
            }
            // Uses the same stepping as the voltage loop, driven by AmpSeq and AmpRange. Harmonics
            // above 99 have no entry, so Set ignores them.
            if (meas.AmpHarm)
            {
                int vhBump = 1;
                int vInc = 1;
                if (meas.AmpSeq == 1)
                    vInc = 2;
                for (int i = 0; i < meas.AmpRange; i += vInc)
                {
                    Set(string.Format("Ah{0}m", vhBump));
                    Set(string.Format("Ah{0}p", vhBump));

                    vhBump += vInc;
                }
            }
            // Uses the same stepping again but marks only the magnitude key, since power harmonics
            // have no phase entries.
            if (meas.WattHarm)
            {
                int vhBump = 1;
                int vInc = 1;
                if (meas.WattSeq == 1)
                    vInc = 2;
                for (int i = 0; i < meas.WattRange; i += vInc)
                {
                    Set(string.Format("Wh{0}m", vhBump));

                    vhBump += vInc;
                }
            }

            // Set the indices
            SetIdx();
        }

        /// <summary>
        /// Gives marked rows consecutive positions from 0 in the order the dictionary enumerates
        /// them. Unmarked rows keep their existing Idx. For example, three marked rows get 0, 1 and
        /// 2, and UnitCount becomes 3.
        /// </summary>
        private void SetIdx()
        {
            int idx = 0;
            foreach (KeyValuePair<string, ClsUnit> unit in UnitDict)
            {
                if (unit.Value.IsUsed)
                {
                    unit.Value.Idx = idx++;
                }
            }

            UnitCount = idx;
        }

        /// <summary>
        /// Unmarks every row and sets its Idx back to -1, so a following SetRowsToDisplay starts
        /// from an empty selection.
        /// </summary>
        public void Reset()
        {
            foreach (KeyValuePair<string, ClsUnit> unit in UnitDict)
            {
                unit.Value.IsUsed = false;
                unit.Value.Idx = -1;
            }
        }
        #endregion

    }
}
