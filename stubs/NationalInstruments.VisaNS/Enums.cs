// Stand-in for the VISA library's enumerations: only the names PowerLink uses.
namespace NationalInstruments.VisaNS
{
    public enum HardwareInterfaceType : short
    {
        Gpib = 1, Vxi = 2, GpibVxi = 3, Serial = 4, PXI = 5, Tcpip = 6, Usb = 7, Firewire = 9, Custom = 10
    }

    public enum IOProtocol { Normal = 1, Fdc = 2, HS488 = 3, Protocol4882Strs = 4, UsbTmcVendor = 5 }

    public enum Parity { None = 0, Odd = 1, Even = 2, Mark = 3, Space = 4 }

    public enum SerialParity { None = 0, Odd = 1, Even = 2, Mark = 3, Space = 4 }

    public enum StopBitType { One = 10, OneAndOneHalf = 15, Two = 20 }

    public enum FlowControlTypes { None = 0, XOnXOff = 1, RtsCts = 2, DtrDsr = 4 }

    public enum SerialTerminationMethod { None = 0, LastBit = 1, TerminationCharacter = 2, Break = 3 }

    public enum BufferTypes { InBuffer = 16, OutBuffer = 32, IOInBuffer = 64, IOOutBuffer = 128 }

    public enum AttributeType { SerialBaud, SerialDataBits, SerialParity, SerialStopBits }

    public enum VisaStatusCode
    {
        Success = 0,
        ErrorTimeout = unchecked((int)0xBFFF0015),
        ErrorResourceNotFound = unchecked((int)0xBFFF0011),
        ErrorInvalidResourceName = unchecked((int)0xBFFF000E),
        ErrorConnectionLost = unchecked((int)0xBFFF00A6),
        ErrorIO = unchecked((int)0xBFFF003E)
    }
}
