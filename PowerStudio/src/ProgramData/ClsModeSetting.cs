/*
 * Holds the settings state for one instrument type and one measurement mode: four Visibility
 * values, many Enabled flags, nullable Checked flags and nullable integer Settings. The
 * constructor fixes the instrument type and mode, then runs Init. Init applies one set of defaults
 * that does not depend on either value, so callers change single properties afterwards. The two
 * static methods convert between a Mode value and its display text, and each falls back to Normal
 * for anything it does not list.
 */
using System.Windows;
using PowerLink;

namespace PowerStudio.ProgramData
{
    public class ClsModeSetting
    {
        #region Initialization

        private InstrumentType _Instrument;
        private Mode _ID;

        /// <summary>
        /// The fields are stored before Init runs, but Init never reads them, so a new object gets
        /// the same defaults for every instrument and mode.
        /// </summary>
        public ClsModeSetting(InstrumentType instrType, Mode id)
        {
            _ID = id;
            _Instrument = instrType;

            Init();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// These are read-only views of the constructor arguments; with no setters, an existing
        /// object cannot be moved to another instrument or mode.
        /// </summary>
        public InstrumentType Instrument { get { return _Instrument; } }
        public Mode ID { get { return _ID; } }

        /// <summary>
        /// All four are Collapsed after construction, so a caller must set Visible to show the
        /// matching element.
        /// </summary>
        public Visibility Ballast { get; set; }
        public Visibility Standby { get; set; }
        public Visibility Integrator { get; set; }
        public Visibility FrqRange { get; set; }

        /// <summary>
        /// Settings here pair an Enabled flag with a nullable value; Init sets each flag in this
        /// group to true and each value to null.
        /// </summary>
        public bool AmpsRangeEnabled { get; set; }
        public int? AmpsRangeSetting { get; set; }
        public bool? AmpsAutoUpSetting { get; set; }
        public bool FilterEnabled { get; set; }
        public int? FilterSetting { get; set; }
        public bool FrqSourceEnabled { get; set; }
        public int? FrqSourceSetting { get; set; }
        public bool FrqRangeEnabled { get; set; }
        public int? FrqRangeSetting { get; set; }

        public bool VrmsEnabled { get; set; }
        /// <summary>
        /// Init assigns none of the Checked properties, so each starts as null, the default of
        /// bool?, and stays null until a caller sets it.
        /// </summary>
        public bool? VrmsChecked { get; set; }
        public bool ArmsEnabled { get; set; }
        public bool? ArmsChecked { get; set; }
        public bool WattsEnabled { get; set; }
        public bool? WattsChecked { get; set; }
        public bool VA_Enabled { get; set; }
        public bool VarEnabled { get; set; }
        public bool FreqEnabled { get; set; }
        public bool? FreqChecked { get; set; }
        public bool PF_Enabled { get; set; }
        public bool? PF_Checked { get; set; }
        public bool VpkpEnabled { get; set; }
        public bool VpknEnabled { get; set; }
        public bool ApkpEnabled { get; set; }
        public bool ApknEnabled { get; set; }
        public bool VpkEnabled { get; set; }
        public bool ApkEnabled { get; set; }
        public bool VdcEnabled { get; set; }
        public bool AdcEnabled { get; set; }
        public bool VcfEnabled { get; set; }
        public bool? VcfChecked { get; set; }
        public bool AcfEnabled { get; set; }
        public bool? AcfChecked { get; set; }
        public bool Z_Enabled { get; set; }
        public bool R_Enabled { get; set; }
        public bool X_Enabled { get; set; }

        public bool VrmnEnabled { get; set; }
        public bool ArmnEnabled { get; set; }
        public bool VfEnabled { get; set; }
        public bool AfEnabled { get; set; }
        public bool WfEnabled { get; set; }
        public bool VAfEnabled { get; set; }
        public bool VArfEnabled { get; set; }
        public bool PFfEnabled { get; set; }
        public bool VrmnfEnabled { get; set; }
        public bool ArmnfEnabled { get; set; }

        /// <summary>
        /// The group from HrEnabled through VArHfChecked is the only one whose Enabled flags Init
        /// sets to false; every other Enabled flag starts true.
        /// </summary>
        public bool HrEnabled { get; set; }
        public bool? HrChecked { get; set; }
        public bool WHrEnabled { get; set; }
        public bool? WHrChecked { get; set; }
        public bool VAHrEnabled { get; set; }
        public bool? VAHrChecked { get; set; }
        public bool VArHrEnabled { get; set; }
        public bool? VArHrChecked { get; set; }
        public bool AHrEnabled { get; set; }
        public bool? AHrChecked { get; set; }
        public bool WavEnabled { get; set; }
        public bool? WavChecked { get; set; }
        public bool PFavEnabled { get; set; }
        public bool? PFavChecked { get; set; }
        public bool CVArEnabled { get; set; }
        public bool? CVArChecked { get; set; }
        public bool VAHfEnabled { get; set; }
        public bool? VAHfChecked { get; set; }
        public bool VArHfEnabled { get; set; }
        public bool? VArHfChecked { get; set; }

        public bool ThdEnabled { get; set; }
        public bool VThdEnabled { get; set; }
        public bool? VThdChecked { get; set; }
        public bool AThdEnabled { get; set; }
        public bool? AThdChecked { get; set; }
        public bool ThdRangeEnabled { get; set; }
        /// <summary>
        /// ThdRangeSetting, ThdSequenceSetting, ThdReferenceSetting, ThdDCIncludedSetting and
        /// DfReferenceSetting are not touched by Init and start as null by default, the same value
        /// Init gives the amps, filter and frequency settings.
        /// </summary>
        public int? ThdRangeSetting { get; set; }
        public bool ThdSequenceEnabled { get; set; }
        public int? ThdSequenceSetting { get; set; }
        public bool ThdReferenceEnabled { get; set; }
        public int? ThdReferenceSetting { get; set; }
        public bool ThdDCIncludedEnabled { get; set; }
        public int? ThdDCIncludedSetting { get; set; }
        public bool DfEnabled { get; set; }
        public bool VdfEnabled { get; set; }
        public bool? VdfChecked { get; set; }
        public bool AdfEnabled { get; set; }
        public bool? AdfChecked { get; set; }
        public bool DfReferenceEnabled { get; set; }
        public int? DfReferenceSetting { get; set; }

        public bool VoltHarmEnabled { get; set; }
        public bool? VoltHarmChecked { get; set; }
        public bool AmpHarmEnabled { get; set; }
        public bool? AmpHarmChecked { get; set; }
        public bool WattHarmEnabled { get; set; }

        public bool VoltRangeEnabled { get; set; }
        public bool AmpRangeEnabled { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gives every property a starting value except the Checked flags and the Thd and Df
        /// settings, which keep their null defaults.
        /// </summary>
        private void Init()
        {
            AmpsRangeEnabled = true;
            AmpsRangeSetting = null;
            AmpsAutoUpSetting = null;
            Ballast = Visibility.Collapsed;
            Standby = Visibility.Collapsed;
            Integrator = Visibility.Collapsed;
            FrqRange = Visibility.Collapsed;
            FilterEnabled = true;
            FilterSetting = null;
            FrqSourceEnabled = true;
            FrqSourceSetting = null;
            FrqRangeEnabled = true;
            FrqRangeSetting = null;

            VrmsEnabled = true;
            ArmsEnabled = true;
            WattsEnabled = true;
            VA_Enabled = true;
            VarEnabled = true;
            FreqEnabled = true;
            PF_Enabled = true;
            VpkpEnabled = true;
            VpknEnabled = true;
            ApkpEnabled = true;
            ApknEnabled = true;
            VpkEnabled = true;
            ApkEnabled = true;
            VdcEnabled = true;
            AdcEnabled = true;
            VcfEnabled = true;
            AcfEnabled = true;
            Z_Enabled = true;
            R_Enabled = true;
            X_Enabled = true;

            VrmnEnabled = true;
            ArmnEnabled = true;
            VfEnabled = true;
            AfEnabled = true;
            WfEnabled = true;
            VAfEnabled = true;
            VArfEnabled = true;
            PFfEnabled = true;
            VrmnfEnabled = true;
            ArmnfEnabled = true;

            HrEnabled = false;
            WHrEnabled = false;
            VAHrEnabled = false;
            VArHrEnabled = false;
            AHrEnabled = false;
            WavEnabled = false;
            PFavEnabled = false;
            CVArEnabled = false;
            VAHfEnabled = false;
            VArHfEnabled = false;

            ThdEnabled = true;
            VThdEnabled = true;
            AThdEnabled = true;
            ThdRangeEnabled = true;
            ThdSequenceEnabled = true;
            ThdReferenceEnabled = true;
            ThdDCIncludedEnabled = true;
            DfEnabled = true;
            VdfEnabled = true;
            AdfEnabled = true;
            DfReferenceEnabled = true;

            VoltHarmEnabled = true;
            AmpHarmEnabled = true;
            WattHarmEnabled = true;

            VoltRangeEnabled = true;
            AmpRangeEnabled = true;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Eight modes have their own text; Mode.Normal and any other value not listed fall to the
        /// default branch and read as Normal.
        /// </summary>
        public static string ModeName(Mode id)
        {
            switch(id)
            {
                case Mode.Ballast: return "Ballast";

                case Mode.Standby: return "Standby";

                case Mode.PWM: return "PWM";

                case Mode.Integrator: return "Integrator";

                case Mode.Inrush: return "Inrush";

                case Mode.IEC_CH: return "IEC Current Harmonics";

                case Mode.IEC_VF: return "IEC Voltage Flicker";

                // The text includes both periods, so ModeID needs exactly "Stb.Compl." to map it
                // back to Stb_Compl.
                case Mode.Stb_Compl: return "Stb.Compl.";

                default: return "Normal";
            }
        }

        /// <summary>
        /// Reverses ModeName. The match is exact and case-sensitive, so "ballast" or "Ballast "
        /// returns Mode.Normal. So does a null name, which a C# string switch sends to the default
        /// branch. For the eight listed modes, ModeID(ModeName(m)) gives back m; any other mode
        /// comes back as Mode.Normal.
        /// </summary>
        public static Mode ModeID(string name)
        {
            switch (name)
            {
                case "Ballast": return Mode.Ballast;

                case "Standby": return Mode.Standby;

                case "PWM": return Mode.PWM;

                case "Integrator": return Mode.Integrator;

                case "Inrush": return Mode.Inrush;

                case "IEC Current Harmonics": return Mode.IEC_CH;

                case "IEC Voltage Flicker": return Mode.IEC_VF;

                case "Stb.Compl.": return Mode.Stb_Compl;

                default: return Mode.Normal;
            }
        }

        #endregion
    }
}
