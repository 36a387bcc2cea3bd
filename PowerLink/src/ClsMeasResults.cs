using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace PowerLink
{
    /// <summary>
    /// This class encapsulates all instrument readings.
    /// 
    /// An instance of this class is created by the PowerLink.ReadResults() method and
    /// returned to the caller.
    /// 
    /// Simply look up the corresponding results based on the
    /// MeasurementType key.
    /// 
    /// NOTE: The class now publishes property change events.
    /// </summary>
    public class ClsMeasResults
    {
        /// <summary>
        /// This member contains simulated results from the ClsSimulatedResults class. For
        /// virtual instruments only.
        /// </summary>
        public ClsSimulatedResults SimuResults = null;

        #region PropertyChanged event support
        /// <summary>
        /// Handler for PropertyChanged event. Used by clients register for notifications.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callback function for property change notifications
        /// </summary>
        /// <param name="sender">Object doing the notification (this)</param>
        /// <param name="propertyName">Name of the property that changed</param>
        private void onPropertyChanged(object sender, string propertyName)
        { if (PropertyChanged != null) PropertyChanged(sender, new PropertyChangedEventArgs(propertyName)); }
        #endregion
        
        /// <summary>
        /// A dictionary of ClsResult objects containing measurement values results, 
        /// their volts or amps blanked state, and related parameters.
        /// </summary>
        public Dictionary<MeasurementType, ClsResult> MeasResultsDict = new Dictionary<MeasurementType, ClsResult>();

        /// <summary>
        /// Reflects only the most recently stored Vrms. The getters combine it with each
        /// measurement's own IsVoltsBlanked flag.
        /// </summary>
        internal bool VoltsBlanked { get; private set; }
        internal bool AmpsBlanked { get; private set; }
        
        /// <summary>
        /// Class constructor.
        /// </summary>
        public ClsMeasResults() { ; }

        /// <summary>
        /// Store a standard reading in the object's internal dictionary
        /// </summary>
        /// <param name="Meas">MeasurementType: Standard measurement type</param>
        /// <param name="value">Double: The reading</param>
        /// <returns>True if was stored, false if key was not found and data was not stored</returns>
        internal bool StoreStdResult(MeasurementType Meas, double value)
        {
            // Returns false and stores nothing when the key is absent, so a type not added by
            // PrepareResultsList is dropped without error.
            bool fRes = false;
            if (MeasResultsDict.ContainsKey(Meas))
            {
                // If this is volts or amps, check for blanking. 
                // Amps and Volt readings are checked for blanking when stored.
                switch (Meas)
                {
                    // Only Vrms and Arms change the blanking state. The test is strict on the
                    // absolute value: with VoltBlankingLimit 0.5, a Vrms of -0.3 blanks volts, but
                    // 0.5 does not.
                    case MeasurementType.Vrms:
                        if (Math.Abs(value) < this.VoltBlankingLimit) 
                        { VoltsBlanked = true; }
                        else { VoltsBlanked = false; }
                        break;
                    case MeasurementType.Arms:
                        if (Math.Abs(value) < this.AmpBlankingLimit) 
                        { AmpsBlanked = true; }
                        else { AmpsBlanked = false; }
                        break;
                    default: break;
                }
                // The value is stored even when blanked. Blanking is applied only when results are
                // read back.
                MeasResultsDict[Meas].Value = value; // store the value
                fRes = true;
            }
            return fRes;
        }

        /// <summary>
        /// Retrieve a standard reading from the object's internal dictionary
        /// </summary>
        /// <param name="Meas">MeasurementType: Standard measurement type</param>
        /// <param name="type">ResType: Enum type, default to NOMINAL</param>
        /// <returns>Double: the reading, else NaN if not found</returns>
        public double GetStdResult(MeasurementType Meas, ResType type = ResType.NOMINAL)
        {
            // NaN is returned both for an unknown type and for a blanked one, so the value alone
            // cannot tell the two apart.
            double value = Double.NaN;
            if (MeasResultsDict.ContainsKey(Meas))
            {
                ClsResult res = MeasResultsDict[Meas];
                if (ClsMeasUtils.ZeroBlankingEnabled)
                {
                    // A reading is hidden only if it is marked as belonging to a band and that
                    // band was blanked by the last stored Vrms or Arms. Min and Max are hidden as
                    // well.
                    if ((MeasResultsDict[Meas].MeasInfo.IsAmpsBlanked && AmpsBlanked) // Blanked amps-type measurement, in current band
                        || (MeasResultsDict[Meas].MeasInfo.IsVoltsBlanked && VoltsBlanked)) // Blanked volts-type measurement, in voltage band
                    {
                        // leave value as NaN
                    }
                    else
                    {
                        // Any ResType other than MIN or MAX falls back to the nominal value.
                        switch (type)
                        {
                            case ResType.MIN:
                                value = res.Min;
                                break;
                            case ResType.MAX:
                                value = res.Max;
                                break;
                            case ResType.NOMINAL:
                            default:
                                value = res.Value;
                                break;
                        }
                    }
                }
                else
                {
                    switch (type)
                    {
                        case ResType.MIN:
                            value = res.Min;
                            break;
                        case ResType.MAX:
                            value = res.Max;
                            break;
                        case ResType.NOMINAL:
                        default:
                            value = res.Value;
                            break;
                    }

                }
            }

            return value;
        }

        /// <summary>
        /// Retrieve a single-value HARMONIC reading. Only the nominal value measurement
        /// result is returned here. See overload method for all results.
        /// </summary>
        /// <param name="Meas">MeasurementType: Harmonic measurement type</param>
        /// <returns>ClsHarmRes object or null</returns>
        public ClsHarmRes GetHarmResult(MeasurementType Meas)
        {
            ClsHarmRes resHarm = null;

            // Returns null both for an unknown type and for a blanked one.
            if (MeasResultsDict.ContainsKey(Meas))
            {
                if (ClsMeasUtils.ZeroBlankingEnabled)
                {
                    if (!(MeasResultsDict[Meas].MeasInfo.IsAmpsBlanked && AmpsBlanked)   // Blanked amps-type measurement, in current band
                        && !(MeasResultsDict[Meas].MeasInfo.IsVoltsBlanked && VoltsBlanked)) // Blanked volts-type measurement, in voltage band
                    {
                        // The cast throws InvalidCastException for a key holding a plain
                        // ClsResult. PrepareResultsList creates ClsHarmRes only for VHarm, AHarm
                        // and WHarm.
                        resHarm = (ClsHarmRes)MeasResultsDict[Meas];
                    }
                    // no harmonic results returned when blanked
                }
                else
                {
                    resHarm = (ClsHarmRes)MeasResultsDict[Meas];
                }
            }

            return resHarm;
        }

        /// <summary>
        /// Retrieve a multiple result value e.g. MIN/MAX/NOMINAL HARMONIC reading
        /// </summary>
        /// <param name="Meas">MeasurementType: Harmonic measurement type</param>
        /// <param name="type">ResType: Enum value e.g. ResType.NOMINAL, ResType.MIN, ResType.MAX</param>
        /// <returns>Dictionary, null if measurement not found</returns>
        public Dictionary<int, ClsHarmBaseResult> GetHarmResults(MeasurementType Meas, ResType type = ResType.NOMINAL)
        {
            Dictionary<Int32, ClsHarmBaseResult> resDic = null;
            
            if (MeasResultsDict.ContainsKey(Meas))
            {
                // The cast fails for non-harmonic types, as in GetHarmResult.
                ClsHarmRes resHarm = (ClsHarmRes)MeasResultsDict[Meas];
                if (ClsMeasUtils.ZeroBlankingEnabled)
                {
                    if (!(resHarm.MeasInfo.IsAmpsBlanked && AmpsBlanked)   // Blanked amps-type measurement, in current band
                        && !(resHarm.MeasInfo.IsVoltsBlanked && VoltsBlanked)) // Blanked volts-type measurement, in voltage band
                    {
                        resDic = resHarm.ResDict;
                    }
                    // no harmonic results returned when blanked
                }
                else
                {
                    resDic = resHarm.ResDict;
                }
            }

            return resDic;
        }

        /// <summary>
        /// Is the supplied measurement result type enabled? 
        /// </summary>
        /// <param name="measType">MeasurementType</param>
        /// <returns>bool</returns>
        public bool ResultEnabled(MeasurementType measType)
        {
            // Unknown types report as disabled.
            if (MeasResultsDict.ContainsKey(measType)) return MeasResultsDict[measType].MeasInfo.IsEnabled;
            return false;
        }

        /// <summary>
        /// Retrieve the harmonic waveform for a waveform-capable measurement type, along with the supplied DC component.
        /// Intended for internal use only.
        /// </summary>
        /// <param name="measType">MeasurementType: One of VHarmonic, AHarmonic or WHarmonic</param>
        /// <param name="dc">Double: DC component</param>
        /// <returns>float[] containing the waveform points</returns>
        public float[] GetHarmonicWaveform(MeasurementType measType, double dc)
        {
            float[] waveform = null;

            // Returns null when the type is absent. The cast throws for non-harmonic types.
            if (MeasResultsDict.ContainsKey(measType)) waveform = ((ClsHarmRes)MeasResultsDict[measType]).GetWaveform(dc);
            return waveform;
        }

        /// <summary>
        /// Voltage blanking limit, used to determine whether a volts-type measurement has been blanked.
        /// Property assignment limited to internal assembly use.
        /// </summary>
        internal double VoltBlankingLimit { get; set; }

        /// <summary>
        /// Current blanking limit, used to determine whether an amps-type measurement has been blanked.
        /// Property assignment limited to internal assembly use.
        /// </summary>
        internal double AmpBlankingLimit { get; set; }

        /// <summary>
        /// Creates a complete list of result types that is required for the measurement config.
        /// 
        /// This should be called whenever the measurement config is modified. The results object at ths moment is
        /// new, so no need to reinitialise it.
        /// </summary>
        /// <param name="measConfig">ClsMeasConfig instance</param>
        /// <param name="fVoltsBlankingLimit">Voltage blanking limit</param>
        /// <param name="fAmpsBlankingLimit">Current blanking limit</param>
        /// <param name="simres">Simulated results, for virtual instruments</param>
        internal void PrepareResultsList(ClsMeasConfig measConfig, double fVoltsBlankingLimit, double fAmpsBlankingLimit, ClsSimulatedResults simres)
        {
            // Clearing first allows a repeat call after a config change. Without it,
            // Dictionary.Add would throw on the keys already present.
            MeasResultsDict.Clear();

            // The limits must be set before any reading is stored, because StoreStdResult compares
            // against them.
            this.VoltBlankingLimit = fVoltsBlankingLimit;
            this.AmpBlankingLimit = fAmpsBlankingLimit;

            // The complete results list is needed, including disabled measurements,
            // as virtual instrument support requires all results to be available.
            foreach (KeyValuePair<MeasurementType, ClsMeasInfo> entry in measConfig)
            {
                switch(entry.Key)
                {
                    // Harmonic types must be ClsHarmRes so that the casts in the harmonic getters
                    // succeed.
                    case MeasurementType.VHarm:
                    case MeasurementType.AHarm:
                    case MeasurementType.WHarm:
                         MeasResultsDict.Add(entry.Key, new ClsHarmRes(entry.Value));
                         break;
                    default:
                        MeasResultsDict.Add(entry.Key, new ClsResult(entry.Value));
                        break;
                }

            }

            // A null simres leaves the virtual methods below as no-ops.
            SetSimuResults(simres);

        }

        /// <summary>
        /// Local method to set the simulated results if a simulated PowerMeter is in use, this
        /// allow us to access simulated results for virtual mode
        /// </summary>
        private void SetSimuResults(ClsSimulatedResults simres)
        {
            SimuResults = simres;
        }

        /// <summary>
        /// Initialise averaging counter for each measurement type, if averaging is enabled.
        /// </summary>
        internal void ResetAveraging()
        {
            // Every result is cleared, whether or not it is enabled.
            foreach (KeyValuePair<MeasurementType, ClsResult> entry in MeasResultsDict)
            {
                entry.Value.ClearAveraging();
            }
        }

        /// <summary>
        /// Virtual Instrument: Enable the integrators
        /// </summary>
        public void StartVirtualIntegrator()
        {
            // Does nothing unless simulated results were supplied.
            if (this.SimuResults == null) return;
            SimuResults.IntegratorStart();
        }

        /// <summary>
        /// Virtual Instrument: Disable the integrators.
        /// </summary>
        public void StopVirtualIntegrator()
        {
            if (this.SimuResults == null) return;
            SimuResults.IntegratorStop();
        }

        /// <summary>
        /// Virtual Instrument: Reset integrators.
        /// </summary>
        public void ResetVirtualIntegrator()
        {
            if (this.SimuResults == null) return;
            SimuResults.IntegratorReset();
        }

        /// <summary>
        /// Virtual Instrument: Compute the virtual powermeter results using the simulated
        /// results already stored in SimuResults and populates this instance of the results
        /// class with the latest data.
        /// </summary>
        public void ComputeVirtualResults()
        {
            if (this.SimuResults == null) return;
            foreach (KeyValuePair<MeasurementType, ClsResult> entry in MeasResultsDict)
            {
                switch (entry.Key)
                {
                    case MeasurementType.VHarm:
                    case MeasurementType.AHarm:
                        ClsHarmRes res = (ClsHarmRes)entry.Value;

                        // Disabled and computed measurements are not taken from the simulator.
                        if ((!res.MeasInfo.IsEnabled)|| res.MeasInfo.IsComputed)
                        {
                            continue;
                        }

                        // The upper bound is inclusive: a range of 40 covers orders 0 to 40.
                        for (int n = 0; n <= SimuResults.GrpCfg.GetHarmRange(entry.Key); n++)
                        {
                            // Order 0 is always filled. A nonzero sequence keeps only odd orders,
                            // e.g. range 5 gives orders 0, 1, 3, 5.
                            if (n == 0 || SimuResults.GrpCfg.GetHarmSequence(entry.Key) == 0 || (n%2) > 0)
                            {
                                double mag = SimuResults.GetMeasurement(entry.Key, n).Magnitude;
                                // Converts radians to degrees, e.g. π/2 becomes 90.
                                double ph = (SimuResults.GetMeasurement(entry.Key, n).Phase) * 180.0 / Math.PI;
                                res.Update(n, mag, ph);
                            }
                        }
                        break;

                    case MeasurementType.WHarm:
                        
                        // For now we do not support Whamonic calc in virtual mode.
                        break;

                    default:
                        ClsResult res1 = entry.Value;
                        if (!res1.MeasInfo.IsEnabled|| res1.MeasInfo.IsComputed)
                        {
                            continue;
                        }

                        // Uses the real part of the order-1 simulated value. It goes through
                        // StoreStdResult so that Vrms and Arms still update the blanking state.
                        this.StoreStdResult(entry.Key, SimuResults.GetMeasurement(entry.Key, 1).Real);
                        break;
                }

            }

        }
    }
}
