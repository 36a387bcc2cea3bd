using System;
using System.Collections.Generic;
using System.Linq;

namespace PowerLink
{
    /// <summary>
    /// Simple example of how to wrap result so we can determine what instrument we came from and measurement type, look up units
    /// The properties are virtual so we can easily override for different behaviours if needed.
    /// </summary>
    public class ClsResult
    {
        /// <summary>
        /// Running sum of the averaging queue; CalcNewAverage keeps it in step with q.
        /// </summary>
        private double Total = 0.0;  //storage for averaging
        //Accessors for current reading.
        internal ClsMeasInfo MeasInfo;
        private double _Max = 0;
        private double _Min = 0;
        private double _Value = 0;

        private Queue<double> q = new Queue<double>();
        private bool IsFirstResult = true;

        public ClsResult(ClsMeasInfo Meas)
        {
            MeasInfo = Meas;
        }
        //Average of values read in
        private void DoAverage(double result)
        {
            //Do averaging
			if (double.IsNaN(result))
                result = 0.0;
            double ave = ClsMeasUtils.CalcNewAverage(result, q, ref Total);
            if(ClsMeasUtils.AutoAveraging)
            {
                if((result>1.05*ave)||(result<0.95*ave))//check for change of more than 5% and reset averaging
                {
                    q.Clear();
                    ave = ClsMeasUtils.CalcNewAverage(result, q, ref Total);
                }
            }
            _Value = ave;
        }
        /// <summary>
        /// Max. The maximum value read in since last reset.
        /// </summary>
        public virtual double Max
        {
            get
            {
                return _Max;
            }
        }
        /// <summary>
        /// Min. The minimum value read in since last reset.
        /// </summary>
        public virtual double Min
        {
            get
            {
                return _Min;
            }
        }
		/// <summary>
        /// Value. The present value, which may be calculated as an average, according to client class preferences. 
        /// </summary>
        public virtual double Value
        {
            get { return _Value; }
            // Min and Max follow raw readings, not the average. The first reading after
            // construction or ClearAveraging sets both.
            set 
            {
                if(MeasInfo.IsAveraged)
                    DoAverage(value);
                else
                    _Value = value;
                if (IsFirstResult)
                {
                    _Min = _Max = value;
                    IsFirstResult = false;
                }
                else
                {
                    _Max = value > _Max ? value : _Max;
                    _Min = value < _Min ? value : _Min;
                }
            }
        }
        
        /// <summary>
        /// Min and Max start again from the current averaged value, and the next raw reading
        /// overwrites both. Total is left as it is.
        /// </summary>
        internal virtual void ClearAveraging()
        {
            q.Clear();
            IsFirstResult = true;
            _Min = _Max = _Value;
        }
    }
   
    /// <summary>
    /// Holds per-harmonic results and rebuilds a time waveform with an FFTW backward transform of n
    /// complex points.
    /// </summary>
    public class ClsHarmRes : ClsResult
    {
       
        /// <summary>
        /// Initialise a harmonic object.
        /// </summary>
        /// <param name="Meas">This is ClsMeasInfo about the measurement.</param>
        /// <param name="n">The sampling points for the waveform. (default=1024)</param>
       //constructor with input measinfo and waveform samples sampling points
        public ClsHarmRes(ClsMeasInfo Meas, int n=1024): base(Meas) {
            // The FFTW plan is built under a process-wide mutex, since creating plans at the same
            // time from several threads is not allowed. Measure mode also overwrites the buffers
            // while planning, which is harmless before any use.
            fftwlock.WaitOne();
            pin = fftwlib.fftwf.malloc(n * 2 * sizeof(float));
            pout = fftwlib.fftwf.malloc(n * 2 * sizeof(float));
            fplan = fftwlib.fftwf.dft_1d(n, pin, pout, fftwlib.fftw_direction.Backward, fftwlib.fftw_flags.Measure);
            fftwlock.ReleaseMutex();
            NumSamples = n;
        }
        private static System.Threading.Mutex fftwlock = new System.Threading.Mutex(); //fftw planner creation is not thread-safe.

        //Harmonic objects need pointers
        nint pin;//pointer input signal
        nint pout;//inverse frft (used to regenerat waveform from fourier harmonics)
        nint fplan;//pointer fft plan
        int NumSamples;//no. of waveform samples. defalut = 1024

