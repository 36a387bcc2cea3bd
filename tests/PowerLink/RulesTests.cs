using System;
using System.Linq;
using PowerLink;
using Xunit;

// PowerLink keeps its discovery lists and averaging settings in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PowerStudio.Tests.PowerLink
{
    /// <summary>
    /// The rules and error paths that discovery and reading rest on.
    /// </summary>
    [Collection("ClsInstManager")]
    public class RulesTests
    {
        [Fact]
        public void Discovery_SkipsAnEnabledSerialPortThatIsNotThere()
        {
            Environment.SetEnvironmentVariable("VISA_ASRL42", "/dev/no-such-port");
            ClsInstManager.AddCOMInterface(42);
            try
            {
                var manager = new ClsInstManager(true);

                Assert.Equal(6, manager.nNumOfPMs);
                Assert.All(manager.Identities, x => Assert.True(x.IsVirtual));
                Assert.Contains(ClsInstManager.ListAvailableCOMs(), x => x.Item1 == "COM42" && x.Item2 == 42);
            }
            finally
            {
                ClsInstManager.DisableCOMInterfaces();
                Environment.SetEnvironmentVariable("VISA_ASRL42", null);
            }
        }

        [Fact]
        public void Averaging_KeepsTheLastSampleSizeReadings_AndAutoRestartsOnAStep()
        {
            var link = new ClsPA1000Link(LinkRunner.Virtual("Virtual20001"));
            try
            {
                link.ResetAveraging(2);
                var fixedWindow = new ClsHarmBaseResult(10, 0);
                fixedWindow.Update(20, 0);
                fixedWindow.Update(30, 0);
                Assert.Equal(25, fixedWindow.MagAvg, 9);

                // Automatic averaging starts again when a reading moves by more than 5 %.
                link.ResetAveraging(0);
                var auto = new ClsHarmBaseResult(100, 0);
                auto.Update(102, 0);
                Assert.Equal(101, auto.MagAvg, 9);
                auto.Update(200, 0);
                Assert.Equal(200, auto.MagAvg, 9);
            }
            finally
            {
                link.ResetAveraging(0);
            }
        }
    }
}
