/*
 * Holds measurement display settings. Setting SigFig also parses it into nSigFigs and rebuilds
 * three report format masks. Until SigFig is assigned, nSigFigs is 5 but the masks stay empty
 * strings, because neither the field initialisers nor the constructor build them.
 */
using PowerStudio.Logger;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace PowerStudio.UserData
{
    public class ClsMeasConfig
    {
        #region Members
        private string _SigFig = "5";
        private int _nSigFigs = 5;
        private bool _ZeroBlanking = true;
        private int _TmeBufferSize = 1;
        private int _AveragingValue = 0;
        public string[] SigFigMask = { "", "", "" };
        #endregion

        #region Properties
        /// <summary>
        /// 
        /// Significant figures
        /// 
        /// </summary>
        public string SigFig
        {
            get
            {
                return _SigFig;
            }
            set
            {
                // _SigFig is stored before parsing. A string that Convert.ToInt32 rejects
                // therefore throws with _SigFig already changed, while nSigFigs and the masks
                // still hold values from the previous setting.
                _SigFig = value;
                // Change the significant figures
                _nSigFigs = Convert.ToInt32(value);
                // Create the sig fig mask for use in reports
                StringBuilder mask = new StringBuilder(10);
                mask.Append("{0:0.00");
                // Adds one zero for each figure beyond three. SigFig "5" gives "{0:0.0000e+00}",
                // and 3 or less keeps "{0:0.00e+00}".
                for (int i = 3, j = Convert.ToInt32(SigFig); i < j; i++)
                {
                    mask.Append("0");
                }
                SigFigMask[0] = mask.ToString() + "e+00}";
                // Each Replace swaps the only ".0" for "0.", moving the decimal point one place
                // right while keeping the digit count. For five figures, mask 1 is
                // "{0:00.000e+00}" and mask 2 is "{0:000.00e+00}".
                SigFigMask[1] = SigFigMask[0].Replace(".0", "0.");
                SigFigMask[2] = SigFigMask[1].Replace(".0", "0.");
            }
        }

        /// <summary>
        /// 
        /// Zero Blanking
        /// 
        /// </summary>
        public bool ZeroBlanking
        {
            get { return _ZeroBlanking; }
            set { _ZeroBlanking = value; }
        }

        /// <summary>
        /// 
        /// Averaging
        /// 
        /// </summary>
        public int AveragingValue
        {
            get { return _AveragingValue; }
            set { _AveragingValue = value; }
        }

        /// <summary>
        /// 
        /// Time Buffer Size
        /// 
        /// </summary>
        public int TmeBufferSize
        {
            get { return _TmeBufferSize; }
            set { _TmeBufferSize = value; }
        }

        /// <summary>
        /// 
        /// Number of significant figures
        /// 
        /// </summary>
        public int nSigFigs
        {
            get { return _nSigFigs; }
        }
        #endregion

        public ClsMeasConfig()
        { }


    }
}