        //destructor
        ~ClsHarmRes()
        {
            fftwlib.fftwf.free(pin);
            fftwlib.fftwf.free(pout);
            fftwlock.WaitOne();
            fftwlib.fftwf.destroy_plan(fplan);
            fftwlock.ReleaseMutex();
        }
        #region HARM_RES
        //The internal results dictionary so we can retrieve individual harmonic results
        internal Dictionary<int, ClsHarmBaseResult> ResDict = new Dictionary<int, ClsHarmBaseResult>();
        //Update a given harmonic with a result - overload added for when we can send in strings
        /// <summary>
        /// Typically only used internally. If required, you can update the result yourself by calling this function.
        /// </summary>
        /// <param name="n"> Harmonic in question. </param>
        /// <param name="smag"> String representation of result magnitude. </param>
        /// <param name="sdeg"> String representation of result phase angle. </param>
        internal void Update(int n, string smag, string sdeg) {
            double dmag = 0.0, ddeg = 0.0;
            double.TryParse(smag, out dmag);
            double.TryParse(sdeg, out ddeg);
            if (Math.Abs(dmag) > 1e+10)
                dmag = 0.0;
            if (Math.Abs(ddeg) > 1e+10)
                ddeg = 0.0;
            Update(n, dmag, ddeg);
        }
        //Update a given harmonic with a result
        /// <summary>
        ///  Typically only used internally. If required, you can update the result yourself by calling this function.
        /// </summary>
        /// <param name="n"> Harmonic in question. </param>
        /// <param name="mag"> Result magnitude. </param>
        /// <param name="deg"> Result phase angle. </param>
        internal void Update(int n, double mag, double deg) { 
            if(ResDict.ContainsKey(n))
            {
                ResDict[n].Update(mag,deg);
                return;
            }
            ResDict.Add(n,new ClsHarmBaseResult(mag,deg));
        }

        //Return a requested harmonic's requested property - mag,max,min
        /// <summary>
        /// Return harmg latest magnitude average. 
        /// </summary>
        /// <param name="HarmNum"> Harmonic number, in range 1-50 inclusive. </param>
        /// <returns> Magnitude of the harmonic requested, predicated by any averaging. </returns>
        internal double GetMag(int HarmNum) { return ResDict[HarmNum].MagAvg; }

        /// <summary>
        /// Return harmonic's latest phase angle average. 
        /// </summary>
        /// <param name="HarmNum"> Harmonic number, in range 1-50 inclusive. </param>
        /// <returns> Phase angle of the harmonic requested (in degrees), predicated by any averaging. </returns>
        public double GetDeg(int HarmNum) { return ResDict[HarmNum].DegAvg; }
        /// <summary>
        /// Get waveform based on harmonic magnitude and phase angle averages. 
        /// </summary>  
        /// <param name="dc"> DC component to add to waveform. </param>
        /// <returns> Float array containing the regenerated waveform. </returns>
        internal float[] GetWaveform(double dc) {
            int k=2;
            float[] pinArr = new float[NumSamples*2];
            float[] poutArr = new float[NumSamples*2];
            float[] outWaveform = new float[NumSamples];
            //Create array image of DFT for samples
            pinArr[0] = (float)dc;
            pinArr[1] = 0.0F;
            var maxHarm = ResDict.Count();
            if (maxHarm == 0)//No harmonic info was captured, so set waveform all to zero
            {
                for (k = 0; k < NumSamples; k++)
                    outWaveform[k] = 0.0F;
            }
            else
            {
                for (int i = ResDict.ElementAt(maxHarm-1).Key, j=1; j<=i; j++){//go to Nth harmonic
                    if (ResDict.ContainsKey(j))
                    {
                        pinArr[k++] = (float)ResDict[j].RealAvg;
                        pinArr[k++] = (float)ResDict[j].ImagAvg;
                    }
                    else
                    {
                        pinArr[k++] = 0.0F;
                        pinArr[k++] = 0.0F;
                    }
                }
                System.Runtime.InteropServices.Marshal.Copy(pinArr, 0, pin, pinArr.Length);
                fftwlib.fftwf.execute(fplan);
                System.Runtime.InteropServices.Marshal.Copy(pout, poutArr, 0, poutArr.Length);
                for (k = 0; k < NumSamples; k++)
                    outWaveform[k] = poutArr[k * 2 + 1] * 1.41421F + (float)dc;
            }
            return outWaveform;
        }
        /// <summary>
        /// Only the per-harmonic queues and min/max are reset; the base queue, Min and Max are left
        /// as they are.
        /// </summary>
        internal override void ClearAveraging()
        {
            foreach (KeyValuePair<int, ClsHarmBaseResult> factor in ResDict)
            {
                factor.Value.ClearAveraging();
            }
        }
        #endregion
    }
    /// <summary>
    /// A wrapper for holding individual harmonics, as well as maintaining max & min values.
    /// </summary>
    public class ClsHarmBaseResult{

        private double _MagAvg = 0.0;
        private double _DegAvg = 0.0;
        private double _RealAvg = 0.0;
        private double TotalReal = 0.0;
        private double _ImagAvg = 0.0;
        private double TotalImag = 0.0;

        internal double Mag { get; set; }
        internal double Rad { get; set; }

        public double MagMax { get; private set; }
        internal double RadMax { get; private set; }

        public double MagMin { get; private set; }
        internal double RadMin { get; private set; }

        private bool IsFirstResult = true;
        //We maintain queues separately for real and imag components
        //So we can still recalculate the magnitude and angle correctly
        public Queue<double> qReal = new Queue<double>();
        public Queue<double> qImag = new Queue<double>();

