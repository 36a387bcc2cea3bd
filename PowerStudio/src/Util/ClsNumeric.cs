using System;
using PowerStudio.UserData;
using PowerStudio.Logger;

namespace PowerStudio.Util
{
    /// <summary>
    /// This class contains methods which relate to mathematical operations.
    /// </summary>
    public static class ClsNumeric
    {
        /// <summary>
        /// Round to 3 significant figure. So
        /// 123450 = 1.23e5
        /// .00012345 = 1.23e-4
        /// </summary>
        /// <param name="d">Number to format</param>
        /// <returns>Number as a string rounded to 3 significant figures.</returns>
        public static String ThreeSigFig(Double d)
        {
            // Format the number in exponent notation with 2 decimal places.
            string s = string.Format("{0:0.00E+00}", d);

            // Convert it back to double
            double r = Convert.ToDouble(s);

            // If the number is less the 0.01 or greater or equal to 10000 then leave it as an exponent.
            // Else convert it back to number form (12dp is max allowed, else an exception is
            // thrown).
            if (r >= 0.01 && r < 10000)
                s = r.ToString();
            // Values below 0.01, including every negative value, and values from 10000 up keep the
            // E form, e.g. 123450 gives "1.23E+05". Values inside the range are parsed back and
            // printed plainly, e.g. 12.34 gives "12.3".
            return s;
        }

        /// <summary>
        /// Round to five significant figures and then format the result with
        /// the standard .Net "N" number format, using the given number of
        /// decimal places. Numbers less than 0.01 or greater or equal to 10000
        /// are left in exponent notation.
        /// 
        /// If you want the result to be transformed into signficant figure and forced to
        /// follow standard engineering formatting, then use the SigFigMask property for
        /// SettingData.MeasConfig, to determine the number of decimal places.
        /// </summary>
        /// <param name="d">Number to format</param>
        /// <param name="decimalPlaces">Number of decimal places e.g. 3, 0, etc.</param>
        /// <returns>Formatted number</returns>
        public static String FiveSigFig(Double d, String decimalPlaces)
        {
            // Format the number with 5 significant figures
            String s = String.Format("{0:0.0000e+00}", d);

            // Convert the number to a double
            double r = Convert.ToDouble(s);

            // Convert to a string
            // If the number is less the 0.01 or greater or equal to 10000 then leave it as an exponent.
            // Else convert it back to number form (12dp is max allowed, else an exception is thrown).
            if (r >= 0.01 && r < 10000)
                s = r.ToString(String.Format("N{0}", decimalPlaces)); // "N4" etc.

            // Return the formatted number.
            return s;
        }

        /// <summary>
        /// Round the number to have the specified number of sginifcant figures.
        /// </summary>
        /// <param name="value">A floating point number to round.</param>
        /// <param name="sigFigures">Specify a number to be the decimal point to round to.</param>
        /// <returns>A floating point number rounded to the specified significant figures.</returns>
        public static double RoundToSigFigs(this double value, int sigFigures)
        {
            int roundingPosition;

            // The rounding position is only needed by the three-argument overload and is dropped
            // here.
            return RoundToSigFigs(value, sigFigures, out roundingPosition);
        }

        /// <summary>
        /// Round the number to have the specified number of sginifcant figures.
        /// </summary>
        /// <param name="value">A floating point number to round.</param>
        /// <param name="sigFigures">Specify a number to be the decimal point to round to.</param>
        /// <param name="roundingPosition">Returns the decimal places the number was rounded by, for rounding to the specified significant figures.</param>
        /// <returns>A floating point number rounded to the specified significant figures.</returns>
        public static double RoundToSigFigs(double value, int sigFigures, out int roundingPosition)
        {
            // The out value must be set before any early return, so it starts at 0 for zero, NaN
            // and the infinities.
            roundingPosition = 0;

            // If the number is 0 then round to 0.
            if (value == 0)
                return value;

            // To prevent a system.mathoverflowexception from occurring
            // return NaN and infinities unchanged.
            if (double.IsNaN(value))
                return double.NaN;

            if (double.IsPositiveInfinity(value))
                return double.PositiveInfinity;

            if (double.IsNegativeInfinity(value))
                return double.NegativeInfinity;

            // Compatibility test as Math.Round only works but a max of 15 dp.
            if (sigFigures < 1 || sigFigures > 14)
                throw new ArgumentOutOfRangeException("sigFigures", value, "The sigFigures argument must be between 0 and 15 exclusive.");

            // This is the magic expression which works out the value required to round
            // e.g. to 3 s.f.
            //  value     log10     floor     rp
            //  1234      3.09      3         -1       Signifcant figs is dp above.
            //  0.1234    -.908     -1        3        Required significant figs to 3 s.f.
            roundingPosition = sigFigures - 1 - (int)Math.Floor(Math.Log10(Math.Abs(value)));

            // If the rounding position is between the required range, then use Math.Round
            if (roundingPosition >= 0 && roundingPosition < 15)
                return Math.Round(value, roundingPosition, MidpointRounding.AwayFromZero);
            else // Otherwise, need a our algorithm to round it, as Math.Round does not support this rounding position.
            {
                // This branch covers large values, where the position is negative, and very small
                // values, where it is 15 or more. The value is scaled into [0.1, 1), rounded to
                // sigFigures decimals, then scaled back. For example, 123456789 to 3 s.f. gives a
                // position of 3 - 1 - 8 = -6, p = 1e9, 0.123456789 rounds to 0.123, and the result
                // is 123000000.
                double p = Math.Pow(10, Math.Ceiling(Math.Log10(Math.Abs(value))));
                return Math.Round(value / p, sigFigures, MidpointRounding.AwayFromZero) * p;
            }
        }

        /// <summary>
        /// This funciton takes the value and returns a string popertised to the right SIunit.
        /// The number of significant figures are calculated from ClsSetting data. The format
        /// of a value can be specified in SigFigMask.
        /// </summary>
        /// <param name="d">Number to format</param>
        /// <returns>Formatted number as a string.</returns>
        public static String EngNotation(ref double d)
        {
            String st = "";
            try
            {
                if (d != 0)
                {
                    // d is passed by ref, so the caller's variable is replaced with the rounded
                    // value, not only formatted.
                    d = RoundToSigFigs(d, ClsSettingData.MeasConfig.nSigFigs);
                    double indx = Math.Log10(Math.Abs(d));

                    int exp = Convert.ToInt32(Math.Floor(indx));
                    // C# % keeps the sign of the dividend, so negative exponents give -1 or -2 and
                    // are shifted into 0..2. For example, 0.047 has exponent -2, -2 % 3 = -2, and
                    // that becomes mask 1. 47000 has exponent 4 and uses mask 1.
                    int nindx = exp % 3;
                    if (nindx < 0)
                        nindx = 3 + nindx;

                    st = String.Format(ClsSettingData.MeasConfig.SigFigMask[nindx], d);
                }
                else
                {
                    // Zero has no logarithm, so it always uses the first mask.
                    st = String.Format(ClsSettingData.MeasConfig.SigFigMask[0], d);
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a mask index out of range or a bad format string, is
                // logged as a warning. st is then returned as it stood before the failing step.
                ClsLogger.Error("EngNotation", "EngNotation ", e.Message, ClsLogger.Levels.WARN);

            }
            return st;
        }
    }
}
