/*
 * Simulates a power meter's readings for one group so that virtual instruments can return
 * plausible values. Each operating mode maps to a fixed pair of voltage and current waveforms,
 * each held as a 100-entry harmonic table. GetMeasurement reads the pair for the group's current
 * mode and derives the requested quantity from RMS values, peaks and harmonic products. It
 * multiplies most results by a small random factor. A one-second timer, controlled by the
 * integrator methods, adds to time and energy totals that the integrated measurement types return
 * without noise.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using PowerLink;
using System.Numerics;

namespace PowerLink
{
    /// <summary>
    /// The group configuration is read on every call, so changes to its operating mode, frequency
    /// source or THD settings take effect at the next measurement.
    /// </summary>
    public class ClsSimulatedResults
    {
        private const double IntegTimerms  = 1000;
        /// <summary>
        /// One tick in hours: 1000 / (1000 × 3600) = 1/3600 h, about 0.000278 h.
        /// </summary>
        private const double IntegTimeHrs = IntegTimerms / (1000.00 * 3600.00);

        private System.Random NoiseNumber;
    
        private Dictionary<Mode, ClsSignals> Signals = new Dictionary<Mode,ClsSignals>();

        private Timer IntegTimer = new Timer(IntegTimerms);
        
        /// <summary>
        /// Running totals in hour units, added to by the timer handler and read by the integrated
        /// measurement types; VAHf and VArHf take the fundamental apparent and reactive power.
        /// </summary>
        private double Hr = 0;
        private double WHr = 0;
        private double VAHr = 0;
        private double VArHr = 0;
        private double AHr = 0;
        private double VAHf = 0;
        private double VArHf = 0;

        public ClsSimulatedResults(ClsGroup grpcfg, double phase)
        {
            // Seeded from four bytes of a new GUID rather than the clock, so each instance gets
            // its own sequence even when several are created together.
            NoiseNumber = new Random(BitConverter.ToInt32(Guid.NewGuid().ToByteArray(), 0));
            // At 0.1 percent, Noise stays within 0.999 to 1.001.
            IntabilityPercentage = 0.1;
            PhaseOffset = phase;
            GrpCfg = grpcfg;
            // With AutoReset, the handler fires every second until IntegratorStop.
            IntegTimer.Elapsed += new ElapsedEventHandler(IntegTimer_Elapsed);
            IntegTimer.AutoReset = true;
            // The ClsWaveform arguments are frequency, RMS, DC, shape, phase in degrees and scale.
            // Voltage and current in each pair share the same phase offset, so the fundamental
            // power factor is 1 and reactive values are zero before noise.
            Signals.Add(Mode.AM, new ClsSignals(new ClsWaveform(25000, 200, 0, Waveform.Sine,     PhaseOffset, GrpCfg.VoltageScaling), 
                                                new ClsWaveform(25000,   1, 0, Waveform.Sine,     PhaseOffset, GrpCfg.CurrentScaling)));
            Signals.Add(Mode.NORMAL, new ClsSignals(new ClsWaveform(50, 230, 0, Waveform.Sine,     PhaseOffset, GrpCfg.VoltageScaling), 
                                                    new ClsWaveform(50,   1, 0, Waveform.Sine,     PhaseOffset, GrpCfg.CurrentScaling)));
            // PWM pairs a 25 kHz square voltage, whose table holds odd harmonics, with a 25 Hz
            // sine current that has only a fundamental.
            Signals.Add(Mode.PWM, new ClsSignals(new ClsWaveform(25000, 230, 0, Waveform.Square,   PhaseOffset, GrpCfg.VoltageScaling), 
                                                 new ClsWaveform(25,     1, 0, Waveform.Sine,     PhaseOffset, GrpCfg.CurrentScaling)));
            Signals.Add(Mode.SBY, new ClsSignals(new ClsWaveform(50,   230, 0, Waveform.Sine,     PhaseOffset, GrpCfg.VoltageScaling), 
                                                 new ClsWaveform(50,   0.01, 0, Waveform.Sine,     PhaseOffset, GrpCfg.CurrentScaling)));
            Signals.Add(Mode.INT, new ClsSignals(new ClsWaveform(50,   230, 0, Waveform.Sine,     PhaseOffset, GrpCfg.VoltageScaling), 
                                                 new ClsWaveform(50,     5, 0, Waveform.Sine,     PhaseOffset, GrpCfg.CurrentScaling)));
            Signals.Add(Mode.LPCOMPL, new ClsSignals(new ClsWaveform(50,   230, 0, Waveform.Sine,     PhaseOffset, GrpCfg.VoltageScaling),
                                                     new ClsWaveform(50,     0.01, 0, Waveform.Sine,     PhaseOffset, GrpCfg.CurrentScaling)));

        }
    /// <summary>
    /// Integrator Emulation
    /// </summary>
        public void IntegratorStart()
        {
            // Starting does not clear the totals; call IntegratorReset for a fresh run.
            IntegTimer.Start();
        }

        public void IntegratorStop()
        {
            IntegTimer.Stop();
        }

        /// <summary>
        /// Clears the totals without stopping the timer, so if it is running, accumulation resumes
        /// from zero on the next tick.
        /// </summary>
        public void IntegratorReset()
        {
            Hr = 0;
            WHr = 0;
            VAHr = 0;
            VArHr = 0;
            AHr = 0;
            VAHf = 0;
            VArHf = 0;
        }
        /// <summary>
        /// Integrator timer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IntegTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread once per second while started. Each tick adds 1/3600 h
            // and that second's noisy readings times 1/3600 h; for example, 230 W held for 3600
            // ticks adds about 230 Wh.
            Hr += IntegTimeHrs;
            WHr += IntegTimeHrs * GetMeasurement(MeasurementType.Watts).Real;
            VAHr += IntegTimeHrs * GetMeasurement(MeasurementType.VA).Real;
            AHr += IntegTimeHrs * GetMeasurement(MeasurementType.Arms).Real;
            VAHf += IntegTimeHrs * GetMeasurement(MeasurementType.VAf).Real;
            VArHf += IntegTimeHrs * GetMeasurement(MeasurementType.VArf).Real;
        }
        /// <summary>
        /// Phase delay of the simulation
        /// </summary>
        public double PhaseOffset
        {
            get;
            set;
        }

        public double IntabilityPercentage
        {
            get;
            set;
        }

        public ClsGroup GrpCfg
        {
            get;
            private set;
        }

        /// <summary>
        /// Generates a number between +/- percentage range
        /// </summary>
        public double Noise
        {
            get
            {
                // Maps a uniform draw in [0, 1) to a factor around 1 by subtracting 0.5, scaling
                // by twice the percentage as a fraction, and adding 1. With 0.1 percent, a draw of
                // 0.75 gives 0.25 × 0.002 + 1 = 1.0005. Each read makes a new draw.
                double Temp = NoiseNumber.NextDouble();
                Temp -= 0.5;
                Temp *= (IntabilityPercentage * 0.01 * 2);
                return Temp + 1;
            }
        }

        /// <summary>
        /// Looks up the waveform pair for the group's operating mode; a mode not added in the
        /// constructor makes the dictionary lookup throw. nHarm is used only by the harmonic types
        /// and must be 0 to 99. Types without a case, including the range types, leave zero, which
        /// the noise step turns into a tiny value.
        /// </summary>
        public Complex GetMeasurement(MeasurementType Meas, int nHarm=1)
        {
            Complex retVal = 0;
            ClsSignals Waves = Signals[GrpCfg.OperatingMode];

            Complex phaseI = Waves.CurrentWaveform.Fund;
            Complex phaseV = Waves.VoltageWaveform.Fund;
            double VrmsF = Waves.VoltageWaveform.AmplitudeRMS;
            double IrmsF = Waves.CurrentWaveform.AmplitudeRMS;
            double VAF = VrmsF * IrmsF;
            bool bNoiseRequired = true;

            // Each entry is the voltage harmonic times the conjugate of the current harmonic of
            // the same order. RealPower is the square root of the summed squares of their real
            // parts.
            Complex[] PowerHarms = new Complex[100];
            double RealPower = 0;

            // All 100 orders are summed, so Watts includes harmonic power. For NORMAL at scaling
            // 1, this gives 230 × 1 = 230 W. For PWM, only order 1 counts because the current has
            // no other harmonics.
            for (int Cnt = 0; Cnt < 100; Cnt++)
            {
                PowerHarms[Cnt] = Waves.VoltageWaveform.Harms[Cnt] * Complex.Conjugate(Waves.CurrentWaveform.Harms[Cnt]);
                RealPower += PowerHarms[Cnt].Real * PowerHarms[Cnt].Real;
            }
            RealPower = Math.Sqrt(RealPower);

            switch (Meas)
            {
                case MeasurementType.Vrms:
                    retVal = VrmsF;
                    break;
                case MeasurementType.Arms:
                    retVal = IrmsF;
                    break;
                case MeasurementType.Watts:
                    retVal = RealPower;
                    break;
                case MeasurementType.VA:
                    retVal = VAF;
                    break;
                case MeasurementType.VAr:
                    // Comes from the power triangle. In PWM at scaling 1, VA is 230 while Watts is
                    // about 207.07, giving sqrt(52900 − 42878) ≈ 100 VAr.
                    retVal = Math.Sqrt((VAF * VAF) - (RealPower * RealPower));
                    break;
                case MeasurementType.Freq:
                    // The source setting matters only where voltage and current frequencies
                    // differ, as in PWM (25 kHz against 25 Hz).
                    if (GrpCfg.FrequencySource == FreqSource.CURRENT)
                        retVal = Waves.CurrentWaveform.Frequency;
                    else
                        retVal = Waves.VoltageWaveform.Frequency;
                    break;
                case MeasurementType.PF:
                    // Gives 1 for NORMAL and about 207.07 / 230 ≈ 0.90 for PWM.
                    retVal = (RealPower / VAF);
                    break;
                case MeasurementType.Vpkp:
                    retVal = Waves.VoltageWaveform.Peak;
                    break;
                case MeasurementType.Vpkn:
                    // The negative peak is the positive peak negated, so waveforms are treated as
                    // symmetric.
                    retVal = -(Waves.VoltageWaveform.Peak);
                    break;
                case MeasurementType.Vpk:
                    retVal = (Waves.VoltageWaveform.Peak);
                    break;
                case MeasurementType.Apkp:
                    retVal = Waves.CurrentWaveform.Peak;
                    break;
                case MeasurementType.Apkn:
                    retVal = -(Waves.CurrentWaveform.Peak);
                    break;
                case MeasurementType.Apk:
                    retVal = (Waves.CurrentWaveform.Peak);
                    break;
                case MeasurementType.Vdc:
                    retVal = Waves.VoltageWaveform.DC;
                    break;
                case MeasurementType.Adc:
                    retVal = Waves.CurrentWaveform.DC;
                    break;
                case MeasurementType.Vrmn:
                    retVal = (Waves.VoltageWaveform.RectifiedMean);
                    break;
                case MeasurementType.Armn:
                    retVal = (Waves.CurrentWaveform.RectifiedMean);
                    break;
                case MeasurementType.Vcf:
                    retVal = (Waves.VoltageWaveform.CrestFactor);
                    break;
                case MeasurementType.Acf:
                    retVal = (Waves.CurrentWaveform.CrestFactor);
                    break;
                case MeasurementType.Z:
                    retVal = VrmsF / IrmsF;
                    break;
                case MeasurementType.R:
                {
                    // R and X come from the voltage fundamental divided by the current
                    // fundamental. Equal phases give a purely real ratio, 230 ohm in NORMAL, so X
                    // is zero before noise.
                    Complex W = phaseV / phaseI;
                    retVal = W.Real;
                    break;
                }
                case MeasurementType.X:
                {
                    Complex W = phaseV / phaseI;
                    retVal = W.Imaginary;
                    break;
                }
                case MeasurementType.Hr:
                    // Integrated totals skip noise because each tick already added noisy samples.
                    bNoiseRequired = false;
                    retVal = Hr;
                    break;
                case MeasurementType.WHr:
                    bNoiseRequired = false;
                    retVal = WHr;
                    break;
                case MeasurementType.VAHr:
                    bNoiseRequired = false;
                    retVal = VAHr;
                    break;
                case MeasurementType.VArHr:
                    bNoiseRequired = false;
                    retVal = VArHr;
                    break;
                case MeasurementType.AHr:
                    bNoiseRequired = false;
                    retVal = AHr;
                    break;
                case MeasurementType.Wav:
                    bNoiseRequired = false;
                    // Average power is energy over elapsed hours; before the first tick both are
                    // zero and the division gives NaN.
                    retVal = WHr / Hr;
                    break;
                case MeasurementType.PFav:
                    bNoiseRequired = false;
                    retVal = WHr / VAHr;
                    break;
                case MeasurementType.CVAr:
                {
                    bNoiseRequired = false;
                    // The ratio is capped at 1 so that noise pushing WHr slightly above VAHr
                    // cannot make Acos return NaN. The result is average watts times (tan of the
                    // target angle − tan of the average angle), the usual power factor correction
                    // formula.
                    double PFAv = Math.Acos(Math.Min(1.0, WHr / VAHr));
                    double PFTarg = Math.Acos(GrpCfg.IntegTargetPF);
                    retVal = (WHr / Hr) * (Math.Tan(PFTarg) - Math.Tan(PFAv));
                    break;
                }
                case MeasurementType.VAHf:
                    bNoiseRequired = false;
                    retVal = VAHf;
                    break;
                case MeasurementType.VArHf:
                    bNoiseRequired = false;
                    retVal = VArHf;
                    break;
                case MeasurementType.Vf:
                    retVal = Waves.VoltageWaveform.Magnitude;
                    break;
                case MeasurementType.Af:
                    retVal = Waves.CurrentWaveform.Magnitude;
                    break;
                case MeasurementType.Wf:
                    // PowerHarms[1] is the fundamental V × conj(I); its real part is fundamental
                    // watts, and its imaginary part is used for VArf below.
                    retVal = PowerHarms[1].Real;
                    break;
                case MeasurementType.VAf:
                {
                    // Takes the plain product rather than the conjugate, but only the magnitude is
                    // returned, and the two magnitudes are equal.
                    Complex VAFund = phaseV * phaseI;
                    retVal = VAFund.Magnitude;
                    break;
                }
                case MeasurementType.VArf:
                    retVal = PowerHarms[1].Imaginary;
                    break;
                case MeasurementType.PFf:
                {
                    // Phase is in radians (converted in the ClsWaveform constructor); with both
                    // phases equal, this gives cos 0 = 1.
                    double Ang = Waves.CurrentWaveform.Phase - Waves.VoltageWaveform.Phase;
                    retVal = Math.Cos(Ang);
                    break;
                }
                case MeasurementType.Vthd:
                {
                    double Vthd = 0;
                    // Sums squared harmonic magnitudes from order 2 to one below the group's
                    // range, which must not exceed 100. A nonzero sequence setting keeps only odd
                    // orders. Sine tables have nothing above order 1, so THD is zero before noise.
                    // The root is divided by the fundamental magnitude when the reference setting
                    // is nonzero, and by the total RMS otherwise.
                    for (int Cnt = 2; Cnt < GrpCfg.GetThdRange(Meas); Cnt++)
                    {
                        if (Cnt % 2 > 0 || GrpCfg.GetThdSequence(Meas)==0)
                        Vthd += Math.Pow(Waves.VoltageWaveform.GetHarm(Cnt).Magnitude, 2);
                    }
                    if (GrpCfg.GetThdDcIncluded(Meas) > 0)
                    {
                        Vthd += Math.Pow(Waves.VoltageWaveform.DC, 2);
                    }
                    Vthd = Math.Sqrt(Vthd);
                    if(GrpCfg.GetThdDfReference(Meas) > 0)
                        retVal = Vthd / Waves.VoltageWaveform.Fund.Magnitude;
                    else
                        retVal = Vthd / Waves.VoltageWaveform.AmplitudeRMS;
                    break;
                }
                case MeasurementType.Athd:
                {
                    double Ithd = 0;
                    // Same steps as the voltage THD, applied to the current waveform.
                    for (int Cnt = 2; Cnt < GrpCfg.GetThdRange(Meas); Cnt++)
                    {
                        if (Cnt % 2 > 0 || GrpCfg.GetThdSequence(Meas)==0)
                            Ithd += Math.Pow(Waves.CurrentWaveform.GetHarm(Cnt).Magnitude, 2);
                    }
                    if (GrpCfg.GetThdDcIncluded(Meas) > 0)
                    {
                        Ithd += Math.Pow(Waves.CurrentWaveform.DC, 2);
                    }
                    Ithd = Math.Sqrt(Ithd);
                    if (GrpCfg.GetThdDfReference(Meas) > 0)
                        retVal = Ithd / Waves.CurrentWaveform.Fund.Magnitude;
                    else
                        retVal = Ithd / Waves.CurrentWaveform.AmplitudeRMS;
                    break;
                }
                case MeasurementType.Vdf:
                {
                    // Distortion is sqrt(RMS² − fundamental²). For the PWM voltage, that is
                    // sqrt(230² − 207.07²) ≈ 100.1, which gives about 0.48 against the fundamental
                    // or 0.44 against RMS. For sines, RMS equals the fundamental, so the result is
                    // zero before noise.
                    double Vdf = Math.Sqrt((VrmsF * VrmsF) - (phaseV.Magnitude * phaseV.Magnitude));
                    if (GrpCfg.GetThdDfReference(Meas) > 0)
                        retVal = Vdf / Waves.VoltageWaveform.Fund.Magnitude;
                    else
                        retVal = Vdf / Waves.VoltageWaveform.AmplitudeRMS;
                    break;
                }
                case MeasurementType.Adf:
                {
                    double Idf = Math.Sqrt((IrmsF * IrmsF) - (phaseI.Magnitude * phaseI.Magnitude));
                    if (GrpCfg.GetThdDfReference(Meas) > 0)
                        retVal = Idf / Waves.CurrentWaveform.Fund.Magnitude;
                    else
                        retVal = Idf / Waves.CurrentWaveform.AmplitudeRMS;
                    break;
                }
                case MeasurementType.VHarm:
                    retVal = Waves.VoltageWaveform.GetHarm(nHarm);
                    break;
                case MeasurementType.AHarm:
                    retVal = Waves.CurrentWaveform.GetHarm(nHarm);
                    break;
                case MeasurementType.WHarm:
                    retVal = PowerHarms[nHarm];
                    break;
                case MeasurementType.Vrng:
                    break;
                case MeasurementType.Arng:
                    break;
            }

            if (bNoiseRequired)
            {
                // An exact zero would stay zero under multiplication, so it is replaced by a
                // complex value of at most 0.0001 per part, built from two separate draws.
                if (retVal == 0)
                    retVal = new Complex(0.1 * (1 - Noise), 0.1 * (1 - Noise));
                else
                    retVal *= Noise;
            }
            return retVal;
        }


    }

    /// <summary>
    /// The voltage and current waveform pair for one operating mode, set once by the constructor.
    /// </summary>
    internal class ClsSignals
    {
        public ClsWaveform VoltageWaveform;
        public ClsWaveform CurrentWaveform;

        public ClsSignals(ClsWaveform VWave, ClsWaveform IWave)
        {
            VoltageWaveform = VWave;
            CurrentWaveform = IWave;
        }
    }
    /// <summary>
    /// Models a periodic waveform as a shape, an RMS value and a 100-entry complex harmonic table,
    /// where index 0 holds DC and index n the nth harmonic. Peak, CrestFactor and RectifiedMean
    /// come from the shape and RMS, not from the table.
    /// </summary>
    internal class ClsWaveform
    {
        private const double ROOT2 = 1.414214;
        private const double ROOT3 = 1.732051;

        /// <summary>
        /// Stored unscaled; the getter multiplies by Scaling, so a set value is taken as unscaled
        /// while every read is scaled.
        /// </summary>
        private double _AmplitudeRMS;

        public Complex[] Harms = new Complex[100];

        public double Frequency { get; set; }
        public Waveform Wave { get; set; }
        public double Phase { get; set; }
        public double Scaling { get; set; }
        public double AmplitudeRMS {
            get
            {
                return _AmplitudeRMS * Scaling;
            }
            set
            {
                _AmplitudeRMS = value;
            }
        }
        public double Peak {
            get
            {
                double Pk=0;
                switch (Wave)
	            {
		            case Waveform.Sine:
                        // Sine gives RMS × √2 (230 V → about 325.3 V), square equals RMS, and
                        // triangle gives RMS × √3; saw and unlisted shapes return zero.
                        Pk = AmplitudeRMS * ROOT2;
                        break;
                    case Waveform.Square:
                        Pk = AmplitudeRMS;
                        break;
                    case Waveform.Triangle:
                        Pk = AmplitudeRMS * ROOT3;
                        break;
                    case Waveform.Saw:
                        break;
                }
                return Pk;
            }
            set
            {
                // Divides by the same ratios; Saw and unlisted shapes leave the amplitude
                // unchanged.
                switch (Wave)
                {
                    case Waveform.Sine:
                        AmplitudeRMS = value / ROOT2;
                        break;
                    case Waveform.Square:
                        AmplitudeRMS = value;
                        break;
                    case Waveform.Triangle:
                        AmplitudeRMS = value / ROOT3;
                        break;
                    case Waveform.Saw:
                        break;
                }
            }
        }
        public double CrestFactor 
        { 
            get
            {
                // Gives √2 for sine and 1 for square; a zero RMS divides by zero.
                return Peak / AmplitudeRMS;
            }
        }
        public double RectifiedMean 
        { 
            get
            {
                double retVal = 0;
                switch (Wave)
                {
                    case Waveform.Sine:
                        // For a sine, 2 × peak / π is about 0.9003 × RMS; square equals RMS, and
                        // other shapes return zero.
                        retVal = 2 * Peak / Math.PI;
                        break;
                    case Waveform.Square:
                        retVal = AmplitudeRMS;
                        break;
                    case Waveform.Triangle:
                        break;
                    case Waveform.Saw:
                        break;
                    case Waveform.Custom:
                        break;
                }
                return retVal;
            }
        }
        /// <summary>
        /// The setter writes a real value into Harms[0]; the getter returns its magnitude, so a
        /// negative DC reads back as positive.
        /// </summary>
        public double DC { get { return Harms[0].Magnitude; } set { Harms[0] = value; } }
        public double Real { get { return Harms[1].Real; } }
        public double Imag { get { return Harms[1].Imaginary; } }
        public double Magnitude { get { return Harms[1].Magnitude; } }
        public Complex Fund { get { return Harms[1];} }

        /// <summary>
        /// Scaling must be set before the switch, because Harms[1] is built from the scaled
        /// AmplitudeRMS. Phase is converted from degrees to radians first.
        /// </summary>
        public ClsWaveform(double freq, double RMS, double DC, Waveform wave, double phase, double scale)
        {
            int nCnt = 0;
            Wave = wave;
            AmplitudeRMS = RMS;
            Frequency = freq;
            Harms[0] = DC;
            Phase = phase * Math.PI / 180;
            Scaling = scale;

            switch (wave)
            {
                case Waveform.Sine:
                    Harms[1] = Complex.FromPolarCoordinates(AmplitudeRMS, Phase);
                    break;
                case Waveform.Square:
                    // The fundamental is 0.900316 × RMS, each odd harmonic n gets 1/n of it at the
                    // same phase, and even orders are zero. For 230 V, the fundamental is about
                    // 207.07 and the third harmonic about 69.02.
                    double Fund=0.900316 * AmplitudeRMS;
                    for (nCnt = 1; nCnt < 100; nCnt++)
                    {
                        if (nCnt % 2 > 0)
                        {
                            Harms[nCnt] = Complex.FromPolarCoordinates(Fund / nCnt, Phase);
                        }
                        else
                        {
                            Harms[nCnt] = Complex.Zero;
                        }
                    }
                    break;
                // Triangle and Saw tables hold only DC, so their power and harmonic values are
                // zero before noise.
                case Waveform.Triangle:
                case Waveform.Saw:
                    break;
            }
        }

        /// <summary>
        /// Both branches read the same table; an index outside 0 to 99 throws.
        /// </summary>
        public Complex GetHarm(int nHarm)
        {
            if (nHarm == 0)
            {
                return Harms[0];
            }
            return Harms[nHarm];
        }

    }
}