        /// <summary>
        /// Constructor for a harmonic result.
        /// </summary>
        /// <param name="mag">Magnitude of the harmonic.</param>
        /// <param name="deg">Phase angle of the harmonic in degrees.</param>
        public ClsHarmBaseResult(double mag, double deg)
        {
            ClearAveraging();
            Update(mag, deg);
        }
        //called internally to update the result
        public void Update(double mag, double deg)
        {
            Mag = mag;
            Deg = deg;
            //do max/min
            if (IsFirstResult)
            {
                MagMin = MagMax = mag;
                RadMin = RadMax = Rad;
                IsFirstResult = false;
            }
            else
            {
                MagMax = ((Mag > MagMax) ? Mag : MagMax);
                MagMin = ((Mag < MagMin) ? Mag : MagMin);
                RadMax = ((Rad > RadMax)? Rad : RadMax);
                RadMin = ((Rad < RadMin) ? Rad : RadMin);
            }
            DoAverage();
        }
        //calculate averaged real & imaginary values and derive mag & deg from them internally.
        //So we call this when look up the current average.
        /// <summary>
        /// Calculate averages for this harmonic (exclusive of Min and Max). Called during polling process.
        /// </summary>
        public void DoAverage()
      {
          if (ClsMeasUtils.AutoAveraging)
          {
              if ((Real > 1.05 * RealAvg) || (Real < 0.95 * RealAvg))//check for change of more than 5% and reset averaging
              {
                  ClearAveraging(false);
              }
          }
          RealAvg = ClsMeasUtils.CalcNewAverage(Real, qReal, ref TotalReal);
          ImagAvg = ClsMeasUtils.CalcNewAverage(Imag, qImag, ref TotalImag);
        }

        /// <summary>
        /// Phase Angle latest value.
        /// </summary>
        public double Deg
        {
            get { return Rad * (180.0 / Math.PI); }
            set { Rad = value * (Math.PI / 180.0); }
        }
        /// <summary>
        /// Maximum phase angle obtained.
        /// </summary>
        public double DegMax
        {
            get { return RadMax * (180.0 / Math.PI); }
        }
        /// <summary>
        /// Minimum phase angle obtained.
        /// </summary>
        public double DegMin
        {
            get { return RadMin * (180.0 / Math.PI); }
        }
        /// <summary>
        /// Latest value for harmonic's real component.
        /// </summary>
        public double Real
        {
            get { return Mag * Math.Cos(Rad); }
            set
            {
                // Setting Real keeps the current Imag, and setting Imag keeps the current Real, by
                // converting back to Mag and Rad.
                Mag = Math.Sqrt((value * value) + (Imag * Imag));
                Rad = Math.Atan2(Imag, value);
            }
        }
        /// <summary>
        /// Maximum value recorded.
        /// </summary>
        public double RealMax
        {
            get { return MagMax * Math.Cos(RadMax); }
        }
        /// <summary>
        /// Minimum value recorded.
        /// </summary>
        public double RealMin
        {
            get { return MagMin * Math.Cos(RadMin); }
        }

        /// <summary>
        /// Latest value for harmonic's imaginary component.
        /// </summary>
        public double Imag
        {
            get { return Mag * Math.Sin(Rad); }
            set
            {
                Mag = Math.Sqrt((value * value) + (Real * Real));
                Rad = Math.Atan2(value, Real);
            }
        }
        /// <summary>
        /// Average (latest) magnitude.
        /// </summary>
        public double MagAvg
        {
            //Setter should never be used, only getter so
            //we get it calculated from the Imag and Real values,
            //which should have been averaged.
            get { return Math.Sqrt((RealAvg * RealAvg) + (ImagAvg * ImagAvg)); }
            set 
            {
                _MagAvg = value; 
            }
        }
        /// <summary>
        /// Average (latest) phase angle.
        /// </summary>
        public double DegAvg
        {
            //Setter should never be used, only getter so
            //we get it calculated from the Imag and Real values,
            //which should have been averaged.
            get
            {
                // Returns 0 when the latest imaginary part is exactly 0, even if the averaged
                // parts give a nonzero angle.
                if (Imag == 0) return 0.0;
                    return (180.0 * Math.Atan2(_ImagAvg, _RealAvg) / Math.PI);
            }
            set
            {
                _DegAvg = value; 
            }
        }
        /// <summary>
        /// Average (latest) of real parts (scalars).
        /// </summary>
        public double RealAvg
        {
            get { return _RealAvg; }
            set 
            {
                _RealAvg = value; 
            }
        }
        /// <summary>
        /// Average (latest) of imaginary parts (scalars).
        /// </summary>
        public double ImagAvg
        {
            get { return _ImagAvg; }
            set 
            {
                _ImagAvg = value; 
            }
        }
        /// <summary>
        /// Pass false to restart the averaging while keeping the recorded extremes.
        /// </summary>
        internal void ClearAveraging(bool ResetMinMax = true)
        {
            qImag.Clear();
            qReal.Clear();
            TotalReal = 0.0;
            TotalImag = 0.0;
            if (ResetMinMax)
            {
                MagMax = MagMin = Mag;
                RadMax= RadMin = Rad;
            }
        }
    }
}
