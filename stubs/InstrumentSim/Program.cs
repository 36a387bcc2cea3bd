// Part of InstrumentSim, the stand-in for the power analyser: starts one simulated instrument and
// keeps it answering until the process is stopped (Ctrl+C).
//   dotnet run --project stubs/InstrumentSim -- [PA4000|PA1000] [--address A] [--port N] [--serial PATH]
// Without --serial it listens on 127.0.0.1 port 5025; with it, it answers on that serial device.
using System;
using System.Net;
using System.Threading;

namespace InstrumentSim
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string model = "PA4000", address = "127.0.0.1", serial = null;
            int port = 5025;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--address": address = args[++i]; break;
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--serial": serial = args[++i]; break;
                    default: model = args[i].ToUpperInvariant(); break;
                }
            }
            var sim = new Simulator(model);
            if (serial != null)
            {
                sim.OpenSerial(serial);
                Console.WriteLine("{0} {1} answering on {2}", sim.Model, sim.SerialNumber, serial);
            }
            else
            {
                sim.ListenTcp(IPAddress.Parse(address), port);
                Console.WriteLine("{0} {1} listening on {2} port {3}", sim.Model, sim.SerialNumber, address, port);
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
