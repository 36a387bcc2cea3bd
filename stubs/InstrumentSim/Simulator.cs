// InstrumentSim: a plain stand-in for the power analyser, a device that cannot be had here. It
// answers PowerLink's commands as a PA1000 or a PA4000 would, over a TCP socket (PowerLink uses
// port 5025 for network instruments) or over a serial line (one end of a pseudo-terminal pair made
// with socat). It keeps the set-up it is sent, and its readings are worked out from the signal it
// holds (Signal.cs), not taken from a fixed reply.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace InstrumentSim
{
    /// <summary>
    /// One simulated instrument. Tests start it in-process with ListenTcp or OpenSerial and stop it
    /// with Dispose, which also drops every open connection.
    /// </summary>
    public class Simulator : IDisposable
    {
        /// <summary>
        /// Status bits of the :DSR? reply: data valid, new data, current and voltage overload.
        /// </summary>
        private const int DVL = 1, NDV = 2, OVA = 8, OVV = 16;

        /// <summary>
        /// One measurement group: its channel count (from the wiring), fixed range codes (0 is auto)
        /// and the selections received since it was cleared, in order.
        /// </summary>
        private class Group
        {
            public int Channels = 1;
            public int VoltRange, AmpRange;
            public List<(string Name, int Range, int Seq)> Selected = new List<(string, int, int)>();
        }

        private readonly object Lock = new object();
        private readonly SortedDictionary<int, Group> Groups = new SortedDictionary<int, Group>();
        private readonly List<IDisposable> Links = new List<IDisposable>();
        private TcpListener Listener;
        private int SelectedGroup;
        private int VoltHarmRange, VoltHarmSeq, AmpHarmRange, AmpHarmSeq;
        private TimeSpan Integrated;
        private DateTime? IntegratingSince;

        public string Model { get; }
        public string SerialNumber { get; }
        public int FittedChannels { get; }
        public Signal Signal { get; } = new Signal();

        /// <summary>
        /// model is "PA1000" or "PA4000". A PA1000 has one channel; a PA4000 has the given number of
        /// channels fitted, from 1 to 4.
        /// </summary>
        public Simulator(string model, int channels = 4, string serialNumber = null)
        {
            if (model != "PA1000" && model != "PA4000")
                throw new ArgumentException("Model must be PA1000 or PA4000: " + model);
            Model = model;
            FittedChannels = model == "PA1000" ? 1 : Math.Clamp(channels, 1, 4);
            SerialNumber = serialNumber ?? "Sim" + model.Substring(2, 1) + "0001";
            Reset();
        }

        #region Links
        /// <summary>
        /// Answers on a TCP port until disposed. A PA4000 on the network answers every line, as
        /// PowerLink reads after each write there; otherwise only queries are answered.
        /// </summary>
        public void ListenTcp(IPAddress address, int port)
        {
            Listener = new TcpListener(address, port);
            Listener.Start();
            var accept = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = Listener.AcceptTcpClient();
                        lock (Links) Links.Add(client);
                        Serve(client.GetStream(), Model == "PA4000");
                    }
                }
                catch (Exception)
                {
                    // Stopped by Dispose.
                }
            });
            accept.IsBackground = true;
            accept.Start();
        }

        /// <summary>
        /// Answers on a serial device, such as one end of a socat pseudo-terminal pair, until disposed.
        /// </summary>
        public void OpenSerial(string path)
        {
            var port = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            lock (Links) Links.Add(port);
            Serve(port, false);
        }

        private void Serve(Stream stream, bool answerEveryLine)
        {
            var lines = new StreamReader(stream, Encoding.Latin1);
            var reader = new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = lines.ReadLine()) != null)
                    {
                        if (line.Trim().Length == 0) continue;
                        string reply = Answer(line);
                        if (reply == null && answerEveryLine) reply = "";
                        if (reply == null) continue;
                        stream.Write(Encoding.Latin1.GetBytes(reply + "\n"));
                        stream.Flush();
                    }
                }
                catch (Exception)
                {
                    // The link was closed, by Dispose or by the other end.
                }
            });
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>
        /// Stops listening and closes every link, so the instrument stops answering.
        /// </summary>
        public void Dispose()
        {
            Listener?.Stop();
            lock (Links)
            {
                foreach (IDisposable link in Links) link.Dispose();
                Links.Clear();
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Handles one command line. Returns the reply of a query, or null for a command that has none.
        /// </summary>
        public string Answer(string line)
        {
            string cmd = line.Trim().ToUpperInvariant();
            string[] words = cmd.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int.TryParse(words.Length > 1 ? words[1] : "", NumberStyles.Integer, CultureInfo.InvariantCulture, out int arg);
            lock (Lock)
            {
                switch (words[0])
                {
                    case "*IDN?": return "Zalrotor," + Model + "," + SerialNumber + ",Ver.1.00";
                    case ":SYST:CTYPE?":
                        return arg + (arg >= 1 && arg <= FittedChannels ? ",30A," + SerialNumber + "-" + arg : ",NONE,NONE");
                    case ":DSR?": return Status().ToString(CultureInfo.InvariantCulture);
                    case ":FRD?": return Readings();
                    case "*RST": Reset(); return null;
                    case ":SEL:CLR": GroupAt(SelectedGroup).Selected.Clear(); return null;
                    case ":INST:NSEL": SelectedGroup = arg; GroupAt(arg); return null;
                    case ":WRG:1P2": GroupAt(SelectedGroup).Channels = 1; return null;
                    case ":WRG:1P3": case ":WRG:3P3": GroupAt(SelectedGroup).Channels = 2; return null;
                    case ":WRG:3P4": GroupAt(SelectedGroup).Channels = 3; return null;
                    case ":RNG:VLT:AUT": GroupAt(SelectedGroup).VoltRange = 0; return null;
                    case ":RNG:VLT:FIX": GroupAt(SelectedGroup).VoltRange = arg; return null;
                    case ":RNG:AMP:AUT": GroupAt(SelectedGroup).AmpRange = 0; return null;
                    case ":RNG:AMP:FIX": GroupAt(SelectedGroup).AmpRange = arg; return null;
                    case ":HMX:VLT:RNG": VoltHarmRange = arg; return null;
                    case ":HMX:VLT:SEQ": VoltHarmSeq = arg; return null;
                    case ":HMX:AMP:RNG": AmpHarmRange = arg; return null;
                    case ":HMX:AMP:SEQ": AmpHarmSeq = arg; return null;
                    case ":INT:MAN:RUN": case ":MOD:INT:RUN":
                        IntegratingSince ??= DateTime.UtcNow; return null;
                    case ":INT:MAN:STOP": case ":MOD:INT:STOP":
                        Integrated = TimeSpan.FromHours(Hours()); IntegratingSince = null; return null;
                    case ":INT:RESET": case ":MOD:INT:RESET":
                        Integrated = TimeSpan.Zero; IntegratingSince = IntegratingSince.HasValue ? DateTime.UtcNow : null; return null;
                }
                if (cmd.StartsWith(":SEL:CLR:GRP"))
                    GroupAt(int.Parse(cmd.Substring(12), CultureInfo.InvariantCulture)).Selected.Clear();
                else if (cmd.StartsWith(":SEL:"))
                {
                    string name = cmd.Substring(5);
                    GroupAt(SelectedGroup).Selected.Add(name == "VHM" ? (name, VoltHarmRange, VoltHarmSeq)
                        : name == "AHM" ? (name, AmpHarmRange, AmpHarmSeq) : (name, 0, 0));
                }
                // Other queries read 0; other settings (averaging, scaling, filters, modes) are taken
                // without effect on the signal.
                return cmd.EndsWith("?") ? "0" : null;
            }
        }

        private void Reset()
        {
            Groups.Clear();
            SelectedGroup = 1;
            GroupAt(1);
            VoltHarmRange = AmpHarmRange = 13;
            VoltHarmSeq = AmpHarmSeq = 0;
            Integrated = TimeSpan.Zero;
            IntegratingSince = null;
        }

        private Group GroupAt(int number)
        {
            if (!Groups.TryGetValue(number, out Group group))
                Groups.Add(number, group = new Group());
            return group;
        }

        private double Hours()
        {
            return (Integrated + (IntegratingSince.HasValue ? DateTime.UtcNow - IntegratingSince.Value : TimeSpan.Zero)).TotalHours;
        }
        #endregion

        #region Readings
        /// <summary>
        /// The groups take the fitted channels in turn, in group order, each as many as its wiring needs.
        /// </summary>
        private IEnumerable<(Group Group, int Channel)> Channels()
        {
            int channel = 1;
            foreach (Group group in Groups.Values)
                for (int i = 0; i < group.Channels && channel <= FittedChannels; i++)
                    yield return (group, channel++);
        }

        /// <summary>
        /// Data is always ready; a channel whose peak exceeds its group's fixed range sets an overload bit.
        /// </summary>
        private int Status()
        {
            int status = DVL | NDV;
            foreach (var (group, channel) in Channels())
            {
                if (group.AmpRange > 0 && Signal.Peak(true, channel) > RangePeak(true, group.AmpRange)) status |= OVA;
                if (group.VoltRange > 0 && Signal.Peak(false, channel) > RangePeak(false, group.VoltRange)) status |= OVV;
            }
            return status;
        }

        /// <summary>
        /// The peak of a range code. Both models' ranges run 1-2-5: PA4000 amps from code 2 = 0.1 A and
        /// volts from code 3 = 2 V, PA1000 amps from code 1 = 0.1 A and volts from code 1 = 10 V.
        /// </summary>
        private double RangePeak(bool amps, int code)
        {
            int step = Model == "PA4000" ? code - 2 : amps ? code - 1 : code + 2;
            double peak = new[] { 1.0, 2.0, 5.0 }[step % 3] * Math.Pow(10, step / 3);
            return amps ? peak / 10 : peak;
        }

        /// <summary>
        /// The :FRD? reply: per channel, one field per selection in the order received (a harmonic
        /// selection gives its block of magnitude and phase pairs).
        /// </summary>
        private string Readings()
        {
            var fields = new List<string>();
            double hours = Hours();
            foreach (var (group, channel) in Channels())
                foreach (var (name, range, seq) in group.Selected)
                    fields.AddRange(Signal.Values(name, channel, range, seq, hours)
                        .Select(x => x.ToString("0.00000E+00", CultureInfo.InvariantCulture)));
            return string.Join(",", fields);
        }
        #endregion
    }
}
