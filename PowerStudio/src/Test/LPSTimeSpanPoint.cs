using System;

namespace PowerStudio.Test
{
    /// <summary>
    /// Definition of a time-spanned data point.
    /// </summary>
    public class LPSTimeSpanPoint
    {
        /// <summary>
        /// Time elapsed since start
        /// </summary>
        public TimeSpan Time { get; set; }

        /// <summary>
        /// Power in Watts
        /// </summary>
        public double Watts { get; set; }

        /// <summary>
        /// Power Factor
        /// </summary>
        public double PF { get; set; }

        /// <summary>
        /// AC/DC Volts
        /// </summary>
        public double Volts { get; set; }

        /// <summary>
        /// AC/DC Amps
        /// </summary>
        public double Amps { get; set; }

        /// <summary>
        /// Vrms Crest Factor
        /// </summary>
        public double Vcf { get; set; }

        /// <summary>
        /// Arms Crest factor
        /// </summary>
        public double Acf { get; set; }

        /// <summary>
        /// Voltage THD
        /// </summary>
        public double Vthc { get; set; }

        /// <summary>
        /// Frequency
        /// </summary>
        public double Freq { get; set; }

        /// <summary>
        /// Residual volts
        /// </summary>
        public double Ures { get; set; }

        /// <summary>
        /// Voltage limit
        /// </summary>
        public double Ulim { get; set; }

        /// <summary>
        /// Test Unit Ratio
        /// </summary>
        public double TUR { get; set; }

        /// <summary>
        /// Leaves Time at TimeSpan.Zero and every reading at 0, so a point built this way reads as
        /// an all-zero sample until its properties are set.
        /// </summary>
        public LPSTimeSpanPoint() { }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="time">Time elapsed since start</param>
        /// <param name="watts">Watts</param>
        /// <param name="pf">Power factor</param>
        /// <param name="volts">RMS Volts (AC) or Volts (DC)</param>
        /// <param name="amps">RMS Amps (AC) or Amps (DC)</param>
        /// <param name="vcf">Voltage crest factor</param>
        /// <param name="acf">Current crest factor</param>
        /// <param name="vthc">Voltage THD</param>
        /// <param name="freq">Frequency</param>
        /// <param name="ures">Residual volts</param>
        /// <param name="ulim">Voltage limit</param>
        /// <param name="tur">Test unit ratio</param>
        public LPSTimeSpanPoint(TimeSpan time, double watts, double pf, double volts, double amps, double vcf, double acf, double vthc,
            double freq, double ures, double ulim, double tur)
        {
            // Each argument is copied straight into its property, with no range check or unit
            // conversion. All eleven readings are doubles, so two arguments swapped at a call site
            // still compile and silently land in the wrong properties.
            Time = time;
            Watts = watts;
            PF = pf;
            
            Volts = volts;
            Amps = amps;
            Vcf = vcf;
            Acf = acf;
            Vthc = vthc;
            Freq = freq;
            Ures = ures;
            Ulim = ulim;
            TUR = tur;
        }
    }
}
