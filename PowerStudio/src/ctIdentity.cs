using System;

namespace PowerStudio
{
    /// <summary>
    /// Identity of the connection. 
    /// Used for PM1000/2000/... to check type and configuration string 
    /// </summary>
    public class ctIdentity
    {
        /// <summary>
        /// Plain property holder; every field defaults to null except HWRev, which is 0.
        /// </summary>
        public string SerialNum { get; set; }
        public string Type { get; set; }
        public int HWRev { get; set; }
        public string FWVer { get; set; }
        public string ConfStr { get; set; }
    }
}
