/*
 * Finds a virtual instrument by serial and drives a link as a caller would. Each step subscribes
 * to the link's completion event, starts the work and blocks until the event fires, failing the
 * test after 30 seconds.
 */
using System;
using System.Linq;
using System.Threading;
using PowerLink;
using Xunit;

namespace PowerStudio.Tests.PowerLink
{
    /// <summary>
    /// Drives a link as a caller does: upload the configuration, then take readings, waiting for
    /// the link's events.
    /// </summary>
    internal static class LinkRunner
    {
        public static ClsPMIdentity Virtual(string serial)
        {
            // Single throws unless exactly one identity has this serial.
            return new ClsInstManager(true).Identities.Single(x => x.SerialNum == serial);
        }

        public static void Configure(ClsInstLink link)
        {
            var done = new ManualResetEventSlim();
            EventHandler handler = (s, e) => done.Set();
            link.ConfigCompleteEvent += handler;
            link.PostConfig(true);
            Assert.True(done.Wait(30000), "configuration did not complete");
            link.ConfigCompleteEvent -= handler;
        }

        public static void Read(ClsInstLink link, int count = 1)
        {
            // AutoResetEvent clears itself after each WaitOne, so every loop pass waits for a new
            // reading rather than reusing the previous signal.
            var done = new AutoResetEvent(false);
            EventHandler handler = (s, e) => done.Set();
            link.NewDataAvailableEvent += handler;
            for (int i = 0; i < count; i++)
            {
                link.TakeReadings();
                Assert.True(done.WaitOne(30000), "no reading arrived");
            }
            link.NewDataAvailableEvent -= handler;
        }
    }
}
