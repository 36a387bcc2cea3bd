// Stand-in for the VISA library's resource manager. It lists and opens two kinds of resource:
// serial ports (ASRLn::INSTR) and raw TCP/IP sockets (TCPIPn::host::port::SOCKET). The serial
// port behind ASRLn is named by the environment variable VISA_ASRLn; without it, it is COMn on
// Windows and /dev/ttyS(n-1) elsewhere.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace NationalInstruments.VisaNS
{
    public class ResourceManager
    {
        private const string SerialVariablePrefix = "VISA_ASRL";
        private static readonly ResourceManager LocalManager = new ResourceManager();

        public static ResourceManager GetLocalManager()
        {
            return LocalManager;
        }

        /// <summary>
        /// Lists the serial ports this machine has, and those named by VISA_ASRLn. Sockets are not
        /// listed: they are found only by address. Only the expression "?*" (everything) is known.
        /// </summary>
        public string[] FindResources(string expression)
        {
            var numbers = new SortedSet<short>();
            foreach (string port in SerialPort.GetPortNames())
            {
                Match m = Regex.Match(port, @"^(?:COM(\d+)|/dev/ttyS(\d+))$");
                if (m.Success)
                    numbers.Add(m.Groups[1].Success ? short.Parse(m.Groups[1].Value) : (short)(short.Parse(m.Groups[2].Value) + 1));
            }
            foreach (System.Collections.DictionaryEntry variable in Environment.GetEnvironmentVariables())
            {
                string name = (string)variable.Key;
                if (name.StartsWith(SerialVariablePrefix) && short.TryParse(name.Substring(SerialVariablePrefix.Length), out short n))
                    numbers.Add(n);
            }
            return numbers.Select(n => "ASRL" + n + "::INSTR").ToArray();
        }

        /// <summary>
        /// Splits a resource name into its interface type, board number and resource class.
        /// </summary>
        public void ParseResource(string resourceName, out HardwareInterfaceType interfaceType, out short interfaceNumber, out string resourceClass)
        {
            Match m = Regex.Match(resourceName ?? "", @"^(ASRL|TCPIP|GPIB|USB|VXI|PXI)(\d*)::(?:.*::)?(\w+)$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new VisaException(VisaStatusCode.ErrorInvalidResourceName, "Invalid resource name: " + resourceName);
            switch (m.Groups[1].Value.ToUpperInvariant())
            {
                case "ASRL": interfaceType = HardwareInterfaceType.Serial; break;
                case "TCPIP": interfaceType = HardwareInterfaceType.Tcpip; break;
                case "GPIB": interfaceType = HardwareInterfaceType.Gpib; break;
                case "USB": interfaceType = HardwareInterfaceType.Usb; break;
                case "PXI": interfaceType = HardwareInterfaceType.PXI; break;
                default: interfaceType = HardwareInterfaceType.Vxi; break;
            }
            interfaceNumber = m.Groups[2].Value.Length > 0 ? short.Parse(m.Groups[2].Value) : (short)0;
            resourceClass = m.Groups[3].Value.ToUpperInvariant();
        }

        /// <summary>
        /// Opens a session. A resource that cannot be reached fails as the VISA library does: a
        /// TargetInvocationException around an exception around a VisaException with
        /// ErrorResourceNotFound.
        /// </summary>
        public Session Open(string resourceName)
        {
            try
            {
                Match socket = Regex.Match(resourceName ?? "", @"^TCPIP\d*::([^:]+)::(\d+)::SOCKET$", RegexOptions.IgnoreCase);
                if (socket.Success)
                    return new TcpipSocket(resourceName, socket.Groups[1].Value, int.Parse(socket.Groups[2].Value));
                Match serial = Regex.Match(resourceName ?? "", @"^ASRL(\d+)::INSTR$", RegexOptions.IgnoreCase);
                if (serial.Success)
                    return new SerialSession(resourceName, SerialPortName(short.Parse(serial.Groups[1].Value)));
            }
            catch (Exception e)
            {
                throw NotFound(resourceName, e);
            }
            throw NotFound(resourceName, null);
        }

        private static Exception NotFound(string resourceName, Exception cause)
        {
            var visa = new VisaException(VisaStatusCode.ErrorResourceNotFound, "Resource not found: " + resourceName, cause);
            return new TargetInvocationException(new InvalidOperationException(visa.Message, visa));
        }

        private static string SerialPortName(short number)
        {
            string name = Environment.GetEnvironmentVariable(SerialVariablePrefix + number);
            if (!string.IsNullOrEmpty(name)) return name;
            return OperatingSystem.IsWindows() ? "COM" + number : "/dev/ttyS" + (number - 1);
        }
    }
}
