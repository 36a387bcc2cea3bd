using System;
using System.Collections.Generic;

namespace PowerLink
{
    /// <summary>
    /// Averaging and zero-blanking settings shared by every link in the process, and the running
    /// mean that the results use.
    /// </summary>
    internal static class ClsMeasUtils
    {
        /// <summary>
        /// When set, a result restarts its average on a change of more than 5%.
        /// </summary>
        public static bool AutoAveraging = true;

        /// <summary>
        /// The number of readings in the running mean.
        /// </summary>
        public static int SampleSize = 8;

        /// <summary>
        /// When set, readings in a blanked voltage or current band are hidden.
        /// </summary>
        public static bool ZeroBlankingEnabled = false;

        /// <summary>
        /// Adds a reading to the queue and returns the mean of the last SampleSize readings.
        /// total is the running sum of the queue; it starts again from zero when the queue has
        /// been cleared.
        /// </summary>
        public static double CalcNewAverage(double value, Queue<double> q, ref double total)
        {
            if (q.Count == 0)
                total = 0.0;
            q.Enqueue(value);
            total += value;
            while (q.Count > Math.Max(SampleSize, 1))
                total -= q.Dequeue();
            return total / q.Count;
        }
    }
}
