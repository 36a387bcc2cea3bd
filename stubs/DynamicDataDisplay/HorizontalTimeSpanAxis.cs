// Stand-in for the chart library's time-span axis: only the conversion of times to X values.
using System;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// A horizontal axis of elapsed time.
    /// </summary>
    public class HorizontalTimeSpanAxis
    {
        /// <summary>
        /// The X value of a time: its length in seconds.
        /// </summary>
        public double ConvertToDouble(TimeSpan time)
        {
            return time.TotalSeconds;
        }
    }
}
