/*
 * Describes one measurement an instrument can be asked for: its command text, whether it blanks
 * volts or amps, its place in the reply, and whether it is averaged or computed. ClsMeasInfo
 * stores the command as given. ClsHarmMeasurement rebuilds it on every read from the instrument
 * type, Seq and Range, and returns an empty string when the type or command has no mapping.
 * DeepCopy and Equals are overridden so that copies stay independent and comparisons cover every
 * flag, and the harmonic class adds its own fields on top of the base checks.
 */
using System;

using PowerLink.Logger;

namespace PowerLink
{
    /// <summary>
    /// The instrument type field starts as PM1000, but the constructor overwrites it with the value
    /// passed in.
    /// </summary>
    public class ClsMeasInfo
    {
        //Accessors to command items
        //PA4000 only supports ACRMS and DCRMS as separate commands, but
        //reads these out as a single item.
        //PM6000 only supports ACDCRMS and VTHD/ITHD
        //PM3000 supports a comprehensive list
        //PM1000 also supports a comprehensive list
        
        //When we try and read PM4000 as if it were PM6000, we
        //get unusual result because we don't have a sensible response order.
        //Likewise when we try and read PA4000 as if PM1000.

        private InstrumentType _tInstrument = InstrumentType.PM1000; //default, override in derived class instances
        //Public properties
        public bool IsEnabled { get; set; }
        public bool IsVoltsBlanked { get; set; }
        public bool IsAmpsBlanked { get; set; }
        internal int ReturnOrder { get; set; }
        public bool IsComputed { get; set; }
        internal bool BlanksVolts { get; set; }
        internal bool BlanksAmps { get; set; }
        internal bool IsAveraged { get; set; }

        //For this to report correctly, the tInstrument should be set correctly
        public bool HasCommand
        {
            get
            {
                // True whenever the command is anything but the empty string; ClsHarmMeasurement's
                // getter returns empty for unmapped type and command pairs, so those report no
                // command.
                return CommCmd != "";
            }
        }
        internal InstrumentType tInstrument
        {
            get { return _tInstrument; }
            set { _tInstrument = value; }
        }

        /// <summary>
        /// Virtual so the harmonic subclass can build the command from its own fields; the base
        /// stores and returns the text unchanged.
        /// </summary>
        internal virtual string CommCmd { get; set; }   //just return the blank and let the derived classes make sensible commands as needed.
        public ClsMeasInfo(InstrumentType Inst, string sCmd, bool VBlanked, bool ABlanked, bool bIsAveraged = true, bool bIsComputed = false)
        {
            // Goes through the virtual setter; ClsHarmMeasurement's setter only writes the base
            // value, so this works before the subclass constructor body has run.
            CommCmd = sCmd;
            IsVoltsBlanked = VBlanked;
            IsAmpsBlanked = ABlanked ;
            IsComputed = bIsComputed;
            IsAveraged = bIsAveraged;
            tInstrument = Inst;
        }

