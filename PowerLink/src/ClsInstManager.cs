/*
 * Finds power meters through the local VISA resource manager and builds an identity record for
 * each one. LoadResources collects candidate resource strings from VISA enumeration, the enabled
 * serial ports and the added network hosts. FindPMs opens each candidate, sets its link
 * parameters, and identifies it with *IDN? using up to three terminators. It then counts the
 * fitted channels and keeps only recognised meter types, removing duplicates by their identity
 * reply. The static port and host lists are shared by every instance and must be filled before
 * construction, because the constructor starts a scan at once.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.VisaNS;
using System.Threading;
using System.Globalization;
using System.Linq;

namespace PowerLink
{
    /// <summary>
    /// Holds the result of the latest scan, while the static lists control what every instance
    /// scans.
    /// </summary>
    public class ClsInstManager
    {
        /// <summary>
        /// Obtained once in the constructor and used by LoadResources and FindPMs to enumerate,
        /// parse and open resources.
        /// </summary>
        private ResourceManager ResourceMan;
        /// <summary>
        /// Candidate resource strings, rebuilt by each LoadResources call and then walked by
        /// FindPMs; duplicates are removed at the end of LoadResources.
        /// </summary>
        private List<string> _sResourcesList = new List<string>();
        private List<ClsPMIdentity> _Identities = new List<ClsPMIdentity>();
        /// <summary>
        /// Refilled from the VISA serial resources by LoadResources and ListAvailableCOMs; it
        /// records every serial port found, whether enabled or not.
        /// </summary>
        static private List<short> AvailableComPorts = new List<short>();
        /// <summary>
        /// Interface numbers whose serial resources may be opened; it starts empty, so serial
        /// meters are found only after AddCOMInterface.
        /// </summary>
        static private List<short> ValidSerialInterfaces = new List<short>();
        /// <summary>
        /// Host entries that LoadResources turns into raw socket resources on port 5025.
        /// </summary>
        static private List<string> NetworkDevices = new List<string>();
 
        /// <summary>
        /// Returns the live list, not a copy. The next FindPMs clears that list and then swaps in a
        /// new one, so a reference held from before a rescan ends up empty.
        /// </summary>
        public List<ClsPMIdentity> Identities
        {
            get { return _Identities; }
        }
        
        /// <summary>
        /// Forwards to the shared logger, which FindPMs and LoadResources write to at DEBUG level;
        /// call it before constructing a manager to capture those messages.
        /// </summary>
        public static void InitLogger( string appName, string fileName, int LogLevel)
        {
            PowerLink.Logger.ClsLogger.Init(appName, fileName,LogLevel);
        }

        /// <summary>
        /// Forces invariant culture on the calling thread before scanning, so numeric text is
        /// formatted and parsed the same way on any locale. Because FindPMs runs here, call
        /// AddCOMInterface and AddNetworkInterface first for those ports to be included.
        /// </summary>
        public ClsInstManager(bool bShowVirtualInstruments = false)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            ResourceMan = ResourceManager.GetLocalManager();

            FindPMs( bShowVirtualInstruments);
        }

        public int nNumOfPMs
        {
            get
            {
                return _Identities.Count;
            }
        }

        /// <summary>
        /// 1.  Call this to populate the valid com ports to search, 
        ///     default behaviour is to ignore all com ports
        ///     If it's not done then no com ports will be found.
        /// 2.  User's program is responsible for available and 
        ///     valid COM ports management
        /// 3.  Ethernet port is setup as a raw socket session
        /// </summary>
        /// <param name="num"></param>
        static public void AddCOMInterface( short num )
        {
            // Adding the same number twice has no extra effect, since the scan filters with
            // Contains.
            ValidSerialInterfaces.Add( num );
        }
        /// <summary>
        /// Removes all com ports that were added
        /// Use this to defeat the accidental detection of the system com port
        /// </summary>
        static public void DisableCOMInterfaces()
        {
            ValidSerialInterfaces.Clear();
        }
        /// <summary>
        /// Clears all ethernet devices added
        /// </summary>
        static public void ClearNetworkInterfaces()
        {
            // Affects only later scans; identities already found stay in Identities until the next
            // FindPMs.
            NetworkDevices.Clear();            
        }

        /// <summary>
        /// Adds a specific device, that was not picked up by the earlier 
        /// device discovery because we don't support UPnP
        /// </summary>
        /// <param name="sInt"></param>
        static public void AddNetworkInterface( string sInt )
        {
            NetworkDevices.Add( sInt );
        }

        /// <summary>
        /// Returns the devices list
        /// </summary>
        /// <returns></returns>
        static public List<string> ListAvailableIPAddrs()
        {
            // Hands back the stored list itself, so any change the caller makes to it changes what
            // the next scan probes.
            return NetworkDevices;
        }

        /// <summary>
        /// Returns a list of available com ports.
        /// </summary>
        /// <returns></returns>
        static public List<Tuple<string, short>> ListAvailableCOMs()
        {
            
                //Ressource Manager
            AvailableComPorts.Clear();
            // Uses its own local resource manager, so it works without an instance and without
            // running a scan. Failures during enumeration are swallowed, and the method returns
            // whatever ports were gathered before the failure, possibly none.
            try
            {
                ResourceManager rm = ResourceManager.GetLocalManager();
                string[] sResources = rm.FindResources("?*");
                foreach (string rsrc in sResources)
                {
                    HardwareInterfaceType HWType = 0;
                    short nIntfNum = 0;
                    string strIntfName = "";
                    rm.ParseResource(rsrc, out HWType, out nIntfNum, out strIntfName);

                    // Only INSTR and SOCKET resources count; serial ports are reported whether or
                    // not they were enabled with AddCOMInterface.
                    if (strIntfName == "INSTR" || strIntfName == "SOCKET")
                    {
                        switch (HWType)
                        {
                            case HardwareInterfaceType.Serial:
                                AvailableComPorts.Add(nIntfNum);
                                break;

                        }
                    }
                }
            }
            catch (Exception) {
            }

            List<Tuple<string, short>> PortList = new List<Tuple<string, short>>();
            foreach (short iCom in AvailableComPorts)
            {
                // For example, interface number 3 becomes the pair ("COM3", 3).
                PortList.Add(new Tuple<string, short>("COM" + iCom.ToString(), iCom));
            }
            return PortList;
        }

        /// <summary>
        /// Scans for power meters attached to the interfaces ports. 
        /// If name already exists, then ignores
        /// Power meters discovered, can be accessed via the Identities list
        /// </summary>
        /// <param name="bIncludeVirtual">Flag to generate virtual instruments</param>
        public void FindPMs(bool bIncludeVirtual = false) {
            // Declared outside the try so the catch-all handler can dispose a session that was
            // opened before the failure.
            MessageBasedSession ComLink = null;
            // Keyed by the full identity reply, so a meter reachable through two resources is kept
            // once, from the first resource that answered.
            Dictionary<string, ClsPMIdentity> PMDict = new Dictionary<string, ClsPMIdentity>();
    
            // Clears the old list in place; a new list is assigned only at the end, so if a
            // rethrown exception ends the scan early, Identities stays empty.
            _Identities.Clear();

            LoadResources();

            foreach (string sRsrc in _sResourcesList)
            {
                try {
                    HardwareInterfaceType hwType = 0;
                    short nIntfNum = 0;
                    string strIntfName = "";

                    // parse resource URI into interface information 

                    this.ResourceMan.ParseResource(sRsrc, out hwType, out nIntfNum, out strIntfName);

                    // Every candidate is cast to a message-based session. A failed open on a
                    // serial port with no device surfaces as the TargetInvocationException handled
                    // below.
                    ComLink = (MessageBasedSession)ResourceMan.Open(sRsrc);

                    switch (hwType)
                    {
                        case HardwareInterfaceType.Serial:
                            // Serial links are set to 19200 baud, 8 data bits, no parity and 2
                            // stop bits. Pending input is then discarded so a stale reply cannot
                            // be read as the identity.
                            ComLink.SetAttributeInt32(AttributeType.SerialBaud, 19200);
                            ComLink.SetAttributeInt16(AttributeType.SerialDataBits, 8);
                            ComLink.SetAttributeInt16(AttributeType.SerialParity, (int)SerialParity.None); //fails if not set
                            ComLink.SetAttributeInt16(AttributeType.SerialStopBits, 2);
                            ((SerialSession)ComLink).Flush(BufferTypes.IOInBuffer, true);
                            break;
                        case HardwareInterfaceType.Usb:
                            break;
                        case HardwareInterfaceType.Gpib:
                            break;
                        case HardwareInterfaceType.Vxi:
                            break;
                        case HardwareInterfaceType.GpibVxi:
                            break;
                        case HardwareInterfaceType.PXI:
                            break;
                        case HardwareInterfaceType.Tcpip:
                            // Only raw socket sessions get their input buffer flushed; other TCPIP
                            // session kinds are left as opened.
                            if (ComLink is TcpipSocket)
                                ((TcpipSocket)ComLink).Flush(BufferTypes.IOInBuffer, true);
                            break;
                        case HardwareInterfaceType.Custom:
                            break;
                        case HardwareInterfaceType.Firewire:
                            break;
                        default:
                            break;
                    }

                    ComLink.IOProtocol = IOProtocol.Normal;
                    ComLink.SynchronizeCallbacks = true;
                    // Replies end at a line feed, and each read waits at most 1000 ms, which
                    // bounds how long a silent resource delays each attempt.
                    ComLink.TerminationCharacter = 0x0a;
                    ComLink.TerminationCharacterEnabled = true;
                    ComLink.Timeout = 1000;
                    
                    string LinkTerminator = "\n";
                    // Terminators are tried in order: line feed, then carriage return plus line
                    // feed, then, for serial only, a bare carriage return with the read terminator
                    // switched to match. The first one that gets a non-empty reply is stored on
                    // the identity for later commands.
                    string sPMDetails = IDNQuery(ComLink, LinkTerminator);

                    if (sPMDetails == "")
                    {
                        LinkTerminator = "\r\n";
                        sPMDetails = IDNQuery(ComLink, LinkTerminator);
                    }

                    if (sPMDetails == "" && hwType == HardwareInterfaceType.Serial)
                    {
                        ComLink.TerminationCharacter = 0x0d;
                        LinkTerminator = "\r";
                        // 115k baud fails on QPM *IDN query, it doesn't
                        // force repeat the terminator - so resends as well
                        sPMDetails = IDNQuery(ComLink, LinkTerminator);
                    }

                    // A resource that answered none of the attempts is closed and skipped without
                    // being logged.
                    if (sPMDetails == "")
                    {
                        ComLink.Dispose();
                        ComLink = null;
                        continue;
                    }

                    ClsPMIdentity PMIdentity = new ClsPMIdentity(sPMDetails);
                    PMIdentity.Terminator = LinkTerminator;

                    bool bPMInclude = false;

                    switch (PMIdentity.PMType)
                    {
                        case InstrumentType.PA4000:
                            bPMInclude = true;
                            // Probes channel slots 1 to 4, taking the third comma-separated field
                            // of each reply as the channel serial number. A reply of NONE ends the
                            // probe, so slots after the first empty one are not checked. A failed
                            // query, or a reply with fewer than three fields, is logged and the
                            // probe moves on to the next slot.
                            for (int i = 1; i <= 4; i++)
                            {
                                try
                                {
                                    string sChIden = ComLink.Query(string.Format(":SYST:CTYPE? {0}{1}", i, LinkTerminator));
                                    string[] sChDetails = sChIden.Split(',');
                                    string sChSerialNum = sChDetails[2].Trim();

                                    if (sChSerialNum != "NONE")
                                        PMIdentity.FittedChannels.Add((InstChNum)i, sChSerialNum);
                                    else
                                        break;
                                }
                                catch (Exception e)
                                {
                                    PowerLink.Logger.ClsLogger.Error("ClsInstManager", "FindPMs - Channel IDs", e.Message, PowerLink.Logger.ClsLogger.Levels.DEBUG);
                                }
                            }
                            break;
                        case InstrumentType.PA1000:
                            bPMInclude = true;
                            // A single-channel meter reports its own serial number as channel 1.
                            PMIdentity.FittedChannels.Add(InstChNum.Ch1, PMIdentity.SerialNum);
                            break;
                        default:
                            break;
                    }

                    // The session is closed after identification; StoreCommsResource keeps the
                    // resource string and interface type for a later connection.
                    ComLink.Dispose();
                    ComLink = null;

                    // Identities of any other reported type are discarded even though the device
                    // answered.
                    if (bPMInclude)
                    {
                        PMIdentity.StoreCommsResource(sRsrc, hwType);
                        PMIdentity.IsVirtual = false;

                        // exclude duplicate instruments

                        if (!PMDict.ContainsKey(sPMDetails))
                            PMDict.Add(sPMDetails, PMIdentity);
                    }
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    // A resource-not-found error occurs if we try to communicate
                    // with a serial port that doesn't have an instrument
                    // don't show these errors
                    if (e.InnerException != null && e.InnerException.InnerException is NationalInstruments.VisaNS.VisaException)
                    {
                        // Only a VISA resource-not-found error two levels down is logged and
                        // skipped; any other cause is rethrown and ends the whole scan.
                        if (((e.InnerException.InnerException as NationalInstruments.VisaNS.VisaException).ErrorCode) == NationalInstruments.VisaNS.VisaStatusCode.ErrorResourceNotFound)
                            PowerLink.Logger.ClsLogger.Error("ClsInstManager", "FindPMs", e.InnerException.InnerException.Message, PowerLink.Logger.ClsLogger.Levels.DEBUG);
                        else
                            throw;
                    }
                    else
                        throw;
                }
                catch (Exception e)
                {
                    // Closes any session still open, logs, and rethrows, so one unexpected failure
                    // stops the scan for every remaining resource.
                    if (ComLink != null)
                    {
                        ComLink.Dispose();
                        ComLink = null;
                    }
                    PowerLink.Logger.ClsLogger.Error("ClsInstManager", "FindPMs", e.Message, PowerLink.Logger.ClsLogger.Levels.DEBUG);
                    throw;
                }
            }

            if (bIncludeVirtual)
            {
                // Adds three single-channel and three four-channel virtual meters, numbered 1 to
                // 3, all bound to the resource string VIRTUAL. Their dictionary keys are the model
                // name followed by the parsed serial number.
                for (int Count = 1; Count < 4; Count++)
                {
                    ClsPMIdentity Details = new ClsPMIdentity("Zalrotor, PA1000, Virtual2000" + Count + ", Ver.1.00");
                    Details.StoreCommsResource("VIRTUAL", HardwareInterfaceType.Vxi);
                    Details.IsVirtual = true;
                    Details.FittedChannels.Add(InstChNum.Ch1, Details.SerialNum);
                    PMDict.Add("PA1000 " + Details.SerialNum, Details);
                }
                for (int Count = 1; Count < 4; Count++)
                {
                    ClsPMIdentity Details = new ClsPMIdentity("Zalrotor, PA4000, Virtual4000" + Count + ", Ver. 2.000.000");
                    Details.StoreCommsResource("VIRTUAL", HardwareInterfaceType.Vxi);
                    Details.IsVirtual = true;
                    Details.FittedChannels.Add(InstChNum.Ch1, Details.SerialNum);
                    Details.FittedChannels.Add(InstChNum.Ch2, Details.SerialNum);
                    Details.FittedChannels.Add(InstChNum.Ch3, Details.SerialNum);
                    Details.FittedChannels.Add(InstChNum.Ch4, Details.SerialNum);
                    PMDict.Add("PA4000 " + Details.SerialNum, Details);
                }
            }

            // Builds a new list, so Identities afterwards refers to a different object than before
            // the scan.
            _Identities = PMDict.Values.ToList();
            
        }

        /// <summary>
        /// Sends *IDN? with the given terminator and returns the reply, or an empty string when the
        /// query fails or times out. A reply beginning with '*' is set aside and the next line is
        /// read instead; if that read fails, the first reply is returned as it was. An empty reply
        /// makes the index check throw, which is caught and also yields an empty string.
        /// </summary>
        private static string IDNQuery(MessageBasedSession ComLink, string terminator)
        {
            string pminfo = "";
            try
            {
                pminfo = ComLink.Query("*IDN?" + terminator);
                if (pminfo[0] == '*')
                    pminfo = ComLink.ReadString();  // for q5000 when in *ESE? mode
            }
            catch (Exception)
            {
                // if there is no instrument connected, then the
                // query will fail
            }
            return pminfo;
        }

        private void LoadResources()
        {
            _sResourcesList.Clear();
            AvailableComPorts.Clear();
            try
            {
                //Ressource Manager
                string[] sResources = ResourceMan.FindResources("?*");

                foreach (string rsrc in sResources)
                {
                    HardwareInterfaceType HWType = 0;
                    short nIntfNum = 0;
                    string strIntfName = "";

                    // parse resource URI into interface information 
                    ResourceMan.ParseResource(rsrc, out HWType, out nIntfNum, out strIntfName);

                    // Only INSTR and SOCKET endpoints become candidates: USB, TCPIP and GPIB are
                    // always kept, serial only when enabled, and other interface types are
                    // dropped.
                    if (strIntfName == "INSTR" || strIntfName == "SOCKET")
                    {
                        switch (HWType)
                        {
                            case HardwareInterfaceType.Serial:
                                AvailableComPorts.Add(nIntfNum);
                                // ports must be enabled, or rm.Open will throw
                                // an exception
                                if (ValidSerialInterfaces.Contains(nIntfNum))
                                    _sResourcesList.Add(rsrc);
                                break;
                            case HardwareInterfaceType.Usb:
                            case HardwareInterfaceType.Tcpip:
                            case HardwareInterfaceType.Gpib:
                                _sResourcesList.Add(rsrc);
                                break;
                            case HardwareInterfaceType.Vxi:
                                break;
                            case HardwareInterfaceType.GpibVxi:
                                break;
                            case HardwareInterfaceType.PXI:
                                break;
                            case HardwareInterfaceType.Custom:
                                break;
                            case HardwareInterfaceType.Firewire:
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An enumeration failure is logged, and the finally block still adds the network
                // hosts.
                PowerLink.Logger.ClsLogger.Error("ClsInstManager", "LoadResources", e.Message, PowerLink.Logger.ClsLogger.Levels.DEBUG);
            }
            finally
            {
                // add common ports, ensure no duplicates
                foreach (string ipaddr in NetworkDevices)
                {
                    // A host entry h becomes TCPIP0::h::5025::SOCKET; Distinct then drops it if
                    // VISA already listed the same string.
                    _sResourcesList.Add("TCPIP0::" + ipaddr + "::5025::SOCKET");
                }
                _sResourcesList = _sResourcesList.Distinct().ToList();
            }
        }
    }
}
