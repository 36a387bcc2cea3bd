/*
 * Declares the ClassChanged event delegate, which passes an IPClass, and the IPClass values
 * ClassA, ClassB, ClassC and Undefined.
 */
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace IPScan.Controls
{
    // Auxiliary type for IPControl's ClassChanged event
    public delegate void ClassChangedEventHandler(object sender, IPClass NewClass);

    public enum IPClass
    {
        ClassA = 0,
        ClassB = 1,
        ClassC = 2,
        Undefined = 3
    };
}