        /// <summary>
        /// MemberwiseClone copies every field, including ReturnOrder, IsEnabled and the instrument
        /// type; only the command string is then replaced by a fresh copy.
        /// </summary>
        public virtual ClsMeasInfo DeepCopy()
        {
            ClsMeasInfo ret = (ClsMeasInfo)this.MemberwiseClone();
            ret.CommCmd = String.Copy(CommCmd);
            return ret;
        }
        public override bool Equals(object obj)
        {
            bool bRetVal = false;
            // Requires the exact same runtime type, so a ClsMeasInfo never equals a
            // ClsHarmMeasurement even when the shared fields match.
            if ((obj!=null) && (this.GetType() == obj.GetType()))
            {
                ClsMeasInfo other = (ClsMeasInfo)obj;
                bRetVal = (other._tInstrument == _tInstrument);
                bRetVal &= (other.BlanksAmps == BlanksAmps);
                bRetVal &= (other.BlanksVolts == BlanksVolts);
                // Reads CommCmd through the virtual getter, so for harmonic measurements the
                // composed command, including Seq and Range, takes part in the comparison.
                bRetVal &= (other.CommCmd == CommCmd);
                bRetVal &= (other.IsAmpsBlanked == IsAmpsBlanked);
                bRetVal &= (other.IsAveraged == IsAveraged);
                bRetVal &= (other.IsComputed == IsComputed);
                bRetVal &= (other.IsVoltsBlanked == IsVoltsBlanked);
                bRetVal &= (other.ReturnOrder == ReturnOrder);
                bRetVal &= (other.IsEnabled == IsEnabled);
            }
            return bRetVal;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Harmonic measurement whose command text depends on the instrument type and on Seq and Range,
    /// which are set after construction.
    /// </summary>
    internal class ClsHarmMeasurement : ClsMeasInfo
    {
        /// <summary>
        /// Copy of the constructor's instrument type, used to pick the command layout; the PM300
        /// check further down reads tInstrument.
        /// </summary>
        private InstrumentType InstrType;
        /// <summary>
        /// Always passes true for averaging, so harmonic results are averaged.
        /// </summary>
        internal ClsHarmMeasurement(InstrumentType Inst, string sCmd, bool VBlanked, bool ABlanked, bool bIsComputed = false): base(Inst, sCmd, VBlanked, ABlanked, true, bIsComputed)
        {
            InstrType = Inst;
        }
        internal int Seq { get; set; }
        internal int Range { get; set; }
        internal int Format { get; set; }
        internal override string CommCmd
        { //The format here is info:info:info:command.  Multiple commands can be in one string using ';' as a delimiter.
            get
            {
                // Stays empty for any instrument type or base command not matched below, which
                // makes HasCommand false.
                string sOut = "";
                switch (InstrType)
                {
                    case InstrumentType.PM1000:
                        {
                            switch (base.CommCmd)
                            {
                                case ":SEL:VHM":
                                    // Example: Seq 2 and Range 3 give ":HMX:VLT:SEQ 2/:HMX:VLT:RNG
                                    // 3/:HMX:VLT:FOR 0/:SEL:VHM", with the setup steps joined by
                                    // '/' ahead of the select command.
                                    sOut = String.Format(":HMX:VLT:SEQ {0}/",Seq);
                                    sOut += String.Format(":HMX:VLT:RNG {0}/",Range);
                                    sOut += String.Format(":HMX:VLT:FOR {0}/",0);
                                    sOut += base.CommCmd;
                                    break;
                                case ":SEL:AHM":
                                    sOut = String.Format(":HMX:AMP:SEQ {0}/",Seq);
                                    sOut += String.Format(":HMX:AMP:RNG {0}/",Range);
                                    sOut += String.Format(":HMX:AMP:FOR {0}/",0);
                                    sOut += base.CommCmd;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        }
                    // Same layout as the PM1000 case.
                    case InstrumentType.PA4000:
                    case InstrumentType.PA1000:
                        {
                            switch (base.CommCmd)
                            {
                                case ":SEL:VHM":
                                    sOut = String.Format(":HMX:VLT:SEQ {0}/", Seq);
                                    sOut += String.Format(":HMX:VLT:RNG {0}/", Range);
                                    sOut += String.Format(":HMX:VLT:FOR {0}/", 0);
                                    sOut += base.CommCmd;
                                    break;
                                case ":SEL:AHM":
                                    sOut = String.Format(":HMX:AMP:SEQ {0}/", Seq);
                                    sOut += String.Format(":HMX:AMP:RNG {0}/", Range);
                                    sOut += String.Format(":HMX:AMP:FOR {0}/", 0);
                                    sOut += base.CommCmd;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        }
                    case InstrumentType.PM3000:
                    case InstrumentType.PM300:
                        {
                            switch (base.CommCmd)
                            {
                                case ":SEL:VHM":
                                    // A single ALL command sets the range, followed by the
                                    // magnitude and angle selects; Range 3 on PM3000 yields
                                    // ":HMX:ALL 3;:SEL:VHM;:SEL:VHA", and PM300 appends
                                    // ";:SEL:SER".
                                    sOut = String.Format(":HMX:ALL {0};", Range);
                                    sOut += ":SEL:VHM;:SEL:VHA";
                                    if (tInstrument == InstrumentType.PM300)//PM300 require this in order to get the DC component - 3000 err's if we call this command
                                        sOut += ";:SEL:SER";
                                    break;
                                case ":SEL:AHM":
                                    sOut = String.Format(":HMX:ALL {0};", Range);
                                    sOut += ":SEL:AHM;:SEL:AHA";
                                    if (tInstrument == InstrumentType.PM300)// re above.
                                        sOut += ";:SEL:SER";
                                    break;
                                default:
                                    break;
                            }
                            break;
                        }
                    case InstrumentType.PM6000:
                        {
                            switch (base.CommCmd)
                            {
                                // PM6000 sends the select command alone, with no Seq or Range
                                // setup.
                                case ":SEL:VHM":
                                case ":SEL:AHM":
                                    sOut = base.CommCmd;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        }
                    default:
                        break;
                }
                return sOut;
            }
            // Stores the raw select command; the getter derives the full text from it on each
            // read, so changing Seq or Range later changes the command.
            set { base.CommCmd = value;}
        }
        public override ClsMeasInfo DeepCopy()
        {
            ClsHarmMeasurement ret = (ClsHarmMeasurement)this.MemberwiseClone();
            // Copies the raw base command rather than the composed getter output; writing the
            // composed text back would leave a base value that matches no case, so the copy would
            // report an empty command.
            ret.CommCmd = String.Copy(base.CommCmd);
            return ret;
        }

        public override bool Equals(object obj)
        {
            bool bRetVal = false;
            if ((obj != null) && (this.GetType() == obj.GetType()))
            {
                ClsHarmMeasurement other = (ClsHarmMeasurement)obj;
                // The base comparison covers the shared flags and the composed command; Format,
                // Range and Seq are checked here as well.
                bRetVal = base.Equals((ClsMeasInfo)obj);
                bRetVal &= (other.Format == Format);
                bRetVal &= (other.Range == Range);
                bRetVal &= (other.Seq == Seq);
            }
            return bRetVal;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
