/*
 * Builds the instrument command for a distortion measurement: when the base command selects
 * voltage or current DF or TIF, a reference-setting command using Ref and ending in "/" is put in
 * front of it.
 */
using System;

namespace PowerLink
{
    public class ClsDisMeasurement : ClsMeasInfo
    {
        public Int32 Ref { get; set; }

        public ClsDisMeasurement(InstrumentType Inst, String sCmd,
                                    Boolean VBlanked, Boolean ABlanked, Boolean bIsComputed = false)
            : base(Inst, sCmd, VBlanked, ABlanked, true, bIsComputed)
        {
        }

        internal override String CommCmd
        {
            get
            {
                String cmd = "";
                // Other base commands get no prefix; for example, ":SEL:VDF" with Ref 3 yields
                // ":HMX:VLT:DF:REF 3/:SEL:VDF".
                switch (base.CommCmd)
                {
                    case ":SEL:VDF":
                        cmd += String.Format(":HMX:VLT:DF:REF {0}/", Ref);
                        break;
                    case ":SEL:ADF":
                        cmd += String.Format(":HMX:AMP:DF:REF {0}/", Ref);
                        break;
                    case ":SEL:VTIF":
                        cmd += String.Format(":HMX:VLT:TIF:REF {0}/", Ref);
                        break;
                    case ":SEL:ATIF":
                        cmd += String.Format(":HMX:AMP:TIF:REF {0}/", Ref);
                        break;
                }

                cmd += base.CommCmd;
                return cmd;
            }
            set
            {
                // Only the unprefixed command is stored, so each read rebuilds the prefix from the
                // current Ref and never doubles it.
                base.CommCmd = value;
            }
        }
    }
}
