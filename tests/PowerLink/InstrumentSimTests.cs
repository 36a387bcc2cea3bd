/*
 * Runs xUnit tests that start simulated power analyzers, either on TCP port 5025 at a loopback
 * address or behind a socat pseudo-terminal pair, and register that address or COM number with
 * ClsInstManager. Each test then drives PowerLink through discovery, configuration upload,
 * readings or a lost connection. A test must register its simulator before it reads Identities
 * from a new ClsInstManager. Configure and Read attach their completion handlers before starting
 * the work and wait at most Wait, so a link that never answers fails the test instead of hanging
 * it. Dispose undoes the interface lists, VISA_ASRL42, the simulators and socat after each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using InstrumentSim;
using PowerLink;
using Xunit;

namespace PowerStudio.Tests.PowerLink
{
    /// <summary>
    /// PowerLink's real comms path (discovery, Connect, WriteCmdDirect, QueryString, Poll and the
    /// parsing of :FRD?) against the simulated instrument. The simulator takes port 5025, and
    /// ClsInstManager keeps its interfaces in static lists, so these tests run alone.
    /// </summary>
    [CollectionDefinition("Instrument simulator", DisableParallelization = true)]
    public class InstrumentSimCollection { }

    [Collection("Instrument simulator")]
    public class InstrumentSimTests : IDisposable
    {
        /// <summary>
        /// Upper bound for every event wait and for the loop that waits for socat's links, so no
        /// test can block forever.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
        /// <summary>
        /// Simulators started by this test; Dispose releases each one, which frees port 5025 or the
        /// pseudo-terminal for the next test.
        /// </summary>
        private readonly List<IDisposable> Started = new List<IDisposable>();
        /// <summary>
        /// Set only by the serial test; it stays null elsewhere, so Dispose skips the kill and the
        /// directory removal.
        /// </summary>
        private Process Socat;
        private string PtyDir;

        /// <summary>
        /// xUnit makes a new instance per test and disposes it afterwards, so the static interface
        /// lists and VISA_ASRL42 are reset before the next test runs discovery.
        /// </summary>
        public void Dispose()
        {
            ClsInstManager.ClearNetworkInterfaces();
            ClsInstManager.DisableCOMInterfaces();
            Environment.SetEnvironmentVariable("VISA_ASRL42", null);
            foreach (IDisposable item in Started) item.Dispose();
            if (Socat != null)
            {
                // socat is killed and awaited before its directory is deleted, because its pty
                // links live in that directory.
                Socat.Kill();
                Socat.WaitForExit();
                Directory.Delete(PtyDir, true);
            }
        }

        /// <summary>
        /// Every simulator uses port 5025, so a second one needs another loopback address; the
        /// address is added as a network interface so that discovery looks there.
        /// </summary>
        private Simulator StartTcp(string model, string address = "127.0.0.1")
        {
            var sim = new Simulator(model, 2);
            Started.Add(sim);
            sim.ListenTcp(IPAddress.Parse(address), 5025);
            ClsInstManager.AddNetworkInterface(address);
            return sim;
        }

        private static ClsPMIdentity FindOne(string model)
        {
            // Single throws when the model is found zero times or more than once, so either case
            // fails the calling test.
            return new ClsInstManager().Identities.Single(id => id.InstrumentName == model);
        }

        /// <summary>
        /// One group over both channels (1p3w) with the given measurements, uploaded as a caller does.
        /// </summary>
        private static ClsPA4000Link Configure(ClsPMIdentity identity, Action<ClsGroupConfig> setUp, params MeasurementType[] types)
        {
            // Group 1 is wired 1P3W from Ch1, which spans both channels. setUp runs after the
            // standard measurements are set, so it can change ranges or auto-ranging on top of
            // them.
            var link = new ClsPA4000Link(identity);
            link.GroupConfig.SetWiring(InstChNum.Ch1, Wiring._1P3W, 1);
            foreach (MeasurementType type in types) link.GroupConfig.SetStdMeasurement(type, true, 1);
            setUp?.Invoke(link.GroupConfig);
            var done = new ManualResetEventSlim();
            // The handler is attached before PostConfig, so an upload that finishes at once still
            // sets the event.
            link.ConfigCompleteEvent += (s, e) => done.Set();
            link.PostConfig();
            Assert.True(done.Wait(Wait));
            Assert.Equal(CommStatus.OK, link.LastCommStatus);
            return link;
        }

        private static void Read(ClsInstLink link)
        {
            var done = new ManualResetEventSlim();
            // The handler is attached before TakeReadings, so a fast reply cannot be missed.
            link.NewDataAvailableEvent += (s, e) => done.Set();
            link.TakeReadings();
            Assert.True(done.Wait(Wait));
        }

        [Fact]
        public void NetworkDiscoveryFindsPA4000WithFittedChannelsAndPA1000()
        {
            StartTcp("PA4000");
            StartTcp("PA1000", "127.0.0.2");

            List<ClsPMIdentity> found = new ClsInstManager().Identities;

            ClsPMIdentity pa4000 = found.Single(id => id.PMType == InstrumentType.PA4000);
            Assert.Equal("TCPIP0::127.0.0.1::5025::SOCKET", pa4000.CommsResource);
            Assert.True(pa4000.IsTCP);
            Assert.Equal(new[] { InstChNum.Ch1, InstChNum.Ch2 }, pa4000.FittedChannels.Keys.ToArray());
            Assert.Equal("Sim40001-2", pa4000.FittedChannels[InstChNum.Ch2].ChannelSerial);
            ClsPMIdentity pa1000 = found.Single(id => id.PMType == InstrumentType.PA1000);
            Assert.Equal("Sim10001", pa1000.FittedChannels[InstChNum.Ch1].ChannelSerial);
        }

        [Fact]
        public void ReadingsLandUnderTheirMeasurementTypesPerChannel()
        {
            StartTcp("PA4000");
            ClsPA4000Link link = Configure(FindOne("PA4000"), null, MeasurementType.Vrms, MeasurementType.Arms,
                MeasurementType.Watts, MeasurementType.Freq, MeasurementType.PF, MeasurementType.Vthd);

            Read(link);

            // 230 V with 3 % 3rd and 2 % 5th harmonics; channel n draws n x (1 A at -30 deg,
            // 0.2 A at -60 deg, 0.1 A at -90 deg).
            Assert.Equal(MeasStatus.OK, link.LastMeasStatus);
            // Vrms = sqrt(230^2 + 6.9^2 + 4.6^2) = sqrt(52968.77) = 230.149.
            Assert.Equal(230.149, link.GetStdResult(MeasurementType.Vrms, InstChNum.Ch1), 0.01);
            // Arms on Ch1 = sqrt(1^2 + 0.2^2 + 0.1^2) = sqrt(1.05) = 1.0247; Ch2 doubles every
            // current, giving 2.0494.
            Assert.Equal(1.0247, link.GetStdResult(MeasurementType.Arms, InstChNum.Ch1), 0.001);
            Assert.Equal(2.0494, link.GetStdResult(MeasurementType.Arms, InstChNum.Ch2), 0.001);
            // With the voltage harmonics at 0 deg, Ch2 gives 230 x 2 x cos 30 = 398.372 plus 6.9 x
            // 0.4 x cos 60 = 1.38; the 5th harmonic adds nothing at 90 deg, so the total is
            // 399.752.
            Assert.Equal(399.752, link.GetStdResult(MeasurementType.Watts, InstChNum.Ch2), 0.01);
            Assert.Equal(50.0, link.GetStdResult(MeasurementType.Freq, InstChNum.Ch1), 0.001);
            // PF = W / (Vrms x Arms) on Ch1 = 199.876 / (230.149 x 1.0247) = 0.8475.
            Assert.Equal(0.84753, link.GetStdResult(MeasurementType.PF, InstChNum.Ch1), 0.0001);
            // THD from the harmonic block: sqrt(6.9^2 + 4.6^2) / 230.
            Assert.Equal(3.6056, link.GetStdResult(MeasurementType.Vthd, InstChNum.Ch2), 0.001);
        }

        [Fact]
        public void CurrentOverloadStepsAutoUpRangeToTheTopThenGivesCurrentOverload()
        {
            Simulator sim = StartTcp("PA4000");
            // Channel 2 then peaks near 290 A, past the top range of 200 A peak.
            sim.Signal.Harmonics[1] = (230.0, 0, 100.0, -30);
            // Starting at range 10 with auto-up on, a single reading moves the range once, to 11,
            // and still reports CURRENT_OVR.
            ClsPA4000Link link = Configure(FindOne("PA4000"), g => { g.SetCurrentRange(10, 1); g.SetAmpAutoUp(true, 1); },
                MeasurementType.Arms);
            int rangeChanges = 0;
            link.AmpsRangeChangedEvent += (s, e) => rangeChanges++;

            Read(link);

            Assert.Equal(MeasStatus.CURRENT_OVR, link.LastMeasStatus);
            Assert.Equal(11, link.GroupConfig.GetCurrentRange(1));
            Assert.Equal(1, rangeChanges);
        }

        [Fact]
        public void InstrumentThatStopsAnsweringGivesPollErrorAndCommErrorEvent()
        {
            Simulator sim = StartTcp("PA4000");
            var link = new ClsPA4000Link(FindOne("PA4000"));
            // Connect alone is enough here: the test needs an open session, not an uploaded
            // configuration.
            link.Connect();
            var error = new ManualResetEventSlim();
            link.CommErrorEvent += (s, e) => error.Set();

            // Disposing the simulator closes its socket, so the poll started next hits a dead
            // connection.
            sim.Dispose();
            link.TakeReadings();

            Assert.True(error.Wait(Wait));
            Assert.Equal(CommStatus.POLL_ERROR, link.LastCommStatus);
            Assert.Equal(MeasStatus.COM_ERROR, link.LastMeasStatus);

            // An upload that fails is not taken as done, so the next PostConfig sends it again.
            var configured = new ManualResetEventSlim();
            link.ConfigCompleteEvent += (s, e) => configured.Set();
            link.PostConfig();
            Assert.True(configured.Wait(Wait));
            Assert.Equal(CommStatus.WRITE_ERROR, link.LastCommStatus);
            Assert.True(link.UploadNeeded);
        }

        [Fact]
        public void SerialDiscoveryAndReadingOverPseudoTerminal()
        {
            PtyDir = Directory.CreateTempSubdirectory("pty").FullName;
            string simEnd = Path.Combine(PtyDir, "sim"), linkEnd = Path.Combine(PtyDir, "link");
            // Needs socat on the PATH. It joins two pseudo-terminals, linking one at simEnd for
            // the simulator and one at linkEnd for PowerLink.
            Socat = Process.Start("socat", $"pty,raw,echo=0,link={simEnd} pty,raw,echo=0,link={linkEnd}");
            var stopwatch = Stopwatch.StartNew();
            while (!(File.Exists(simEnd) && File.Exists(linkEnd)) && stopwatch.Elapsed < Wait) Thread.Sleep(20);
            var sim = new Simulator("PA4000", 2);
            Started.Add(sim);
            sim.OpenSerial(simEnd);
            // The VISA stub maps ASRL42 to the port named by this variable, and
            // AddCOMInterface(42) makes discovery try ASRL42.
            Environment.SetEnvironmentVariable("VISA_ASRL42", linkEnd);
            ClsInstManager.AddCOMInterface(42);

            ClsPMIdentity identity = FindOne("PA4000");
            Assert.True(identity.IsSerial);
            Assert.Equal(2, identity.FittedChannels.Count);
            ClsPA4000Link link = Configure(identity, null, MeasurementType.Vrms);
            Read(link);

            // Same default signal as in the TCP test, so Ch2 reads the same 230.149 V.
            Assert.Equal(230.149, link.GetStdResult(MeasurementType.Vrms, InstChNum.Ch2), 0.01);
        }
    }
}
