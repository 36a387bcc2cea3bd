/*
 * Pairs an Id and a ctHarmonics value with a MeasResult; the constructor creates Harmonics, so a
 * new instance starts with one.
 */
using System;

namespace PowerStudio
{
    public class VoltHarms
    {
        public VoltHarms()
        {
            Harmonics = new ctHarmonics();
        }

        #region Public properties

        public Int64 Id { get; set; }

        public ctHarmonics Harmonics { get; set; }

        public virtual MeasResult MeasResult { get; set; }

        #endregion
    }
}
