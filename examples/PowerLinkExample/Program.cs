/*
 * Registers each "--ip" address with ClsInstManager before the manager is constructed, lists every
 * identity found, and picks the one whose serial matches or else the first. It then opens a PA4000
 * or PA1000 link according to the identity's type and sends a one-group configuration. It waits
 * for ConfigCompleteEvent and then takes three readings, each one awaited through
 * NewDataAvailableEvent. Any failure returns 1 and success returns 0.
 */
using System;
using System.Linq;
using System.Threading;
using PowerLink;

namespace PowerLinkExample
{
    /// <summary>
    /// Finds instruments (the virtual ones, and a network one with --ip), configures one for
    /// volts, amps, watts, PF, frequency and harmonics, and prints three readings with their
    /// uncertainty, and the THD.
    /// Usage: PowerLinkExample [SERIAL] [--ip ADDRESS]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Both the configuration and the printout loop over this array, so a measurement added
        /// here is set up and printed in this order.
        /// </summary>
        private static readonly MeasurementType[] Readings =
        {
            MeasurementType.Vrms, MeasurementType.Arms, MeasurementType.Watts,
            MeasurementType.PF, MeasurementType.Freq
        };

        public static int Main(string[] args)
        {
            string serial = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--ip" && i + 1 < args.Length)
                    ClsInstManager.AddNetworkInterface(args[++i]);
                else
                    serial = args[i];
            }

            var manager = new ClsInstManager(true);
            foreach (ClsPMIdentity found in manager.Identities)
            {
                Console.WriteLine("{0,-7} {1,-14} {2,-34} channels: {3}", found.InstrumentName, found.SerialNum,
                    found.CommsResource, string.Join(",", found.FittedChannels.Keys));
            }

            // With no serial the first listed identity is used; otherwise only an exact SerialNum
            // match counts, and none gives null.
            ClsPMIdentity identity = serial == null
                ? manager.Identities.FirstOrDefault()
                : manager.Identities.FirstOrDefault(x => x.SerialNum == serial);
            if (identity == null)
            {
                Console.Error.WriteLine("No instrument {0} found.", serial);
                return 1;
            }

            // Every type other than PA4000 gets a PA1000 link.
            ClsInstLink link = identity.PMType == InstrumentType.PA4000
                ? (ClsInstLink)new ClsPA4000Link(identity)
                : new ClsPA1000Link(identity);
            try
            {
                link.Connect();
                link.GroupConfig.ClearGroups();
                link.GroupConfig.SetWiring(InstChNum.Ch1, Wiring._1P2W, 1);
                foreach (MeasurementType meas in Readings)
                    link.GroupConfig.SetStdMeasurement(meas, true, 1);
                link.GroupConfig.SetHarmConfig(MeasurementType.VHarm, true, 15, 0, 0, 1);
                link.GroupConfig.SetHarmConfig(MeasurementType.AHarm, true, 15, 0, 0, 1);
                link.GroupConfig.SetThdConfig(MeasurementType.Vthd, true, 15, 0, 0, 0, 1);
                link.GroupConfig.SetThdConfig(MeasurementType.Athd, true, 15, 0, 0, 0, 1);

                // The handlers are attached before PostConfig and TakeReadings so that an early
                // event is not missed. The manual event stays set once configured, while the
                // AutoResetEvent clears after each WaitOne, so each reading waits for its own new
                // data.
                var configured = new ManualResetEventSlim();
                var measured = new AutoResetEvent(false);
                link.ConfigCompleteEvent += (s, e) => configured.Set();
                link.NewDataAvailableEvent += (s, e) => measured.Set();

                link.PostConfig(true);
                // A 30 s timeout and a non-OK status are handled as the same failure.
                if (!configured.Wait(30000) || link.LastCommStatus != CommStatus.OK)
                {
                    Console.Error.WriteLine("Configuring {0} failed ({1}).", identity.SerialNum, link.LastCommStatus);
                    return 1;
                }

                for (int reading = 1; reading <= 3; reading++)
                {
                    link.TakeReadings();
                    if (!measured.WaitOne(30000) || link.LastMeasStatus != MeasStatus.OK)
                    {
                        Console.Error.WriteLine("Reading {0} failed ({1}).", reading, link.LastMeasStatus);
                        return 1;
                    }
                    Console.WriteLine("Reading {0}:", reading);
                    foreach (MeasurementType meas in Readings)
                    {
                        Console.WriteLine("  {0,-6} {1,12:G6}  +/- {2:G3}", meas,
                            link.GetStdResult(meas, InstChNum.Ch1),
                            link.GetStdUncertainty(meas, InstChNum.Ch1));
                    }
                }
                // THD is printed once, from the results that follow the third reading.
                Console.WriteLine("THD: voltage {0:F2} %, current {1:F2} %",
                    link.GetStdResult(MeasurementType.Vthd, InstChNum.Ch1),
                    link.GetStdResult(MeasurementType.Athd, InstChNum.Ch1));
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0}: {1}", identity.SerialNum, ex.Message);
                return 1;
            }
            finally
            {
                // This runs after every return and exception in the try, including a failed
                // Connect.
                link.Disconnect();
            }
        }
    }
}
