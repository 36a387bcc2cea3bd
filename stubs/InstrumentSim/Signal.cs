// Part of InstrumentSim, the stand-in for the power analyser: the signal the simulated instrument
// measures, and every reading it reports, worked out from that signal.
using System;
using System.Collections.Generic;
using System.Linq;

namespace InstrumentSim
{
    /// <summary>
    /// A 50 Hz supply of 230 V with a 3rd and 5th harmonic, feeding a lagging load that draws 1 A
    /// on channel 1. Channel n carries the same voltage and n times the current, so each channel's
    /// readings can be told apart.
    /// </summary>
    public class Signal
    {
        /// <summary>
        /// Harmonic order: rms volts, volts phase, rms amps (channel 1) and amps phase, in degrees.
        /// </summary>
        public SortedDictionary<int, (double Volts, double VoltsDeg, double Amps, double AmpsDeg)> Harmonics { get; } =
            new SortedDictionary<int, (double, double, double, double)>
            {
                [1] = (230.0, 0, 1.0, -30),
                [3] = (6.9, 0, 0.2, -60),
                [5] = (4.6, 0, 0.1, -90),
            };

        public double Frequency { get; set; } = 50.0;

        private const int SamplesPerCycle = 360;

        /// <summary>
        /// One cycle of the voltage or current waveform of a channel.
        /// </summary>
        private double[] Samples(bool amps, int channel)
        {
            var wave = new double[SamplesPerCycle];
            foreach (var h in Harmonics)
            {
                double rms = amps ? h.Value.Amps * channel : h.Value.Volts;
                double deg = amps ? h.Value.AmpsDeg : h.Value.VoltsDeg;
                for (int k = 0; k < SamplesPerCycle; k++)
                    wave[k] += Math.Sqrt(2) * rms * Math.Sin(h.Key * 2 * Math.PI * k / SamplesPerCycle + deg * Math.PI / 180);
            }
            return wave;
        }

        private static double Rms(double[] wave)
        {
            return Math.Sqrt(wave.Average(x => x * x));
        }

        /// <summary>
        /// The largest absolute value of a channel's voltage or current.
        /// </summary>
        public double Peak(bool amps, int channel)
        {
            return Samples(amps, channel).Max(x => Math.Abs(x));
        }

        /// <summary>
        /// The fields a selection adds to a reading: one value, or for the harmonic selections
        /// (VHM, AHM) magnitude and phase of each order from 1 to range, odd orders only when seq is 1.
        /// </summary>
        public IEnumerable<double> Values(string selection, int channel, int range, int seq, double hours)
        {
            if (selection == "VHM" || selection == "AHM")
            {
                bool amps = selection == "AHM";
                for (int n = 1; n <= range; n += seq == 1 ? 2 : 1)
                {
                    Harmonics.TryGetValue(n, out var h);
                    yield return amps ? h.Amps * channel : h.Volts;
                    yield return amps ? h.AmpsDeg : h.VoltsDeg;
                }
                yield break;
            }
            yield return Value(selection, channel, hours);
        }

        /// <summary>
        /// One reading by its selection name (the part after ":SEL:"); hours is the integrator's
        /// running time. An unknown name reads 0.
        /// </summary>
        public double Value(string selection, int channel, double hours)
        {
            double[] v = Samples(false, channel), a = Samples(true, channel), p = v.Zip(a, (x, y) => x * y).ToArray();
            double vrms = Rms(v), arms = Rms(a), watts = p.Average(), va = vrms * arms;
            double vars = Math.Sqrt(Math.Max(va * va - watts * watts, 0));
            var h1 = Harmonics[1];
            double v1 = h1.Volts, a1 = h1.Amps * channel, phi1 = (h1.VoltsDeg - h1.AmpsDeg) * Math.PI / 180;
            switch (selection)
            {
                case "VLT": return vrms;
                case "AMP": return arms;
                case "WAT": case "WAV": return watts;
                case "VAS": return va;
                case "VAR": case "CVAR": return vars;
                case "PWF": case "PFAV": return watts / va;
                case "FRQ": return Frequency;
                case "VPK+": return v.Max();
                case "VPK-": return v.Min();
                case "APK+": return a.Max();
                case "APK-": return a.Min();
                case "VDC": return v.Average();
                case "ADC": return a.Average();
                case "VRMN": return v.Average(x => Math.Abs(x));
                case "ARMN": return a.Average(x => Math.Abs(x));
                case "VCF": return v.Max(x => Math.Abs(x)) / vrms;
                case "ACF": return a.Max(x => Math.Abs(x)) / arms;
                case "IMP": return vrms / arms;
                case "RES": return watts / (arms * arms);
                case "REA": return vars / (arms * arms);
                case "VF": return v1;
                case "AF": return a1;
                case "WF": return v1 * a1 * Math.Cos(phi1);
                case "VAF": return v1 * a1;
                case "VARF": return v1 * a1 * Math.Sin(phi1);
                case "PFF": return Math.Cos(phi1);
                case "HR": case "HRS": return hours;
                case "WHR": return watts * hours;
                case "VAH": return va * hours;
                case "VRH": return vars * hours;
                case "AHR": return arms * hours;
                case "VAHF": return v1 * a1 * hours;
                case "VARHF": return v1 * a1 * Math.Sin(phi1) * hours;
                default: return 0;
            }
        }
    }
}
