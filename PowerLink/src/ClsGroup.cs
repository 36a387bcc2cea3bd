using NationalInstruments.VisaNS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace PowerLink
{
    /// <summary>
    /// Encapsulates all the settings and measurements
    /// needed to define a group of measurements on any number of chnnels, providing those channels
    /// are sufficient for the current wiring setting.
    /// </summary>
    public class ClsGroup
    {
        #region Fields, Properties, Indexers
        internal ClsMeasConfig MeasConfig;
        private InstrumentType Instrument;
        private Mode _OperatingMode;
        private bool _SumResultsEnabled;

        /// <summary>
        /// Gets a string identifier (e.g., "Group A").
        /// </summary>
        public string Name { get; internal set; }
        /// <summary>
        /// Gets or sets the voltage range for the instrument. A value of
        /// zero signifies auto-ranging, while positive integer values select
        /// a particular range, as returned by equipment specific HP...
        /// commands, and usually referred to as full-scale rms value.
        /// </summary>
        internal Int32 VoltageRange { get; set; }
        /// <summary>
        /// Gets or sets the current range for the instrument. A value of
        /// zero signifies auto-ranging, while positive integer values select
        /// a particular range, as returned by equipment specific HP...
        /// commands, and usually referred to as full-scale rms value. The current
        /// shunt in use is set in the ShuntType property.
        /// </summary>
        internal Int32 CurrentRange { get; set; }

        /// <summary>
        /// true         => the top end of the amps range  will be increased to
        ///                 next range up if amps exceeds the doubled range limit
        /// false        => amps range will remain as the currently configured range
        /// For use when CurrentRange = 0 (auto range)
        /// </summary>
        internal Boolean AmpsRangeIsAutoUp { get; set; }

        
        /// <summary>
        /// Gets or sets the source channel for the group's fundamental frequency.
        /// </summary>
        internal FreqSource FrequencySource { get; set; }
        /// <summary>
        /// Gets or sets the range for the group's fundamental frequency.
        /// </summary>
        internal FreqRange FrequencyRange { get; set; }
        /// <summary>
        /// Gets or sets the group's low pass filter specification.
        /// </summary>
        internal Filter FilterType { get; set; }
        /// <summary>
        /// Gets or sets a value indicating how to group's channels are interpreted,
        /// as an instance of the Wiring enumeration type. Note that the
        /// number of channels required in the group will match the number needed
        /// for the specified wiring, so one channel for NONE and 1P2W, two channels
        /// for 1P3W and 3P3W, and three channels for 3P4W.
        /// </summary>
        public Wiring WiringType { get; internal set; }
        /// <summary>
        /// Gets or sets the shunt type used for current measurements. The
        /// value of the ChanParams.WiringType property is used to determine
        /// whether to select a Row or Phase shunt. The shunt type is set or queried
        /// via internal commands.
        /// </summary>
        internal Shunt ShuntType { get; set; }
        /// <summary>
        /// Gets or sets the operating mode, which is one of the values of the Mode enumeration.
        /// </summary>
        public Mode OperatingMode
        {
            get                                     { return _OperatingMode; }
            internal set
            {
                // Entering SBY changes the existing measurement entries in place, while leaving
                // SBY throws them away and builds a new default set, so any per-measurement
                // changes made before or during SBY are lost.
                switch (value)
                {
                    case Mode.SBY:  // entering SBY mode
                        foreach (var meas in MeasConfig)
                        {
                            if (meas.Value.IsAmpsBlanked)
                                meas.Value.IsAveraged = false; // Disable averaging of amps blanked values in SBY mode.
                        }
                        break;
                    default:
                        // This test has to read _OperatingMode before the assignment below
                        // overwrites it, otherwise the old mode is lost; it is true only on a move
                        // out of SBY into another mode.
                        if(_OperatingMode == Mode.SBY) // If leaving SBY mode, reinstate default measurements
                            this.MeasConfig = new ClsMeasConfig(this.Instrument);
                        break;
                }
                _OperatingMode = value;
            }
        }
        /// <summary>
        /// Gets or sets whether calculated results including multiple individual 
        /// channel values used in calculations are added to the result table.
        /// Enabled by default.
        /// </summary>
        internal bool SumResultsEnabled
        {
            get
            {
                // Sums need at least two channels, so single-channel wiring always reads false
                // whatever was stored; the stored value is kept and shows again once wiring has
                // two or more channels.
                switch (this.WiringType)
                {
                    case Wiring.NONE:
                    case Wiring._1P2W: // ignore sum tests for single channel cases
                        return false;
                    default:
                        return _SumResultsEnabled;
                }
            }
            set
            { _SumResultsEnabled = value; }
        }
        /// <summary>
        /// true => Have returned to NORMAL from INTEG
        ///         and the integrator is available
        /// false => otherwise
        /// </summary>
        internal bool IntegratorAvailable
        {
            get
            {
                // Reads true only while the group is in INT mode.
                if (OperatingMode == Mode.INT)
                    return true;       
                else
                    return false;
            }
        }
        /// <summary>
        /// Gets or sets the number of samples returned by equipment, and then
        /// processed by the software to determine the average.
        /// </summary>
        internal Int32 AverageSampleSize { get; set; }
        /// <summary>
        /// Gets or sets the scaling factor for voltage measurements.
        /// </summary>
        internal Double VoltageScaling { get; set; }
        /// <summary>
        /// Gets or sets the scaling factor for current measurements.
        /// </summary>
        internal Double CurrentScaling { get; set; }
        /// <summary>
        /// Gets or sets the ballast modulation frequency used in standby mode. 
        /// It has to be one of two possible settings, 50 Hz or 60 Hz. Setting
        /// this property to anything else (implying an error condition) results
        /// in a default value of 50 Hz being used.
        /// </summary>
        internal Int32 BallastModFreq { get; set; }

        /// <summary>
        /// This is the integration time used when in STANDBY measurement mode
        /// from a range of values from 1 to 100 minutes, but only available via
        /// the Python Application Interface.
        /// </summary>
        internal Int32 StandbyIntegTime { get; set; }

        /// <summary>
        /// Gets or sets the StartMethod used when integrating in Int mode.
        /// </summary>
        internal StartMethod IntegStartMethod { get; set; }
        /// <summary>
        /// Gets or sets the start time of integration when the IntegStartMethod
        /// property has a value of Time.
        /// </summary>
        internal DateTime IntegStartTime { get; set; }
        /// <summary>
        /// Gets or sets the limit of the level of the Voltage and Amps measurements 
        /// when the IntegStartMethod property has a value of Level.
        /// </summary>
        internal Double IntegLevel { get; set; }
        /// <summary>
        /// Gets or sets the duration of integration in minutes when in Int mode.
        /// </summary>
        internal Double IntegDurationMins { get; set; }
        /// <summary>
        /// Gets or sets the target power factor when the IntegStartMethod
        /// property has a value of PF.
        /// </summary>
        internal Double IntegTargetPF { get; set; }

        #endregion
        #region Constructors
        private InstChNum _FirstChanNumInGroup = InstChNum.Ch1;
        /// <summary>
        /// Creates a group and initialise the corresponding properties to their default values
        /// These are specific to the instrument in use, and not set so that they are compatible with
        /// all AWLs and the External AWL. This must be addressed in the application layer interacting
        /// with the MCNUnit library.
        /// </summary>
        /// <param name="idx">
        /// Reference number of group within session, passed in to define group name.
        /// </param>
        /// <param name="Inst">
        /// Instrument type to be used when determining whether to generate standard or non-standard commands.
        /// </param>
        public ClsGroup(Int32 idx, InstrumentType Inst)
        {
            this.Instrument = Inst;
            // idx is offset from 64 so that 1 gives "Group A", 2 gives "Group B" and so on; idx 0
            // would give '@' and values past 26 run beyond 'Z'.
            this.Name = "Group " + (char)(64 + idx);
            // MeasConfig must exist before the harmonic and THD setters below, which cast entries
            // out of it and would fail on a null collection.
            this.MeasConfig = new ClsMeasConfig(Inst);

            // Harmonic range 13 with sequence 0 and format 0 is the starting point; the group's
            // voltage and current ranges are set to auto separately further down.
            this.SetHarmConfig(MeasurementType.VHarm, false, 13, 0, 0); // Set range to Auto
            this.SetHarmConfig(MeasurementType.AHarm, false, 13, 0, 0); // Set range to Auto
            this.SetThdConfig(MeasurementType.Vthd, false, 13, 0, 0, 0);
            this.SetThdConfig(MeasurementType.Athd, false, 13, 0, 0, 0);

            // Setting FirstChanNumInGroup resets WiringType to NONE, so any wiring must be
            // assigned after this line, never before it.
            FirstChanNumInGroup = InstChNum.Ch1;
            // MeasConfig was just built, so assigning NORMAL here does not rebuild it unless the
            // mode before was SBY, and a new group does not start in SBY.
            OperatingMode = Mode.NORMAL;
            FrequencySource = FreqSource.VOLTAGE;
            FrequencyRange = FreqRange.DEFAULT;
            FilterType = Filter.AUTO;
            VoltageRange = 0; // Auto
            VoltageScaling = 1.0;  // x1 VScale
            CurrentRange = 0; // Auto
            AmpsRangeIsAutoUp = false;  // amps will remain on current range
            CurrentScaling = 1.0;   // x1 AScale
            ShuntType = Shunt.Internal30A;
            BallastModFreq = 50; // Hz
            IntegStartMethod = StartMethod.Manual;
            IntegTargetPF = 1.0;

            // Even when true, SumResultsEnabled still reads false while wiring is NONE or 1P2W.
            SumResultsEnabled = false;
            StandbyIntegTime = 10;  // minutes
        }
        #endregion
        #region Methods
        /// <summary>
        /// Returns a distinct group with the same
        /// property values as the current one. NOT a shallow copy.
        /// </summary>
        public ClsGroup DeepCopy()
        {
            // MemberwiseClone copies value fields and shares references, so MeasConfig is the one
            // member that has to be replaced by its own copy here to keep the two groups apart.
            ClsGroup Group = (ClsGroup)this.MemberwiseClone();                           // Copy all fields and properties (references point to objects that aren't copied)
            Group.MeasConfig = this.MeasConfig.DeepCopy();                               // Copy referenced object
            // DateTime is a value type, so this keeps the ticks but resets Kind to Unspecified.
            Group.IntegStartTime = new DateTime(IntegStartTime.Ticks);                   // Copy referenced object
            return Group;
        }

        /// <summary>
        /// Overrides the base class method to determine value equality.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            Boolean eqResult = false;

            if (obj != null && this.GetType() == obj.GetType())
            {
                ClsGroup group = (ClsGroup)obj;
                // FirstChanNumInGroup is compared as the channel reassignment does not update the measureconfig
                eqResult  = group._FirstChanNumInGroup == this._FirstChanNumInGroup;
                eqResult &= group._SumResultsEnabled == this._SumResultsEnabled;
                eqResult &= group.AverageSampleSize == this.AverageSampleSize;
                eqResult &= group.BallastModFreq == this.BallastModFreq;
                eqResult &= group.CurrentRange == this.CurrentRange;
                eqResult &= group.AmpsRangeIsAutoUp == this.AmpsRangeIsAutoUp;
                eqResult &= group.CurrentScaling == this.CurrentScaling;
                eqResult &= group.FilterType == this.FilterType;
                eqResult &= group.FrequencyRange == this.FrequencyRange;
                eqResult &= group.FrequencySource == this.FrequencySource;
                eqResult &= group.IntegDurationMins == this.IntegDurationMins;
                eqResult &= group.IntegLevel == this.IntegLevel;
                eqResult &= group.IntegStartMethod == this.IntegStartMethod;
                eqResult &= group.IntegStartTime == this.IntegStartTime;
                eqResult &= group.IntegTargetPF == this.IntegTargetPF;
                eqResult &= group.OperatingMode == this.OperatingMode;
                eqResult &= group.ShuntType == this.ShuntType;
                eqResult &= group.StandbyIntegTime == this.StandbyIntegTime;
                eqResult &= group.VoltageRange == this.VoltageRange;
                eqResult &= group.VoltageScaling == this.VoltageScaling;
                eqResult &= group.WiringType == this.WiringType;
                eqResult &= group.Instrument == this.Instrument;
                // The measurement collection is compared with its own Equals, so two groups match
                // only when every measurement setting matches too.
                eqResult &= group.MeasConfig.Equals(this.MeasConfig);
            }
            return eqResult;
        }

        /// <summary>
        /// Overrides the base class method to return the appropriate hash code for the current
        /// object, within the context of object collections such as Dictionary<K,T>.
        /// </summary>
        public override Int32 GetHashCode()
        {
            // This returns the reference hash, so two groups that are equal by Equals can give
            // different hash codes and do not work as equal keys in hashed collections.
            return base.GetHashCode();
        }

        /// <summary>
        /// Sets the ClsMeasInfo.IsEnabled property to the value passed in as a parameter
        /// </summary>
        /// <param name="measType">
        /// The mesaurment to be enabled or disabled
        /// </param>
        /// <param name="isEnabled">
        /// True to enable, False to disable
        /// </param>
        internal void SetStdMeasConfig(MeasurementType measType, Boolean isEnabled)
        {
            // The indexer is used with no ContainsKey check, unlike GetStdMeasConfig, so the
            // measurement type has to be present in MeasConfig.
            MeasConfig[measType].IsEnabled = isEnabled;
        }

        /// <summary>
        /// Determines if the measurement is enabled
        /// </summary>
        /// <param name="measType">
        /// The measurement to be read
        /// </param>
        /// <returns>
        /// A boolean indicating if it is enabled
        /// </returns>
        internal Boolean GetStdMeasConfig(MeasurementType measType)
        {
            Boolean isEnabled = false;
            if (this.MeasConfig.ContainsKey(measType))
            {
                isEnabled = this.MeasConfig[measType].IsEnabled;
            }
            return isEnabled;
        }

        /// <summary>
        /// Wraps ClsMeasConfig collection to set the THD settings of the measurement type
        /// </summary>
        internal void SetThdConfig(MeasurementType measType, Boolean isEnabled, Int32 ThdRange,
                                   Int32 ThdSeq, Int32 ThdRef, Int32 ThdDc)
        {
            // The cast needs measType to name a THD entry such as Vthd or Athd; any other type
            // throws InvalidCastException.
            ClsTHDMeasurement Thd = (ClsTHDMeasurement)MeasConfig[measType];
            Thd.IsEnabled = isEnabled;
            Thd.Range = ThdRange;
            Thd.Seq = ThdSeq;
            Thd.Ref = ThdRef;
            Thd.DCIncluded = ThdDc;
        }

        /// <summary>
        /// Wraps ClsMeasConfig collection to set the distortion settings of the measurement type
        /// </summary>
        internal void SetDistortionConfig(MeasurementType measType, Boolean isEnabled, Int32 Ref)
        {
            // The cast needs measType to name an entry that is stored as a ClsDisMeasurement.
            ClsDisMeasurement d = (ClsDisMeasurement)MeasConfig[measType];
            d.IsEnabled = isEnabled;
            d.Ref = Ref;
        }

        internal bool IsChanInGroup(InstChNum Chan)
        {
            // The range is inclusive at both ends. For example, first channel Ch1 with 3P4W wiring
            // covers Ch1 to Ch3.
            if (Chan >= this.FirstChanNumInGroup && Chan <= this.LastChanNumInGroup) { return true; }
            else return false;
        }

        internal Int32 GetThdRange(MeasurementType measType)
        {
            Int32 range = 0;

            if ((measType == MeasurementType.Vthd) || (measType == MeasurementType.Athd))
            {
                if (this.MeasConfig.ContainsKey(measType))
                {
                    ClsTHDMeasurement measSettings = (ClsTHDMeasurement)this.MeasConfig[measType];
                    range = measSettings.Range;
                }
            }
            return range;
        }

        internal Int32 GetThdSequence(MeasurementType measType)
        {
            // A result of -1 means the type is not a THD type or has no entry; 0 cannot be used
            // for that because 0 is a valid setting.
            Int32 sequence = -1;

            if ((measType == MeasurementType.Vthd) || (measType == MeasurementType.Athd))
            {
                if (this.MeasConfig.ContainsKey(measType))
                {
                    ClsTHDMeasurement measSettings = (ClsTHDMeasurement)this.MeasConfig[measType];
                    sequence = measSettings.Seq;
                }
            }
            return sequence;
        }

        /// <summary>
        /// Covers both THD types and the DF types, and gives -1 for any other type or one that is
        /// missing.
        /// </summary>
        internal Int32 GetThdDfReference(MeasurementType measType)
        {
            Int32 dfRef = -1;

            if ((measType == MeasurementType.Vthd) || (measType == MeasurementType.Athd))
            {
                if (this.MeasConfig.ContainsKey(measType))
                {
                    ClsTHDMeasurement settings = (ClsTHDMeasurement)this.MeasConfig[measType];
                    dfRef = settings.Ref;
                }
            }
            if ((measType == MeasurementType.Vdf) || (measType == MeasurementType.Adf))
            {
                if (this.MeasConfig.ContainsKey(measType))
                {
                    ClsDisMeasurement settings = (ClsDisMeasurement)this.MeasConfig[measType];
                    dfRef = settings.Ref;
                }
            }

            return dfRef;
        }

        internal Int32 GetThdDcIncluded(MeasurementType measType)
        {
            Int32 dcIncluded = -1;

            if ((measType == MeasurementType.Vthd) || (measType == MeasurementType.Athd))
            {
                if (this.MeasConfig.ContainsKey(measType))
                {
                    ClsTHDMeasurement measSettings = (ClsTHDMeasurement)this.MeasConfig[measType];
                    dcIncluded = measSettings.DCIncluded;
                }
            }
            return dcIncluded;
        }

        internal void SetHarmConfig(MeasurementType measType, Boolean isEnabled, Int32 range, Int32 seq, Int32 format)
        {
            // The cast needs measType to be VHarm, AHarm or WHarm; the getters below check for
            // these types, but this setter does not.
            ClsHarmMeasurement Harm = (ClsHarmMeasurement)this.MeasConfig[measType];
            Harm.IsEnabled = isEnabled;
            Harm.Range = range;
            Harm.Seq = seq;
            Harm.Format = format;
        }

        internal bool GetHarmEnabledStatus(MeasurementType measType)
        {
            bool isEnabled = false;

            if (!this.MeasConfig.ContainsKey(measType)) { return isEnabled; }

            switch(measType)
            {
                case MeasurementType.VHarm:
                case MeasurementType.AHarm:
                case MeasurementType.WHarm:
                    ClsHarmMeasurement harmSettings = (ClsHarmMeasurement)this.MeasConfig[measType];
                    isEnabled = harmSettings.IsEnabled;
                    break;
            }
            return isEnabled;
        }

        internal Int32 GetHarmRange(MeasurementType measType)
        {
            Int32 range = 0;

            if (!this.MeasConfig.ContainsKey(measType)) { return range; }
            switch(measType)
            {
                case MeasurementType.VHarm:
                case MeasurementType.AHarm:
                case MeasurementType.WHarm:
                    ClsHarmMeasurement harmSettings = (ClsHarmMeasurement)this.MeasConfig[measType];
                    range = harmSettings.Range;
                    break;
            }
            return range;
        }

        internal Int32 GetHarmSequence(MeasurementType measType)
        {
            Int32 sequence = -1;

            if (!this.MeasConfig.ContainsKey(measType)) { return sequence; }

            switch(measType)
            {
                case MeasurementType.VHarm:
                case MeasurementType.AHarm:
                case MeasurementType.WHarm:
                    ClsHarmMeasurement harmSettings = (ClsHarmMeasurement)this.MeasConfig[measType];
                    sequence = harmSettings.Seq;
                    break;
            }
            return sequence;
        }

        internal Int32 GetHarmFormat(MeasurementType measType)
        {
            Int32 format = -1;

            if (!this.MeasConfig.ContainsKey(measType)) { return format; }

            switch(measType)
            {
                case MeasurementType.VHarm:
                case MeasurementType.AHarm:
                case MeasurementType.WHarm:
                    ClsHarmMeasurement harmSettings = (ClsHarmMeasurement)this.MeasConfig[measType];
                    format = harmSettings.Format;
                    break;
            }
            return format;
        }
        #endregion
        #region AutoProps
        /// <summary>
        /// Gets or sets the first channel assigned to the group.
        /// </summary>
        /// <remarks>
        /// Changing this value also changes the number of channels assigned to the group. For this
        /// reason, changing this value also resets WiringType to the default value NONE.
        /// </remarks>
        internal InstChNum FirstChanNumInGroup
        {
           get { return _FirstChanNumInGroup; }
            set 
            {
                // A different first channel can leave too few channels for the old wiring, so
                // wiring goes back to NONE, which uses one channel.
                this.WiringType = Wiring.NONE;
                _FirstChanNumInGroup = value;
            }
        }
        /// <summary>
        /// Gets the number of channels assigned to this group according to the instrument type and wiring
        /// assigned to the group.
        /// </summary>
        internal Int32 NumChansInGroup
        {
            get { 
                    Int32 num = 0;
                    switch (this.WiringType)
                    {
                        // Any wiring value not listed here counts as one channel.
                        case Wiring.NONE: case Wiring._1P2W: default:
                            num = 1;
                            break;
                        case Wiring._1P3W: case Wiring._3P3W:
                            num = 2;
                            break;
                        case Wiring._3P4W:
                            num = 3;
                            break;
                    }
                    return num;
                }
        }
        /// <summary>
        /// Gets the last channel assigned to the group.
        /// </summary>
        internal InstChNum LastChanNumInGroup
        {
            // Assumes InstChNum values are consecutive integers. For example, Ch2 with 1P3W wiring
            // gives 2 + (2 - 1) = Ch3.
            get { return (InstChNum)((Int32)this.FirstChanNumInGroup + (this.NumChansInGroup - 1)); }
        }
        /// <summary>
        /// Gets whether the current range is auto
        /// </summary>
        internal Boolean AmpsRangeIsAuto { get { return this.CurrentRange == 0; } }
        /// <summary>
        /// Gets whether the voltage range is auto
        /// </summary>
        internal Boolean VoltsRangeIsAuto { get { return this.VoltageRange == 0; } }
        #endregion
    }
}
