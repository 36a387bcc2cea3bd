// Stand-in for the VISA library's event types: declarations only. PowerLink attaches logging
// handlers to whichever of these events a session exposes; the stand-in's sessions raise none.
using System;

namespace NationalInstruments.VisaNS
{
    public class VisaEventArgs : EventArgs { }
    public class GpibInterfaceEventArgs : VisaEventArgs { }
    public class GpibInterfaceControllerInChargeEventArgs : VisaEventArgs { }
    public class GpibInterfaceTriggerEventArgs : VisaEventArgs { }
    public class VxiBackplaneEventArgs : VisaEventArgs { }
    public class VxiBackplaneTriggerEventArgs : VisaEventArgs { }
    public class MessageBasedSessionEventArgs : VisaEventArgs { }
    public class SerialSessionEventArgs : VisaEventArgs { }
    public class VxiSessionEventArgs : VisaEventArgs { }
    public class VxiSessionSignalProcessorEventArgs : VisaEventArgs { }
    public class VxiSessionTriggerEventArgs : VisaEventArgs { }
    public class VxiSessionVxiVmeInterruptEventArgs : VisaEventArgs { }
    public class PxiSessionEventArgs : VisaEventArgs { }
    public class UsbRawEventArgs : VisaEventArgs { }
    public class UsbRawInterruptEventArgs : VisaEventArgs { }
    public class UsbSessionEventArgs : VisaEventArgs { }
    public class UsbSessionInterruptEventArgs : VisaEventArgs { }

    public delegate void VisaEventHandler(object sender, VisaEventArgs e);
    public delegate void GpibInterfaceEventHandler(object sender, GpibInterfaceEventArgs e);
    public delegate void GpibInterfaceControllerInChargeEventHandler(object sender, GpibInterfaceControllerInChargeEventArgs e);
    public delegate void GpibInterfaceTriggerEventHandler(object sender, GpibInterfaceTriggerEventArgs e);
    public delegate void VxiBackplaneEventHandler(object sender, VxiBackplaneEventArgs e);
    public delegate void VxiBackplaneTriggerEventHandler(object sender, VxiBackplaneTriggerEventArgs e);
    public delegate void MessageBasedSessionEventHandler(object sender, MessageBasedSessionEventArgs e);
    public delegate void SerialSessionEventHandler(object sender, SerialSessionEventArgs e);
    public delegate void VxiSessionEventHandler(object sender, VxiSessionEventArgs e);
    public delegate void VxiSessionSignalProcessorEventHandler(object sender, VxiSessionSignalProcessorEventArgs e);
    public delegate void VxiSessionTriggerEventHandler(object sender, VxiSessionTriggerEventArgs e);
    public delegate void VxiSessionVxiVmeInterruptEventHandler(object sender, VxiSessionVxiVmeInterruptEventArgs e);
    public delegate void PxiSessionEventHandler(object sender, PxiSessionEventArgs e);
    public delegate void UsbRawEventHandler(object sender, UsbRawEventArgs e);
    public delegate void UsbRawInterruptEventHandler(object sender, UsbRawInterruptEventArgs e);
    public delegate void UsbSessionEventHandler(object sender, UsbSessionEventArgs e);
    public delegate void UsbSessionInterruptEventHandler(object sender, UsbSessionInterruptEventArgs e);
}
