using System;
using NationalInstruments.VisaNS;
using PowerLink.Logger;

namespace PowerLink
{
    /// <summary>
    /// This class is used to encapsulate the command string and delay to be assigned to a list for batch sending.
    /// </summary>
    public class ClsInstCommand
    {
        /// <summary>
        /// The command string
        /// </summary>
        public String Command { get; private set; }

        /// <summary>
        /// The delay in ms
        /// </summary>
        public int Delay { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sCommand"></param>
        /// <param name="nDelay"></param>
        public ClsInstCommand(string sCommand, int nDelay)
        {
            Command = sCommand;
            Delay = nDelay;
        }
    }
}
