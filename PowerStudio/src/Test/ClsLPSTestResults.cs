/*
 * Holds the summary of the window that ClsLPSTest selects, between a third of the cursor time and
 * the cursor: time-weighted averages, minima and maxima of each reading, a weighted watts
 * uncertainty and a mean sample spacing. UpdateValues recomputes everything from the owning test's
 * reading lists each time it is called. The owning test calls it after each new point and each
 * cursor move, before raising the pass-check notifications that read these values.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace PowerStudio.Test
{
    public partial class ClsLPSTest : ClsTestBase
    {
        // This class is used to store all the results acquired
        // over the test period. It handles averaging values
        // in a weighted manner (i.e. averages are weighted for
        // the amount of time each value is applicable)

        public class ClsTestResults
        {
            /// <summary>
            /// Owning test; its reading lists are queried again on every update.
            /// </summary>
            private ClsLPSTest MainTest;
            /// <summary>
            /// Set to the window's duration divided by its point count, which is an average
            /// spacing; for example, 0.1 h over 360 points gives 1 s.
            /// </summary>
            public TimeSpan IntervalMax { get; private set; }
            public double VoltsAverage { get; private set; }
            public double VoltsMin { get; private set; }
            public double VoltsMax { get; private set; }
            public double WattsAverage { get; private set; }
            public double WattsMin { get; private set; }
            public double WattsMax { get; private set; }
            /// <summary>
            /// Time-weighted average of the points' Ures, in watts.
            /// </summary>
            public double WattsTotalUncertainty { get; private set; }
            public double TURAverage { get; private set; }
            public double TURMin { get; private set; }
            public double TURMax { get; private set; }
            public double AmpsAverage { get; private set; }
            public double AmpsMin { get; private set; }
            public double AmpsMax { get; private set; }
            public double FreqAverage { get; private set; }
            public double FreqMin { get; private set; }
            public double FreqMax { get; private set; }
            public double PFAverage { get; private set; }
            public double PFMin { get; private set; }
            public double PFMax { get; private set; }
            public double VcfAverage { get; private set; }
            public double VcfMin { get; private set; }
            public double VcfMax { get; private set; }
            public double AcfAverage { get; private set; }
            public double AcfMin { get; private set; }
            public double AcfMax { get; private set; }
            public double VthcAverage { get; private set; }
            public double VthcMin { get; private set; }
            public double VthcMax { get; private set; }

            /// <summary>
            /// Rebuilds all values in one pass over the window. With an empty window it returns
            /// without changing anything, so the previous values stay.
            /// </summary>
            public void UpdateValues()
            {
                List<LPSTimeSpanPoint> points = MainTest.LastTwoThirdsOfReadings;
                if (points.Count > 0)
                {
                    
                    
                    
                    // Weights start from the last first-third point. Readings recorded live start
                    // at zero elapsed time, so the first third has a point whenever the window
                    // does.
                    TimeSpan Offset = MainTest.FirstThirdOfReadings.Last().Time;
                    // The span is taken before the loop, since Offset moves forward with each
                    // point.
                    TimeSpan timeIncrement = points.Last().Time - Offset;
                    double totalHours = timeIncrement.TotalHours;
                    for (int i = 0; i < points.Count; i++)
                    {
                        LPSTimeSpanPoint p = points[i];
                        TimeSpan HourSpan = (p.Time - Offset);

                        double hours = HourSpan.TotalHours;
                        
                        // The first point seeds the minimum and maximum and starts each running
                        // sum.
                        if (i == 0)
                        {
                            
                            VthcAverage = hours * p.Vthc;
                            VthcMin = VthcMax = p.Vthc;
                            AcfAverage = hours * p.Acf;
                            AcfMin = AcfMax = p.Acf;
                            VcfAverage = hours * p.Vcf;
                            VcfMin = VcfMax = p.Vcf;
                            PFAverage = hours * p.PF;
                            PFMin = PFMax = p.PF;
                            FreqAverage = hours * p.Freq;
                            FreqMin = FreqMax = p.Freq;
                            AmpsAverage = hours * p.Amps;
                            AmpsMin = AmpsMax = p.Amps;
                            TURAverage = hours * p.TUR;
                            TURMin = TURMax = p.TUR;
                            VoltsAverage = hours * p.Volts;
                            VoltsMin = VoltsMax = p.Volts;
                            WattsAverage = hours * p.Watts;
                            WattsMin = WattsMax = p.Watts;
                            WattsTotalUncertainty = hours * p.Ures;
                        }
                        else
                        {
                            VoltsMax = (VoltsMax > p.Volts) ? VoltsMax : p.Volts;
                            VoltsMin = (VoltsMin < p.Volts) ? VoltsMin : p.Volts;
                            VoltsAverage += (hours * p.Volts);

                            WattsMax = (WattsMax > p.Watts) ? WattsMax : p.Watts;
                            WattsMin = (WattsMin < p.Watts) ? WattsMin : p.Watts;
                            WattsAverage += (hours * p.Watts);

                            WattsTotalUncertainty += (hours * p.Ures);

                            TURMax = (TURMax > p.TUR) ? TURMax : p.TUR;
                            TURMin = (TURMin < p.TUR) ? TURMin : p.TUR;
                            TURAverage += (hours * p.TUR);

                            AmpsMax = (AmpsMax > p.Amps) ? AmpsMax : p.Amps;
                            AmpsMin = (AmpsMin < p.Amps) ? AmpsMin : p.Amps;
                            AmpsAverage += (hours * p.Amps);

                            PFMax = (PFMax > p.PF) ? PFMax : p.PF;
                            PFMin = (PFMin < p.PF) ? PFMin : p.PF;
                            PFAverage += (hours * p.PF);

                            FreqMax = (FreqMax > p.Freq) ? FreqMax : p.Freq;
                            FreqMin = (FreqMin < p.Freq) ? FreqMin : p.Freq;
                            FreqAverage += (hours * p.Freq);

                            VthcMax = (VthcMax > p.Vthc) ? VthcMax : p.Vthc;
                            VthcMin = (VthcMin < p.Vthc) ? VthcMin : p.Vthc;
                            VthcAverage += (hours * p.Vthc);


                            AcfMax = (AcfMax > p.Acf) ? AcfMax : p.Acf;
                            AcfMin = (AcfMin < p.Acf) ? AcfMin : p.Acf;
                            AcfAverage += (hours * p.Acf);

                            VcfMax = (VcfMax > p.Vcf) ? VcfMax : p.Vcf;
                            VcfMin = (VcfMin < p.Vcf) ? VcfMin : p.Vcf;
                            VcfAverage += (hours * p.Vcf);

                        }
                        // The next point's weight runs from this point's time.
                        Offset = p.Time;

                    }
                     
                    // Dividing the weighted sums by the span turns them into averages; for
                    // example, 0.1 h at 10 W and 0.1 h at 12 W give 11 W.
                    VthcAverage = VthcAverage/totalHours;
                    PFAverage = PFAverage/totalHours;
                    VoltsAverage = VoltsAverage/totalHours;
                    WattsAverage = WattsAverage/totalHours;
                    WattsTotalUncertainty = WattsTotalUncertainty/totalHours;
                    TURAverage = TURAverage/totalHours;
                    AmpsAverage = AmpsAverage/totalHours;
                    FreqAverage = FreqAverage/totalHours;
                    AcfAverage = AcfAverage/totalHours;
                    VcfAverage = VcfAverage/totalHours;
                    IntervalMax = TimeSpan.FromHours(totalHours / points.Count);
                }
            }
          

            /// <summary>
            /// Only stores the owning test; the values stay at zero until UpdateValues sees a
            /// non-empty window.
            /// </summary>
            public ClsTestResults(ClsLPSTest test)
            {
                MainTest = test;
            }
        };
    }
}
