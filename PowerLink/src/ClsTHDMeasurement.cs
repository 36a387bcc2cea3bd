using System;

namespace PowerLink
{
    public class ClsTHDMeasurement : ClsMeasInfo
    {
        /// <summary>
        /// Defaults: Seq 0, Range 7, DC excluded (0), Ref 1.
        /// </summary>
        public ClsTHDMeasurement(InstrumentType Inst, string sCmd, bool VBlanked, bool ABlanked, bool bIsComputed=false)
            : base(Inst, sCmd, VBlanked, ABlanked,true,bIsComputed)
        {
            Seq = 0;
            Range = 7;
            DCIncluded = 0;
            Ref = 1;
        }

        public int Seq { get; set; }
        public int Range { get; set; }
        public int DCIncluded { get; set; }
        public int Ref { get; set; }


        /// <summary>
        /// For PM6000 no prefix is added, so the command is only the selection. WriteConfig sets up
        /// harmonics for THD separately. For the other instrument types, setup commands are placed
        /// before the stored command. Unlisted types get no prefix.
        /// </summary>
        internal override String CommCmd
        {
            get
            {
                string cmd = "";
                string strStart = "";

                switch (base.CommCmd)
                {
                    case ":SEL:VTHD":
                        if (tInstrument != InstrumentType.PM6000)
                        {

                            // The formula is always sent as 0.
                            strStart = string.Format(":HMX:VLT:THD:FML {0}/", 0) //Not yet public because "DnL" has only one THD formula
                                     + string.Format(":HMX:VLT:THD:SEQ {0}/", Seq)
                                     + string.Format(":HMX:VLT:THD:RNG {0}/", Range)
                                     + string.Format(":HMX:VLT:THD:NZ {0}/", DCIncluded)
                                     + string.Format(":HMX:VLT:THD:REF {0}/", Ref);
                        }
                        break;
                    case ":SEL:ATHD":
                        if (tInstrument != InstrumentType.PM6000)
                        {

                            strStart = string.Format(":HMX:AMP:THD:FML {0}/", 0) //Not yet public because "DnL" has only one THD formula
                                     + string.Format(":HMX:AMP:THD:SEQ {0}/", Seq)
                                     + string.Format(":HMX:AMP:THD:RNG {0}/", Range)
                                     + string.Format(":HMX:AMP:THD:NZ {0}/", DCIncluded)
                                     + string.Format(":HMX:AMP:THD:REF {0}/", Ref);
                        }
                        break;
                    default:
                        switch (tInstrument)
                        {
                            case InstrumentType.PM3000:
                                strStart = string.Format(":CFG 16, {0};", 1) //DC and Nonzero components
                                + string.Format(":CFG 19, {0};", DCIncluded)
                                + string.Format(":CFG 135, {0};", Seq)
                                + string.Format(":CFG 136, {0};", Range);
                                break;
                            case InstrumentType.PM300:
                                strStart = string.Format(":CFG 41, {0};", 1) //DC and Nonzero components
                                + string.Format(":CFG 40, {0};", 1)
                                + string.Format(":CFG 27, {0};", DCIncluded);
                                break;
                            case InstrumentType.PM1000:
                            case InstrumentType.PA1000:
                                strStart = string.Format(":HMX:THD:FML {0}/", 0) //Not yet public because "DnL" has only one THD formula
                                         + string.Format(":HMX:THD:SEQ {0}/", Seq)
                                         + string.Format(":HMX:THD:RNG {0}/", Range)
                                         + string.Format(":HMX:THD:HZ {0}/", DCIncluded)
                                         + string.Format(":HMX:THD:DC {0}/", Ref);
                                break;
                        }
                        break;
                }

                cmd = strStart + base.CommCmd;

                return cmd;
            }
            set
            {
                base.CommCmd = value;
            }
        }



        public override ClsMeasInfo DeepCopy()
        {
            // MemberwiseClone already copies Seq, Range, DCIncluded and Ref. Only the command
            // string is replaced with a new instance.
            ClsTHDMeasurement thdCopy = (ClsTHDMeasurement)this.MemberwiseClone();//this does a shallow copy which is not good enough to deep copy refernce type objects
            //shallow copy does copy reference to string type - need to make a deep copy by making a new strinng instance
            thdCopy.CommCmd = string.Copy(base.CommCmd); //need to re-attach new cmd-string instance
            return thdCopy;
        }

        public override bool Equals(object obj)
        {
            bool bret = false;

            //ensure same type in case classes are inherited 
            if (obj != null && this.GetType() == obj.GetType())
            {
                ClsTHDMeasurement grp = (ClsTHDMeasurement)obj;

                //base class memb;ers
                bret = base.Equals((ClsMeasInfo)obj);// match0 is base.Equals= True

                //equality in this class
                bret = bret && (grp.DCIncluded == this.DCIncluded);
                bret = bret && (grp.Range == this.Range);
                bret = bret && (grp.Ref == this.Ref);
                bret = bret && (grp.Seq == this.Seq);

            }

            return (bret);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
