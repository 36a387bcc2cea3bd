using System;

namespace PowerStudio
{
    /// <summary>
    /// One harmonic order's magnitude and phase. Both are null until a reading stores them.
    /// </summary>
    public class ctHarmonic
    {
        public Nullable<double> Magnitude { get; set; }
        public Nullable<double> Phase { get; set; }
    }
}
