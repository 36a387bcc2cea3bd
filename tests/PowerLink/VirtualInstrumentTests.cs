/*
 * Exercises PowerLink against its built-in virtual instruments. Each test gets a virtual identity
 * by serial and wraps it in a link for that model. It sets up channel groups and the measurements
 * wanted, calls LinkRunner.Configure, then makes one or more LinkRunner.Read calls and checks the
 * results against the simulated supply. Most tests start from SingleChannel and add harmonic, THD
 * or mode settings before Configure. The shared collection name keeps xUnit from running these
 * tests in parallel with others in that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PowerLink;
using Xunit;

namespace PowerStudio.Tests.PowerLink
{
    /// <summary>
    /// PowerLink's jobs on its built-in virtual instruments.
    /// </summary>
    [Collection("ClsInstManager")]
    public class VirtualInstrumentTests
    {
        /// <summary>
        /// Builds a connected link for the virtual unit with the given serial: a PA4000 identity
        /// gets ClsPA4000Link and any other model gets ClsPA1000Link. After the groups are cleared,
        /// group 1 is channel 1 wired 1P2W, and each listed measurement is switched on for it.
        /// Callers still run Configure before reading.
        /// </summary>
        private static ClsInstLink SingleChannel(string serial, params MeasurementType[] meas)
        {
            ClsPMIdentity id = LinkRunner.Virtual(serial);
            // The cast gives both branches of the conditional the common type ClsInstLink.
            ClsInstLink link = id.PMType == InstrumentType.PA4000 ? (ClsInstLink)new ClsPA4000Link(id) : new ClsPA1000Link(id);
            link.Connect();
            link.GroupConfig.ClearGroups();
            link.GroupConfig.SetWiring(InstChNum.Ch1, Wiring._1P2W, 1);
            foreach (MeasurementType m in meas)
                link.GroupConfig.SetStdMeasurement(m, true, 1);
            return link;
        }

        [Fact]
        public void Discovery_ListsThreeVirtualUnitsOfEachModelWithTheirChannels()
        {
            // The filter keeps only identities flagged IsVirtual, whatever else the manager finds.
            List<ClsPMIdentity> found = new ClsInstManager(true).Identities.Where(x => x.IsVirtual).ToList();

            // The serials are compared as sequences, so each model's units must come back in this
            // order.
            Assert.Equal(new[] { "Virtual20001", "Virtual20002", "Virtual20003" },
                found.Where(x => x.PMType == InstrumentType.PA1000).Select(x => x.SerialNum));
            Assert.Equal(new[] { "Virtual40001", "Virtual40002", "Virtual40003" },
                found.Where(x => x.PMType == InstrumentType.PA4000).Select(x => x.SerialNum));
            Assert.All(found.Where(x => x.PMType == InstrumentType.PA4000), x => Assert.Equal(4, x.FittedChannels.Count));
            // The first unit found must list Ch1 as its first fitted channel.
            Assert.Equal(InstChNum.Ch1, found.First().FittedChannels.Values[0].ChannelNum);
        }

        [Fact]
        public void ConfigureAndRead_GivesTheSimulatedSupply()
        {
            // The ranges describe the simulated supply: about 230 V and 1 A at 50 Hz. That puts
            // real power near 230 × 1 = 230 W, inside 225..235.
            ClsInstLink link = SingleChannel("Virtual20001", MeasurementType.Vrms, MeasurementType.Arms,
                MeasurementType.Watts, MeasurementType.Freq);
            LinkRunner.Configure(link);
            LinkRunner.Read(link, 2);

            // The status must be OK before the figures below count as a completed read.
            Assert.Equal(MeasStatus.OK, link.LastMeasStatus);
            Assert.InRange(link.GetStdResult(MeasurementType.Vrms, InstChNum.Ch1), 228, 232);
            Assert.InRange(link.GetStdResult(MeasurementType.Arms, InstChNum.Ch1), 0.98, 1.02);
            Assert.InRange(link.GetStdResult(MeasurementType.Watts, InstChNum.Ch1), 225, 235);
            Assert.InRange(link.GetStdResult(MeasurementType.Freq, InstChNum.Ch1), 49.5, 50.5);
            // Not enabled, so never read.
            Assert.Equal(0, link.GetStdResult(MeasurementType.VAr, InstChNum.Ch1));
        }

        [Fact]
        public void TwoGroups_SumTheirChannels()
        {
            // 1P3W takes two channels per group, so group 1 holds Ch1–Ch2 and group 2 starts at
            // Ch3 and holds Ch3–Ch4.
            ClsPMIdentity id = LinkRunner.Virtual("Virtual40001");
            var link = new ClsPA4000Link(id);
            link.GroupConfig.ClearGroups();
            link.GroupConfig.SetWiring(InstChNum.Ch1, Wiring._1P3W, 1);
            link.GroupConfig.SetWiring(InstChNum.Ch3, Wiring._1P3W, 2);
            // Sums and the same two measurements are switched on for each group, so each group has
            // its own sum.
            for (int group = 1; group <= 2; group++)
            {
                link.GroupConfig.SetSumResults(true, group);
                link.GroupConfig.SetStdMeasurement(MeasurementType.Watts, true, group);
                link.GroupConfig.SetStdMeasurement(MeasurementType.Vrms, true, group);
            }
            LinkRunner.Configure(link);
            LinkRunner.Read(link);

            Assert.Equal(2, link.GroupConfig.GetNumChansInGroup(2));
            for (int group = 1; group <= 2; group++)
            {
                InstChNum first = (InstChNum)link.GroupConfig.GetFirstChanNumInGroup(group);
                // first + 1 names the group's second channel: for group 2 that is Ch3 + 1, which
                // is Ch4.
                double channels = link.GetStdResult(MeasurementType.Watts, first) + link.GetStdResult(MeasurementType.Watts, first + 1);
                // Both are running means, so they agree to the noise of the simulated supply.
                Assert.InRange(link.GetSumResult(MeasurementType.Watts, group), channels - 0.5, channels + 0.5);
            }
            // Group 3 was never wired, so its sum comes back as NaN rather than 0.
            Assert.True(double.IsNaN(link.GetSumResult(MeasurementType.Watts, 3)));
        }

        [Fact]
        public void Harmonics_AndTheThdWorkedOutFromThem()
        {
            ClsInstLink link = SingleChannel("Virtual40002", MeasurementType.Arms);
            // Current harmonics and current THD are set up to order 15 on group 1, with the same
            // zero settings after the order.
            link.GroupConfig.SetHarmConfig(MeasurementType.AHarm, true, 15, 0, 0, 1);
            link.GroupConfig.SetThdConfig(MeasurementType.Athd, true, 15, 0, 0, 0, 1);
            LinkRunner.Configure(link);
            LinkRunner.Read(link);

            Dictionary<int, ClsHarmBaseResult> harms = link.GetHarmonicResult(MeasurementType.AHarm, InstChNum.Ch1);
            // Harmonics are keyed by order, and the fundamental carries the supply's 1 A.
            Assert.InRange(harms[1].MagAvg, 0.98, 1.02);
            // Range(2, 14) gives orders 2 through 15, the 14 harmonics above the fundamental up to
            // the set order. Each magnitude is squared for the root-sum-square.
            double sum = Enumerable.Range(2, 14).Sum(n => harms[n].MagAvg * harms[n].MagAvg);
            // Referred to the fundamental (Ref 0); the virtual unit averages this with its own figure.
            double thd = Math.Sqrt(sum) / harms[1].MagAvg * 100;
            // The band is ±10%. For example, a root-sum-square of 0.05 A on a 1 A fundamental
            // gives thd 5, so the reading must lie in 4.5..5.5.
            Assert.InRange(link.GetStdResult(MeasurementType.Athd, InstChNum.Ch1), thd * 0.9, thd * 1.1);
            // Voltage harmonics were never configured, so the lookup returns null.
            Assert.Null(link.GetHarmonicResult(MeasurementType.VHarm, InstChNum.Ch1));
            // Odd orders only, DC left out: the DC setting is read back as set, not the sequence.
            link.GroupConfig.SetThdConfig(MeasurementType.Athd, true, 15, 1, 0, 0, 1);
            Assert.Equal(0, link.GroupConfig.GetThdDCIncluded(MeasurementType.Athd, 1));
        }

        [Fact]
        public void Waveform_IsRebuiltFromTheHarmonicsByFft()
        {
            ClsInstLink link = SingleChannel("Virtual20002", MeasurementType.Vrms);
            link.GroupConfig.SetHarmConfig(MeasurementType.VHarm, true, 15, 0, 0, 1);
            LinkRunner.Configure(link);
            LinkRunner.Read(link);

            // The second argument is the DC level added to the rebuilt waveform: 0 here and 10
            // below.
            float[] wave = link.GetHarmonicWaveform(MeasurementType.VHarm, 0, InstChNum.Ch1);
            // The rebuilt waveform has 1024 samples.
            Assert.Equal(1024, wave.Length);
            // One cycle of a 230 V sine: peak 325 V, and it crosses zero once each way.
            Assert.InRange(wave.Max(), 315f, 335f);
            Assert.InRange(wave.Min(), -335f, -315f);
            // A crossing is a sign change between neighbouring samples, with % 1024 wrapping the
            // last sample back to the first. One cycle gives exactly two.
            Assert.Equal(2, Enumerable.Range(0, 1024).Count(i => Math.Sign(wave[i]) != Math.Sign(wave[(i + 1) % 1024])));
            // A DC component lifts the whole waveform.
            float[] lifted = link.GetHarmonicWaveform(MeasurementType.VHarm, 10, InstChNum.Ch1);
            // Only the peaks are compared: a DC level of 10 must raise the peak by 10 V to within
            // 0.01.
            Assert.InRange(lifted.Max() - wave.Max(), 9.99f, 10.01f);
        }

        [Fact]
        public void Uncertainty_IsASmallShareOfTheReading()
        {
            ClsInstLink link = SingleChannel("Virtual20003", MeasurementType.Vrms, MeasurementType.Watts, MeasurementType.PF,
                MeasurementType.Arms, MeasurementType.Freq);
            LinkRunner.Configure(link);
            LinkRunner.Read(link);

            // 2.3 is 1% of the roughly 230 V and 230 W readings, so each uncertainty must be
            // positive but under 1% of its reading.
            double volts = link.GetStdUncertainty(MeasurementType.Vrms, InstChNum.Ch1);
            double watts = link.GetStdUncertainty(MeasurementType.Watts, InstChNum.Ch1);
            Assert.InRange(volts, 0.01, 2.3);
            Assert.InRange(watts, 0.01, 2.3);
            // Ch2 is in no group, so its uncertainty comes back as 0.
            Assert.Equal(0, link.GetStdUncertainty(MeasurementType.Vrms, InstChNum.Ch2));
        }

        [Fact]
        public void Integrator_RunsStopsAndResetsInIntegratorMode()
        {
            ClsInstLink link = SingleChannel("Virtual40003", MeasurementType.WHr, MeasurementType.Hr);
            // Integrator mode has to be set before Configure for the start, stop and reset calls
            // below to act.
            link.GroupConfig.SetOperatingMode(Mode.INT, 1);
            LinkRunner.Configure(link);

            link.IntegratorStart();
            // The pause gives the integrator time to build up energy that the read can see.
            System.Threading.Thread.Sleep(300);
            LinkRunner.Read(link);
            double running = link.GetStdResult(MeasurementType.WHr, InstChNum.Ch1);
            Assert.True(running > 0, "energy accumulates while the integrator runs");

            link.IntegratorStop();
            LinkRunner.Read(link);
            double stopped = link.GetStdResult(MeasurementType.WHr, InstChNum.Ch1);
            System.Threading.Thread.Sleep(300);
            LinkRunner.Read(link);
            // Reading again 300 ms after the stop must give the same energy to nine decimal
            // places, which shows accumulation has halted.
            Assert.Equal(stopped, link.GetStdResult(MeasurementType.WHr, InstChNum.Ch1), 9);

            link.IntegratorReset();
            LinkRunner.Read(link);
            // Reset only has to bring the energy below the stopped figure; zero is not required.
            Assert.True(link.GetStdResult(MeasurementType.WHr, InstChNum.Ch1) < stopped);
        }
    }
}
