using System;
using PowerLink;

namespace PowerStudio.Comms
{
    /// <summary>
    /// Looks for instruments on the serial ports and network addresses registered with
    /// ClsInstManager, and on the other VISA interfaces, and lists what it finds.
    /// </summary>
    public class ClsDetectComms
    {
        /// <summary>
        /// Clears the list and adds one entry per instrument found. The virtual instruments are
        /// included when showVirtual is set.
        /// </summary>
        public void GetComms(ClsAutoDetects autoDetects, bool showVirtual)
        {
            autoDetects.Clear();
            // The manager scans as it is built.
            ClsInstManager instManager = new ClsInstManager(showVirtual);
            foreach (ClsPMIdentity identity in instManager.Identities)
            {
                autoDetects.AddInstrument(identity);
            }
        }
    }
}
