/*
 * A set of measurement selections, 47 on/off flags and 14 int options, that can be copied and
 * checked for equality. The full constructor takes every value by position, Clone rebuilds a copy
 * by passing each property back through that constructor, and CompareTo reports only whether two
 * instances match on all of them. Since all values are bool or int, a clone shares no state with
 * its original. A property added here must be added to the constructor, to Clone and to CompareTo,
 * or Clone will drop it and CompareTo will ignore it.
 */
using System;
using System.Windows;

namespace PowerStudio.UserData
{
    public class ClsMeasureSetting:ICloneable, IComparable 
    {
        public bool Vrms{ get; set; }
        public bool Arms { get; set; }
        public bool Watts { get; set; }
        public bool VA { get; set; }
        public bool VAr { get; set; }
        public bool Freq { get; set; }
        public bool PF { get; set; }
        public bool Vpkp { get; set; }
        public bool Vpkn { get; set; }
        public bool Apkp { get; set; }
        public bool Apkn { get; set; }
        public bool Vpk { get; set; }
        public bool Apk { get; set; }
        public bool Vdc { get; set; }
        public bool Adc { get; set; }
        public bool Vcf { get; set; }
        public bool Acf { get; set; }
        public bool Z { get; set; }
        public bool R { get; set; }
        public bool X { get; set; }
        public bool VThd { get; set; }
        public bool AThd { get; set; }
        public int ThdSeq { get; set; }
        public int ThdRange { get; set; }
        public int ThdRef { get; set; }
        public int ThdDc { get; set; }
        public bool Vdf { get; set; }
        public bool Adf { get; set; }
        public int DfRef { get; set; }
        public bool Vrmn { get; set; }
        public bool Armn { get; set; }
        public bool Vf { get; set; }
        public bool Af { get; set; }
        public bool Wf { get; set; }
        public bool VAf { get; set; }
        public bool VArf { get; set; }
        public bool PFf { get; set; }
        public bool Vrmnf { get; set; }
        public bool Armnf { get; set; }
        public bool Hr { get; set; }
        public bool WHr { get; set; }
        public bool VAHr { get; set; }
        public bool VArHr { get; set; }
        public bool AHr { get; set; }
        public bool Wav { get; set; }
        public bool PFav { get; set; }
        public bool CVAr { get; set; }
        public bool VAHf { get; set; }
        public bool VArHf { get; set; }
        public bool VoltHarm { get; set; }
        public int VoltSeq { get; set; }
        public int VoltRange { get; set; }
        public int VoltFormat { get; set; }
        public bool AmpHarm { get; set; }
        public int AmpSeq {  get; set; }
        public int AmpRange { get; set; }
        public int AmpFormat { get; set; }
        public bool WattHarm {  get; set; }
        public int WattSeq { get; set; }
        public int WattRange { get; set; }
        public int WattFormat { get; set; }
        /// <summary>
        /// Leaves every flag false and every int option 0.
        /// </summary>
        public ClsMeasureSetting()
        {
        }
        /// <summary>
        /// Parameters are positional and mostly bool, so two swapped arguments still compile; watt
        /// arguments come before amp ones here while the properties list amp first, and z, r, x
        /// follow acf.
        /// </summary>
        public ClsMeasureSetting(bool vrms, bool arms, bool watts, bool va, bool vAr, bool freq, bool pf,
            bool vpkp, bool vpkn, bool apkp, bool apkn, bool vpk, bool apk, bool vdc, bool adc, bool vcf, bool acf, bool z, bool r, bool x,
            bool vthd, bool athd, int thdSeq, int thdRange, int thdRef, int thdDc, bool vdf, bool adf, int dfref, bool vrmn, bool armn,
            bool vf, bool af, bool wf, bool vaf, bool varf, bool pff, bool vrmnf, bool armnf,
            bool hr, bool whr, bool vahr, bool varhr, bool ahr, bool wav, bool pfav, bool cvar, bool vahf, bool varhf,
            bool voltHarm, int voltSeq, int voltRange, int voltFormat, bool wattHarm, int wattSeq, int wattRange, int wattFormat,
            bool ampHarm, int ampSeq, int ampRange, int ampFormat)
        {
            Vrms = vrms;
            Arms = arms;
            Watts = watts;
            VA = va;
            VAr = vAr;
            Freq = freq;
            PF = pf;
            Z = z;
            R = r;
            X = x;
            Vpkp = vpkp;
            Vpkn = vpkn;
            Apkp = apkp;
            Apkn = apkn;
            Vpk = vpk;
            Apk = apk;
            Vdc = vdc;
            Adc = adc;
            Vcf = vcf;
            Acf = acf;
            Vdf = vdf;
            Adf = adf;
            DfRef = dfref;
            VThd = vthd;
            AThd = athd;
            ThdSeq = thdSeq;
            ThdRange = thdRange;
            ThdRef = thdRef;
            ThdDc = thdDc;
            Vrmn = vrmn;
            Armn = armn;
            Vf = vf;
            Af = af;
            Wf = wf;
            VAf = vaf;
            VArf = varf;
            PFf = pff;
            Vrmnf = vrmnf;
            Armnf = armnf;
            Hr = hr;
            WHr = whr;
            VAHr = vahr;
            VArHr = varhr;
            AHr = ahr;
            Wav = wav;
            PFav = pfav;
            CVAr = cvar;
            VAHf = vahf;
            VArHf = varhf;
            VoltHarm = voltHarm;
            VoltSeq = voltSeq;
            VoltRange = voltRange;
            VoltFormat = voltFormat;
            WattHarm = wattHarm;
            WattSeq = wattSeq;
            WattRange = wattRange;
            WattFormat = wattFormat;
            AmpHarm = ampHarm;
            AmpSeq = ampSeq;
            AmpRange = ampRange;
            AmpFormat = ampFormat;
        }

