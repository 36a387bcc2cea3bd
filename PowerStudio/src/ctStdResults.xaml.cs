/*
 * Holds one set of standard measurement results as nullable doubles, one property per quantity.
 * The class does nothing but store values: it has no validation, conversion or change
 * notification. A new instance marks every reading as not yet measured by setting it to NaN rather
 * than leaving it null.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace PowerStudio
{
    public class ctStdResults
    {
        /// <summary>
        /// All 48 properties are set to Double.NaN here, so HasValue is true on a fresh object. A
        /// missing reading must therefore be detected with double.IsNaN on the Value, not with a
        /// null check. A caller may still assign null, after which HasValue is false, so consumers
        /// may meet both forms of "no value".
        /// </summary>
        public ctStdResults()
        {
            Vrms = Double.NaN;
            Arms = Double.NaN;
            Watts = Double.NaN;
            VA = Double.NaN;
            PF = Double.NaN;
            Z = Double.NaN;
            R = Double.NaN;
            X = Double.NaN;
            Freq = Double.NaN;
            VAr = Double.NaN;
            Vpkp = Double.NaN;
            Vpkn = Double.NaN;
            Vpk = Double.NaN;
            Apk = Double.NaN;
            Apkp = Double.NaN;
            Apkn = Double.NaN;
            Vdc = Double.NaN;
            Adc = Double.NaN;
            Vcf = Double.NaN;
            Acf = Double.NaN;
            Vthd = Double.NaN;
            Athd = Double.NaN;
            Vdf = Double.NaN;
            Adf = Double.NaN;
            Vtif = Double.NaN;
            Atif = Double.NaN;
            Vrng = Double.NaN;
            Arng = Double.NaN;
            Hr = Double.NaN;
            VAHr = Double.NaN;
            AHr = Double.NaN;
            WHr = Double.NaN;
            VArHr = Double.NaN;
            Wav = Double.NaN;
            PFav = Double.NaN;
            CVAr = Double.NaN;
            VAHf = Double.NaN;
            VArHf = Double.NaN;
            Vf = Double.NaN;
            Wf = Double.NaN;
            Af = Double.NaN;
            VAf = Double.NaN;
            VArf = Double.NaN;
            PFf = Double.NaN;
            Vrmn = Double.NaN;
            Armn = Double.NaN;
            Armnf = Double.NaN;
            Vrmnf = Double.NaN;
        }








        /// <summary>
        /// Each property is a plain auto-property with no range check. NaN compares unequal to
        /// everything, itself included, so Vrms == Double.NaN is false even on an untouched
        /// instance.
        /// </summary>
        public double? Vrms { get; set; }

        public double? Arms { get; set; }

        public double? Watts { get; set; }

        public double? VA { get; set; }

        public double? PF { get; set; }

        public double? Z { get; set; }

        public double? R { get; set; }

        public double? X { get; set; }

        public double? Freq { get; set; }

        public double? VAr { get; set; }

        public double? Vpkp { get; set; }

        public double? Vpkn { get; set; }

        public double? Vpk { get; set; }

        public double? Apk { get; set; }

        public double? Apkp { get; set; }

        public double? Apkn { get; set; }

        public double? Vdc { get; set; }

        public double? Adc { get; set; }

        public double? Vcf { get; set; }

        public double? Acf { get; set; }

        public double? Vthd { get; set; }

        public double? Athd { get; set; }

        public double? Vdf { get; set; }

        public double? Adf { get; set; }

        public double? Vtif { get; set; }

        public double? Atif { get; set; }

        public double? Vrng { get; set; }

        public double? Arng { get; set; }

        public double? Hr { get; set; }

        public double? VAHr { get; set; }

        public double? AHr { get; set; }

        public double? WHr { get; set; }

        public double? VArHr { get; set; }

        public double? Wav { get; set; }

        public double? PFav { get; set; }

        public double? CVAr { get; set; }

        public double? VAHf { get; set; }

        public double? VArHf { get; set; }

        public double? Vf { get; set; }

        public double? Wf { get; set; }

        public double? Af { get; set; }

        public double? VAf { get; set; }

        public double? VArf { get; set; }

        public double? PFf { get; set; }

        public double? Vrmn { get; set; }

        public double? Armn { get; set; }

        public double? Armnf { get; set; }

        public double? Vrmnf { get; set; }
      
   

    }


 

}
