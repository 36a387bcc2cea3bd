/*
 * Holds one channel's measurement settings as settable properties. Clone builds a new instance by
 * passing every property through the full constructor. CompareTo works only as an equality test
 * over the same fields: it returns 0 when all of them match and 1 otherwise, never a negative
 * value, so it gives no ordering.
 */
using System;
using PowerLink;

namespace PowerStudio.UserData
{
    public class ClsChannelSetting : ICloneable, IComparable
    {
        public bool SumResultsEnabled { get; set; }
        public Mode Mode { get; set; }
        public FreqSource FreqSource { get; set; }
        public FreqRange FreqRange { get; set; }
        public Filter Filter { get; set; }
        public int VoltRange { get; set; }
        public double VoltScaling { get; set; }
        public int AmpRange { get; set; }
        public bool AmpsAutoUp { get; set; }
        public double AmpScaling { get; set; }
        public int BallastModeFreq { get; set; }
        public int StandbyIntegPeriod { get; set; }
        public StartMethod IntegStartMethod { get; set; }
        public double IntegTargetPF { get; set; }
        public Shunt ShuntVal { get; set; }

        /// <summary>
        /// Leaves every property at its type default: false, 0, or the enum's zero value.
        /// </summary>
        public ClsChannelSetting()
        {
        }

        /// <summary>
        /// The parameter order differs from the order the properties are declared in. The shunt
        /// comes right after ampScaling, and the sum-results flag comes last, so positional callers
        /// must follow this list.
        /// </summary>
        public ClsChannelSetting(Mode mode, FreqSource freqSource, FreqRange freqRange, Filter filter, int voltRange, double voltScaling, int ampRange, bool ampAutoUp, double ampScaling, Shunt nShunt, int ballastFreq, int stbInteg, StartMethod integStMethod, double integTargetPF, bool bSumResEnabled)
        {
            Mode = mode;
            FreqSource = freqSource;
            FreqRange = freqRange;
            Filter = filter;
            VoltRange = voltRange;
            VoltScaling = voltScaling;
            AmpRange = ampRange;
            AmpsAutoUp = ampAutoUp;
            AmpScaling = ampScaling;
            ShuntVal = nShunt;
            BallastModeFreq = ballastFreq;
            StandbyIntegPeriod = stbInteg;
            IntegStartMethod = integStMethod;
            IntegTargetPF = integTargetPF;
            SumResultsEnabled = bSumResEnabled;
        }



        #region ICloneable Members

        public object Clone()
        {
            // Every property is passed through the constructor, so a newly added property must be
            // added both there and here, or clones will lose it.
            return new ClsChannelSetting(Mode, FreqSource, FreqRange, Filter, VoltRange, VoltScaling, AmpRange, AmpsAutoUp, AmpScaling, ShuntVal, BallastModeFreq, StandbyIntegPeriod, IntegStartMethod, IntegTargetPF, SumResultsEnabled);
        }

        #endregion

        public int CompareTo(object obj)
        {
            // Stays 1 for a null argument or any mismatch; there is no result that means "less
            // than".
            int bRetVal = 1;

            if (obj != null)
            {
                ClsChannelSetting setting = obj as ClsChannelSetting;

                // The double fields are compared with ==, so scalings that differ only by
                // rounding, say 1.0 and 0.9999999, count as different. A NaN value never matches,
                // even against itself.
                if (Mode == setting.Mode &&
                    FreqSource == setting.FreqSource &&
                    FreqRange == setting.FreqRange &&
                    Filter == setting.Filter &&
                    VoltRange == setting.VoltRange &&
                    VoltScaling == setting.VoltScaling &&
                    AmpRange == setting.AmpRange &&
                    AmpsAutoUp == setting.AmpsAutoUp &&
                    AmpScaling == setting.AmpScaling &&
                    ShuntVal == setting.ShuntVal &&
                    BallastModeFreq == setting.BallastModeFreq &&
                    StandbyIntegPeriod == setting.StandbyIntegPeriod &&
                    IntegStartMethod == setting.IntegStartMethod &&
                    SumResultsEnabled == setting.SumResultsEnabled &&
                    IntegTargetPF == setting.IntegTargetPF)
                {
                    bRetVal = 0;
                }
            }

            return bRetVal;

        }
    }
}
