using System.Windows;
using Microsoft.Win32;
using System.Windows.Input;

namespace PowerStudio
{
    public class AmpHarms
    {


        /// <summary>
        /// Harmonics is created here, so it is not null on a new instance.
        /// </summary>
        public AmpHarms()
        {
            this.Harmonics = new ctHarmonics();
        }

        /// <summary>
        /// Primary Key
        /// </summary>
        public long Id
        {
            get;
            set;
        }


        public ctHarmonics Harmonics
        {
            get;
            set;
        }


        /// <summary>
        /// The MeasResult used to capture this harmonics
        /// </summary>
        public virtual MeasResult MeasResult
        {
            get;
            set;
        }

    }


}