        public object Clone()
        {
            // Arguments follow the constructor's parameter order, not the property declaration
            // order.
            return new ClsMeasureSetting(Vrms, Arms, Watts, VA, VAr,Freq,PF, Vpkp, Vpkn, Apkp, Apkn, Vpk, Apk, Vdc, Adc, Vcf, Acf, Z, R, X,
            VThd, AThd, ThdSeq, ThdRange, ThdRef, ThdDc,
            Vdf, Adf,DfRef,   Vrmn, Armn, Vf, Af, Wf, 
            VAf, VArf, PFf, Vrmnf, Armnf, 
            Hr, WHr, VAHr, VArHr, AHr, Wav, PFav, 
            CVAr, VAHf, VArHf, VoltHarm, VoltSeq,VoltRange, VoltFormat,
            WattHarm, WattSeq, WattRange, WattFormat, AmpHarm, AmpSeq, AmpRange, AmpFormat);
        }
        /// <summary>
        /// Only equality is expressed: 0 when all 61 properties match, otherwise 1, never a
        /// negative value; null gives 1, and an object of another type becomes null through as and
        /// then throws NullReferenceException at the first comparison.
        /// </summary>
        public int CompareTo(object obj)
        {
            int res = 1;
            if (obj != null)
            {
                ClsMeasureSetting t = obj as ClsMeasureSetting;
                // A clone compared with its original returns 0; change only ThdRange on one of
                // them and the result is 1.
                if (this.Vrms == t.Vrms && this.Arms == t.Arms && this.Watts == t.Watts && this.VA == t.VA && this.VAr == t.VAr && this.Freq == t.Freq && this.PF == t.PF
                    && this.Vpkp == t.Vpkp && this.Vpkn == t.Vpkn && this.Apkp == t.Apkp && this.Apkn == t.Apkn && this.Vpk == t.Vpk && this.Apk == t.Apk
                    && this.Vdc == t.Vdc && this.Adc == t.Adc && this.Vcf == t.Vcf && this.Acf == t.Acf && this.Z == t.Z
                     && this.R == t.R && this.X == t.X && this.VThd == t.VThd && this.AThd == t.AThd
                    && this.ThdSeq == t.ThdSeq && this.ThdRange == t.ThdRange && this.ThdRef == t.ThdRef && this.ThdDc == t.ThdDc
                    && this.Vdf == t.Vdf && this.Adf == t.Adf && this.DfRef == t.DfRef && this.Vrmn == t.Vrmn && this.Armn == t.Armn
                    && this.Vf == t.Vf && this.Af == t.Af && this.Wf == t.Wf && this.VAf == t.VAf && this.VArf == t.VArf && this.PFf == t.PFf && this.Vrmnf == t.Vrmnf && this.Armnf == t.Armnf
                    && this.Hr == t.Hr && this.WHr == t.WHr && this.VAHr == t.VAHr && this.VArHr == t.VArHr && this.AHr == t.AHr && this.Wav == t.Wav && this.PFav == t.PFav
                    && this.CVAr == t.CVAr && this.VAHf == t.VAHf && this.VArHf == t.VArHf
                    && this.VoltHarm == t.VoltHarm && this.VoltSeq == t.VoltSeq && this.VoltRange == t.VoltRange && this.VoltFormat == t.VoltFormat
                    && this.WattHarm == t.WattHarm && this.WattSeq == t.WattSeq && this.WattRange == t.WattRange && this.WattFormat == t.WattFormat
                    && this.AmpHarm == t.AmpHarm && this.AmpSeq == t.AmpSeq && this.AmpRange == t.AmpRange && this.AmpFormat == t.AmpFormat)res =0;
            }
            return res;
        }
    }
    
}
