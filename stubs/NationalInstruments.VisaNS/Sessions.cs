// Stand-in for the VISA library's sessions: a message-based session over a raw TCP/IP socket
// (System.Net.Sockets) or a serial port (System.IO.Ports). Writes send the text as it is given;
// reads return up to and including the termination character, and fail with ErrorTimeout when
// Timeout (ms) runs out first.
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;

namespace NationalInstruments.VisaNS
{
    public abstract class Session : IDisposable
    {
        public string ResourceName { get; private set; }
        public HardwareInterfaceType HardwareInterfaceType { get; private set; }
        public int Timeout { get; set; } = 2000;
        public bool SynchronizeCallbacks { get; set; }

        protected Session(string resourceName, HardwareInterfaceType interfaceType)
        {
            ResourceName = resourceName;
            HardwareInterfaceType = interfaceType;
        }

        /// <summary>
        /// In this stub the base class ignores every attribute, while the VISA library passes any
        /// attribute to the session's driver. Only SerialSession overrides these setters.
        /// </summary>
        public virtual void SetAttributeInt32(AttributeType attribute, int value) { }

        public virtual void SetAttributeInt16(AttributeType attribute, short value) { }

        public abstract void Dispose();
    }

    public abstract class MessageBasedSession : Session
    {
        private static readonly Encoding Ascii = Encoding.Latin1;
        private readonly StringBuilder Pending = new StringBuilder();

        public int DefaultBufferSize { get; set; } = 4096;
        public IOProtocol IOProtocol { get; set; } = IOProtocol.Normal;
        public byte TerminationCharacter { get; set; } = 0x0a;
        public bool TerminationCharacterEnabled { get; set; }
        public bool SendEndEnabled { get; set; } = true;

        protected MessageBasedSession(string resourceName, HardwareInterfaceType interfaceType)
            : base(resourceName, interfaceType) { }

        /// <summary>
        /// Reads what has arrived, waiting at most timeout ms for the first byte. Returns 0 when
        /// nothing arrived in that time.
        /// </summary>
        protected abstract int ReadBytes(byte[] buffer, int timeout);

        protected abstract void WriteBytes(byte[] data);

        protected abstract void DiscardInput();

        public void Write(string data)
        {
            try
            {
                WriteBytes(Ascii.GetBytes(data));
            }
            catch (Exception e) when (!(e is VisaException))
            {
                throw new VisaException(VisaStatusCode.ErrorIO, "Write failed on " + ResourceName + ": " + e.Message, e);
            }
        }

        /// <summary>
        /// The VISA library stops a read after DefaultBufferSize bytes and raises a timeout as an
        /// error. This stub sets no length cap, and with the termination character off it returns
        /// whatever arrived once Timeout runs out.
        /// </summary>
        public string ReadString()
        {
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(Timeout);
            byte[] buffer = new byte[Math.Max(DefaultBufferSize, 256)];
            char term = (char)TerminationCharacter;
            while (true)
            {
                string text = Pending.ToString();
                int end = TerminationCharacterEnabled ? text.IndexOf(term) : -1;
                if (end >= 0)
                {
                    Pending.Remove(0, end + 1);
                    return text.Substring(0, end + 1);
                }
                int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                if (left <= 0)
                {
                    if (!TerminationCharacterEnabled && Pending.Length > 0)
                    {
                        Pending.Clear();
                        return text;
                    }
                    throw new VisaException(VisaStatusCode.ErrorTimeout, "Timeout expired before operation completed on " + ResourceName);
                }
                int n;
                try
                {
                    n = ReadBytes(buffer, left);
                }
                catch (Exception e) when (!(e is VisaException))
                {
                    throw new VisaException(VisaStatusCode.ErrorIO, "Read failed on " + ResourceName + ": " + e.Message, e);
                }
                Pending.Append(Ascii.GetString(buffer, 0, n));
            }
        }

        public string Query(string data)
        {
            Write(data);
            return ReadString();
        }

        /// <summary>
        /// This stub acts only when mask is exactly InBuffer or IOInBuffer, and it ignores discard.
        /// The VISA library also flushes output buffers and accepts combined masks.
        /// </summary>
        public void Flush(BufferTypes mask, bool discard)
        {
            if (mask == BufferTypes.InBuffer || mask == BufferTypes.IOInBuffer)
            {
                Pending.Clear();
                DiscardInput();
            }
        }
    }

    public class TcpipSocket : MessageBasedSession
    {
        private readonly TcpClient Client;

