/*
 * Holds what is known about one connected instrument: the raw identity reply, plus the name,
 * serial number and firmware parsed from it, the communications resource and connection kind, and
 * the instrument type. Constructing from an identity string parses it and maps the name to a type,
 * while constructing from a type sets only the type. StoreCommsResource must be called separately
 * to fill in the connection name and the TCP and serial flags. Static helpers map model names to
 * types and to a maker string.
 */
using System;
using NationalInstruments.VisaNS;
using System.Text.RegularExpressions;

namespace PowerLink
{
    public class ClsPMIdentity
    {
        /// <summary>
        /// Stays NONE unless it is set by the type constructor or by a recognised name in the
        /// identity string; it has no setter.
        /// </summary>
        InstrumentType _PMType = InstrumentType.NONE;
        string _FirmwareVer = "";
        string _ConnectionName = "";
        string _InstrumentName = "";
        public string SerialNum { get; set; }
        public string IdentityString { get; set; }
        public string Terminator { get; set; }
        /// <summary>
        /// Set only from outside; StoreCommsResource does not change it, even in its virtual
        /// connection case.
        /// </summary>
        public bool IsVirtual { get; set; }
        public bool IsTCP { get; private set; }
        public bool IsSerial { get; private set; }

        public InstrumentType PMType
        {
            get { return _PMType; }
        }
        public string FirmwareVer
        {
            get { return _FirmwareVer; }
            set { _FirmwareVer = value; }
        }

        /// <summary>
        /// returns the first valid numeric portion if the firmware string as a float
        /// - removing any leading whitespace
        /// e.g. "V2.14 Aug 29 2012 17:42:26" => 2.14f.
        /// e.g. this might be needed for fully automatic "Output Current & Ch Wiring Query" of selected voltage channel
        /// </summary>
        public float FirmwareVerFloat
        {
            get
            {
                return ExtractFirstNumber(_FirmwareVer);
            }
        }
       
        public string CommsResource { get; set; }
        public string ConnectionName
        {
            get { return _ConnectionName; }
            set { _ConnectionName = value; }
        }
        public string InstrumentName
        {
            get { return _InstrumentName; }
            set { _InstrumentName = value; }
        }
        public ClsFittedChannels FittedChannels = new ClsFittedChannels();

        public ClsPMIdentity(String idn)
        {
            StoreIDN(idn);
        }
        /// <summary>
        /// Leaves the name, firmware and connection name empty, and SerialNum and IdentityString
        /// null.
        /// </summary>
        public ClsPMIdentity(InstrumentType instrType)
        {
            _PMType = instrType;
        }



        public void StoreCommsResource(string sResource, HardwareInterfaceType type)
        {
            CommsResource = sResource;
            ConnectionName = "";
            switch (type)
            {
                case HardwareInterfaceType.Usb:
                    ConnectionName = "USB";
                    IsTCP = false;
                    IsSerial = false;
                    break;
                case HardwareInterfaceType.Gpib:
                    ConnectionName = "GPIB";
                    IsTCP = false;
                    IsSerial = false;
                    break;
                case HardwareInterfaceType.Serial:
                    ConnectionName = "SERIAL";
                    IsTCP = false;
                    IsSerial = true;
                    break;
                case HardwareInterfaceType.Tcpip:
                    ConnectionName = "TCP/IP";
                    IsTCP = true;
                    IsSerial = false;
                    break;
                // Any interface type not listed above is reported as VIRTUAL, with both flags
                // false.
                default:
                    ConnectionName = "VIRTUAL";
                    IsTCP = false;
                    IsSerial = false;
                    break;
            }
        }
        void StoreIDN(String sIDN)
        {
            // The raw reply is kept before spaces and line endings are stripped.
            IdentityString = sIDN;
            // Removes every space, so a firmware field such as "V2.14 Aug" becomes "V2.14Aug";
            // ExtractFirstNumber still finds the leading number.
            sIDN =sIDN.Replace(" ", String.Empty);
            char[] trimchars = { '\r', '\n' };
            sIDN = sIDN.TrimEnd(trimchars);
            // Example: "X,PM1000+,123,V1.2" splits into four fields, giving name PM1000+, serial
            // 123 and firmware V1.2; with fewer than four fields the name stays empty and the type
            // resolves to NONE.
            string[] aIDn = sIDN.Split(',');
            if (aIDn.Length >= 4)
            {
                InstrumentName = aIDn[1];
                SerialNum = aIDn[2];
                _FirmwareVer = aIDn[3];
            }
            //Save instrument type too
            this._PMType = InstrTypeFromName(this.InstrumentName);
        }

        private float ExtractFirstNumber(string s)
        {
            //Normally should just be able to do float.Parse,
            //but if the string has a leading space or some other letters we end up with a mess
            //We only want the first proper number
            float fRetVal = 0.0f;
            // The pattern takes the first run of digits, with an optional decimal point and the
            // digits after it; string.Join over the match yields its text, which is empty when
            // nothing matched.
            string sNoWhiteSpace = string.Join(null, Regex.Match(s, @"\d{1}\d*(\.|)\d*"));
            // A failed parse leaves 0, so a firmware string without digits reports 0.
            float.TryParse(sNoWhiteSpace, out fRetVal);
            // Values above 100 are scaled down, so "V214" reads as 214 and returns 2.14.
            if (fRetVal > 100f)
                fRetVal /= 100f;
            
            return fRetVal;
       }
        public static InstrumentType InstrTypeFromName(string name)
        {
            InstrumentType tRetVal = InstrumentType.NONE;
            // Matching is exact and case-sensitive; some names map to a shared type, such as
            // PM2020 with PA1000 and PM4000 with PA4000.
            switch (name)
            {
                case "PM1000+":
                    tRetVal = InstrumentType.PM1000;
                    break;
                case "PA1000":
                case "PM2020":
                    tRetVal = InstrumentType.PA1000;
                    break;
                case "PA4000":
                case "PM4000":
                    tRetVal = InstrumentType.PA4000;
                    break;
                case "PM6000":
                    tRetVal = InstrumentType.PM6000;
                    break;
                case "PM3000A":
                    tRetVal = InstrumentType.PM3000;
                    break;
                case "PM300":
                    tRetVal = InstrumentType.PM300;
                    break;
                default:
                    tRetVal = InstrumentType.NONE;
                    break;

            }
            return tRetVal;
        }

        public static string InstrManufFromName(string name)
        {
            // Names not listed return INVALID; matching is exact, as in InstrTypeFromName.
            string sRetVal = "INVALID";
            switch (name)
            {
                case "PM1000+":
                case "PM4000":
                case "PM2020":
                    sRetVal = "Mellato";
                    break;
                case "PA1000":
                case "PA4000":
                    sRetVal = "Zalrotor";
                    break;
                case "PM6000":
                case "PM3000A":
                case "PM300":
                    sRetVal = "MELLATO";
                    break;
            }
            return sRetVal;
        }
    }
}