        public TcpipSocket(string resourceName, string host, int port)
            : base(resourceName, HardwareInterfaceType.Tcpip)
        {
            Client = new TcpClient();
            Client.NoDelay = true;
            if (!Client.ConnectAsync(host, port).Wait(Timeout))
            {
                Client.Dispose();
                throw new VisaException(VisaStatusCode.ErrorTimeout, "No answer from " + host + ":" + port);
            }
        }

        protected override int ReadBytes(byte[] buffer, int timeout)
        {
            Socket s = Client.Client;
            if (!s.Poll(timeout * 1000, SelectMode.SelectRead))
                return 0;
            int n = s.Receive(buffer);
            if (n == 0)
                throw new VisaException(VisaStatusCode.ErrorConnectionLost, "Connection closed by " + ResourceName);
            return n;
        }

        protected override void WriteBytes(byte[] data)
        {
            Client.Client.Send(data);
        }

        protected override void DiscardInput()
        {
            Socket s = Client.Client;
            byte[] buffer = new byte[4096];
            while (s.Available > 0)
                s.Receive(buffer);
        }

        public override void Dispose()
        {
            Client.Dispose();
        }
    }

    public class SerialSession : MessageBasedSession
    {
        private readonly SerialPort Port;

        public SerialSession(string resourceName, string portName)
            : base(resourceName, HardwareInterfaceType.Serial)
        {
            Port = new SerialPort(portName, 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
            Port.Open();
        }

        public int BaudRate { get { return Port.BaudRate; } set { Port.BaudRate = value; } }

        public short DataBits { get { return (short)Port.DataBits; } set { Port.DataBits = value; } }

        public Parity Parity
        {
            get { return (Parity)Port.Parity; }
            set { Port.Parity = (System.IO.Ports.Parity)value; }
        }

        public StopBitType StopBits
        {
            get { return Port.StopBits == System.IO.Ports.StopBits.Two ? StopBitType.Two : Port.StopBits == System.IO.Ports.StopBits.OnePointFive ? StopBitType.OneAndOneHalf : StopBitType.One; }
            set { Port.StopBits = value == StopBitType.Two ? System.IO.Ports.StopBits.Two : value == StopBitType.OneAndOneHalf ? System.IO.Ports.StopBits.OnePointFive : System.IO.Ports.StopBits.One; }
        }

        /// <summary>
        /// Only None, XOnXOff and RtsCts map here. DtrDsr or a combined value becomes no handshake,
        /// while the VISA library supports DTR/DSR flow control.
        /// </summary>
        public FlowControlTypes FlowControl
        {
            get { return Port.Handshake == Handshake.RequestToSend ? FlowControlTypes.RtsCts : Port.Handshake == Handshake.XOnXOff ? FlowControlTypes.XOnXOff : FlowControlTypes.None; }
            set { Port.Handshake = value == FlowControlTypes.RtsCts ? Handshake.RequestToSend : value == FlowControlTypes.XOnXOff ? Handshake.XOnXOff : Handshake.None; }
        }

        /// <summary>
        /// This value is stored only: in this stub, reads end by TerminationCharacterEnabled alone,
        /// whereas the VISA library uses this setting to decide how serial reads end.
        /// </summary>
        public SerialTerminationMethod ReadTermination { get; set; } = SerialTerminationMethod.TerminationCharacter;

        public override void SetAttributeInt32(AttributeType attribute, int value)
        {
            if (attribute == AttributeType.SerialBaud) Port.BaudRate = value;
        }

        public override void SetAttributeInt16(AttributeType attribute, short value)
        {
            switch (attribute)
            {
                case AttributeType.SerialDataBits: Port.DataBits = value; break;
                case AttributeType.SerialParity: Port.Parity = (System.IO.Ports.Parity)value; break;
                case AttributeType.SerialStopBits: Port.StopBits = value == 2 ? System.IO.Ports.StopBits.Two : System.IO.Ports.StopBits.One; break;
            }
        }

        protected override int ReadBytes(byte[] buffer, int timeout)
        {
            Port.ReadTimeout = Math.Max(timeout, 1);
            try
            {
                return Port.Read(buffer, 0, buffer.Length);
            }
            catch (TimeoutException)
            {
                return 0;
            }
        }

        protected override void WriteBytes(byte[] data)
        {
            Port.Write(data, 0, data.Length);
        }

        protected override void DiscardInput()
        {
            Port.DiscardInBuffer();
        }

        public override void Dispose()
        {
            Port.Dispose();
        }
    }
}
