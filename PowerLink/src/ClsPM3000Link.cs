using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using PowerLink.Logger;

namespace PowerLink
{
    //
    // This object is the communication object for the PM3000 series.
    //
    public class ClsPM3000Link : ClsInstLink
    {
        /// <summary>
        /// Data Status Flags of the PM3000
        /// </summary>
        internal enum PM3DataStatus
        {
            DVL = 0x01,
            NDV = 0x02,
            AVF = 0x04,
            OVV = 0x08,
            OVA = 0x10,
            END = 0x11
        }

        #region VARIABLES

        // Hardware ranges
        private ClsParam<Shunt>[] PM3Shunts = new ClsParam<Shunt>[]
        {
            new ClsParam<Shunt>(0, Shunt.Internal30A, "Internal"),
            new ClsParam<Shunt>(1, Shunt.Internal1A, "External")
        };
        private ClsRange[][] PM3AmpRanges = new ClsRange[][]
        {
            new ClsRange[]
            {
                new ClsRange(0, 200.0, "Auto"),
                new ClsRange(1, 0.05,"50mApk"),
                new ClsRange(2, 0.1,"100mApk"),
                new ClsRange(3, 0.2,"200mApk"),
                new ClsRange(4, 0.5,"500mApk"),
                new ClsRange(5, 1.0,"1Apk"),
                new ClsRange(6, 2.0,"2Apk"),
                new ClsRange(7, 5.0,"5Apk"),
                new ClsRange(8,10.0,"10Apk"),
                new ClsRange(9,20.0,"20Apk"),
                new ClsRange(10,50.0,"50Apk"),
                new ClsRange(11, 100.0,"100Apk"),
                new ClsRange(12,200.0,"200Apk")
            },
            new ClsRange[]
            {
                new ClsRange(0,2.5,"Auto"),
                new ClsRange(1, 0.05,"625uVpk"), // 50/80
                new ClsRange(2, 0.1,"1.25mVpk"),
                new ClsRange(3, 0.2,"2.5mVpk"),
                new ClsRange(4, 0.5,"6.25mVpk"),
                new ClsRange(5, 1.0,"12.5mVpk"),
                new ClsRange(6, 2.0,"25mVpk"),
                new ClsRange(7, 5.0,"62.5mVpk"),
                new ClsRange(8,10.0,"125mVpk"),
                new ClsRange(9,20.0,"250mVpk"),
                new ClsRange(10,50.0,"625mVpk"),
                new ClsRange(11, 100.0,"1.25Vpk"),
                new ClsRange(12,200.0,"2.5Vpk")
            }
        };
        private ClsRange[] PM3VoltRanges = new ClsRange[]
        {
            new ClsRange(0, 2000,"Auto"),
            new ClsRange(1, 0.5,"0.5Vpk"),
            new ClsRange(2, 1.0,"1Vpk"),
            new ClsRange(3, 2.0,"2Vpk"),
            new ClsRange(4, 5.0,"5Vpk"),
            new ClsRange(5, 10.0,"10Vpk"),
            new ClsRange(6, 20.0,"20Vpk"),
            new ClsRange(7, 50.0,"50Vpk"),
            new ClsRange(8, 100.0,"100Vpk"),
            new ClsRange(9,200.0,"200Vpk"),
            new ClsRange(10,500.0,"500Vpk"),
            new ClsRange(11,1000.0,"1000Vpk"),
            new ClsRange(12,2000.0,"2000Vpk")
        };
        private ClsParam<Mode>[] PM3Modes = new ClsParam<Mode>[]
        {
            new ClsParam<Mode>(0, Mode.NORMAL, "Normal")
        };
        private ClsParam<FreqSource>[] PM3FreqSources = new ClsParam<FreqSource>[]
        {
            new ClsParam<FreqSource>(0,FreqSource.VOLTAGE, "Voltage"),
            new ClsParam<FreqSource>(1,FreqSource.CURRENT, "Current"),
            new ClsParam<FreqSource>(2,FreqSource.EXT1, "External"),
            new ClsParam<FreqSource>(3,FreqSource.EXT2, "Slow Ext.")
        };
        private ClsParam<FreqRange>[] PM3FreqRanges = new ClsParam<FreqRange>[]
        {
            new ClsParam<FreqRange>(0, FreqRange.DEFAULT, "Default")
        };
        private ClsParam<Filter>[] PM3Filters = new ClsParam<Filter>[]
        {
            new ClsParam<Filter>(0,Filter.LOW, "Low"),
            new ClsParam<Filter>(1,Filter.HIGH, "High")
        };
        private ClsParam<Wiring>[] PM3Wiring = new ClsParam<Wiring>[]
        {
            new ClsParam<Wiring>(0, Wiring._1P2W, "1p2w"),
            new ClsParam<Wiring>(1, Wiring._1P3W, "1p3w"),
            new ClsParam<Wiring>(2, Wiring._3P3W, "3p3w"),
            new ClsParam<Wiring>(3, Wiring._3P4W, "3p4w"),            
        };

        #endregion // VARIABLES
        #region CONSTRUCTORS
        /// <summary>
        /// Constructor for the PM3000.
        /// </summary>
        public ClsPM3000Link() : base(new ClsPMIdentity(InstrumentType.PM3000))
        {
            InitClass();
        }

        /// <summary>
        /// Constructor for a PM3000 Power Meter
        /// </summary>
        /// <param name="PM3000"></param>
        public ClsPM3000Link(ClsPMIdentity PM3000)
            : base(PM3000)
        {
            // the additional work actions are handled asynchronously for all instruments
            MeasurementWorker.DoWork += new DoWorkEventHandler(MeasurementWorker_DoWork);

            // set the command delay and COM Timeout settings
            CommandDelay = 1000;    // command dealy in milliseconds used for commands issued that have a return value
            ComTimout = 25000;

            InitClass();
        }
        #endregion CONSTRUCTORS       
        #region METHODS
        /// <summary>
        /// General initialisation of the class.
        /// </summary>
        private void InitClass()
        {
            // Set the Ranges Lists 
            AmpRanges = PM3AmpRanges;
            VoltRanges = PM3VoltRanges;
            Shunts = PM3Shunts;
            Modes = PM3Modes;
            FreqSources = PM3FreqSources;
            FreqRanges = PM3FreqRanges;
            Filters = PM3Filters;
            WiringOptions = PM3Wiring;
        }

        /// <summary>
        /// Process all of the Harmonic Results for the given Measurement.
        /// PM3000 format: AVG_MAG_1, ANG_1, IRE_1, IIM_1, ... AVG_MAG_N, ANG_N, IRE_N, IIM_N NOTE: THERE IS NO DC DATA. When Single ophase set, data only for odd harmonics.
        /// </summary>
        /// <param name="Meas"></param>
        /// <param name="nPos"></param>
        /// <param name="Harmonic"></param>
        protected override void ExtractHarmResult(ClsMeasResults Results, MeasurementType Meas, ref int nPos, string[] sResults)
        {
            ClsHarmRes MeasRes = (ClsHarmRes)Results.MeasResultsDict[Meas]; // Harmonics are in the BRD at the end

            int Seq = ((ClsHarmMeasurement)MeasRes.MeasInfo).Seq;
            int Range = ((ClsHarmMeasurement)MeasRes.MeasInfo).Range;

            int LoopInc = 1;
            if (Seq == 1)
            {
                LoopInc = 2;
            }

            // NOTE: when Single Phase filter set, only every second harmonic is returned
            // hence the LoopInc and reduced rangeto take this into account. Status bits
            // updated up to 156. When disabled, will still send back all the values.
            MeasRes.Update(0, sResults[nPos++], "0.0");  // DC component IRE
            for (int i = 1; i <= Range; i += LoopInc)
            {
                try
                {
                    MeasRes.Update(i, sResults[nPos], sResults[nPos + 1]);
                }
                catch (Exception)
                {
                    MeasRes.Update(i, 0.0, 0.0);
                }
                nPos += 4;
            }

            nPos -= 2;
        }

        /// <summary>
        /// Get one of the standard (summary) results, from a particular channel.
        /// </summary>
        /// <param name="measType">Measurement Type.</param>
        /// <param name="channel">Instrument Channel Enum.</param>
        /// <returns>The result as a double.</returns>
        public override double GetStdResult(MeasurementType measType, InstChNum channel, ResType type = ResType.NOMINAL)
        {
            double retVal = 0.0;

            if (ResultsDict.ContainsKey(channel))              
            {
                if (ResultsDict[channel].ResultEnabled(measType))
                {
                    switch (measType)
                    {
                        case MeasurementType.Vdc:
                            if (ResultsDict[channel].ResultEnabled(MeasurementType.VHarm))  // Vdc is a flag to get DC component
                            {
                                retVal = ResultsDict[channel].GetHarmResult(MeasurementType.VHarm).GetMag(0);
                            }
                            break;

                        case MeasurementType.Adc:
                            if (ResultsDict[channel].ResultEnabled(MeasurementType.AHarm)) // Adc is a flag to get DC component
                            {
                                retVal = ResultsDict[channel].GetHarmResult(MeasurementType.AHarm).GetMag(0);
                            }
                            break;
                            
                        default:
                            retVal = base.GetStdResult(measType, channel, type);
                            break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Write the instrument configuration.                      
        /// N.B. Note this is the group num, not the group index for the instrument!
        /// N.B. Also note that any results dicts to be used by ExtractResults should
        /// be configured and cleared at the end of this function, as we don't know the results
        /// returning from the instrument until this function has been called and the measurement
        /// engine is started. We only know it is safe to destroy the results dict for ExtractResults
        /// after the measuremnt worker function has been called (ExtractResults is called from the 
        /// measurement worker).
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public override CommStatus WriteConfig(int group = 0)
        {
            group = 1; // PM3000 has only one group
            CommStatus retVal = CommStatus.OK;

            try
            {
                InitUploadProgressInfo(20);
                ClsGroup g = GroupConfig.GroupDict[group];

                // Write a group config

                ResetInstrument();

                // Disable Helpful
                WriteCmdDirect(":CFG 127, 1", 0);

                // Disable Ten Hz
                WriteCmdDirect(":CFG 275, 0", 0);

                // Clear Math Channels
                WriteCmdDirect(":SEL:CLR", 0);

                // Setup the meter for fixed averaging.
                WriteCmdDirect(":AVG:FIX 1", 0);

                // Go into normal mode
                WriteCmdDirect(":CFG 26, 0", 0);

                // Phases wiring
                WriteCmdDirect(":CFG 276, 1", 0);

                WriteCmdDirect(":CFG 17, 1", 0);

                // set true RMS ture
                WriteCmdDirect(":CFG 123, 1", 0);

                // Amps and Volts SCL:VLT and SCL:AMP
                Mode modeVal = g.OperatingMode;
                switch (modeVal)
                {
                    case Mode.NORMAL:
                        break;
                    case Mode.AM:
                        break;
                    case Mode.PWM:
                        break;
                    case Mode.INRUSH:
                        break;
                    case Mode.SBY:
                        break;
                    case Mode.INT:
                        break;
                    case Mode.CH:
                        break;
                    case Mode.VF:
                        break;
                    case Mode.LPCOMPL:
                        break;
                    default:
                        break;
                }

                //Setup Channels
                WriteWiring(g.WiringType);

                WriteCmdDirect(String.Format(":SCL:VLT {0}", g.VoltageScaling), 0);
                WriteCmdDirect(String.Format(":SCL:AMP {0}", g.CurrentScaling), 0);

                // Shunts
                Shunt shuntVal = g.ShuntType;
                if (shuntVal == Shunt.Internal1A)
                {
                    WriteCmdDirect(":SHU:EXT", 0);
                }
                else
                {
                    WriteCmdDirect(":SHU:INT", 0);
                }

                // Ranging (Auto or Fixed)
                WriteRanging(group);

                // Hi/Lo Freq Filtering
                Filter filterVal = g.FilterType;
                if (filterVal == Filter.HIGH)
                {
                    WriteCmdDirect(":HGH:ENB", 0);
                }
                else // Low Pass
                {
                    WriteCmdDirect(":HGH:DIS", 0);
                }

                // Freq source
                FreqSource freqSrcVal = g.FrequencySource;
                switch (freqSrcVal)
                {
                    case FreqSource.VOLTAGE:
                        WriteCmdDirect(":FSR:VLT", 0);
                        break;
                    case FreqSource.CURRENT:
                        WriteCmdDirect(":FSR:AMP", 0);
                        break;
                    case FreqSource.EXT1:
                        WriteCmdDirect(":FSR:EXT", 0);
                        break;
                    case FreqSource.EXT2:
                        WriteCmdDirect(":FSR:SLW", 0);
                        break;
                    default:
                        WriteCmdDirect(":FSR:VLT", 0);
                        break;
                }

                // activate selection of measurment channels
                for (InstChNum ch = g.FirstChanNumInGroup; ch <= g.LastChanNumInGroup; ch++)
                {
                    WriteCmdDirect(String.Format(":SEL:CH{0}", (int)ch), 0);
                }

                // Measurements
                foreach (KeyValuePair<MeasurementType, ClsMeasInfo> kvp in g.MeasConfig)
                {
                    if (kvp.Value.IsEnabled && kvp.Value.CommCmd != "")
                    {
                        WriteCmdDirect(kvp.Value.CommCmd, 0);
                    }
                }

                WriteCmdDirect(":BSE 30", 0);
            }
            catch (Exception ex)
            {
                ClsLogger.Error("PM3000 WriteConfig", "", ex.Message, ClsLogger.Levels.DEBUG);

                ReportCommError(CommStatus.WRITE_ERROR);
                return CommStatus.WRITE_ERROR;
            }

            return retVal;
        }

        /// <summary>
        /// This method is called to perform the asynchronous call on the instrument. Here the posting to instrument and getting of results
        /// is performed.
        /// </summary>
        /// <param name="sender">The object sending this command.</param>
        /// <param name="e">The event args.</param>
        [ExcludeFromCodeCoverage]
        protected internal override void MeasurementWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            // wait for the configuration process started in ConfigWorker_DoWork to complete
            while (ConfigWorker.IsBusy)
            {
                Thread.Sleep(50);
            }

            try
            {
                LastMeasStatus = Poll(40);

                if (LastMeasStatus == MeasStatus.POLL_TIMEOUT || LastMeasStatus == MeasStatus.COM_ERROR)
                {
                    ClsLogger.Error("ClsPM3000Link", "MeasurementWorker_DoWork", "Poll timeout or Comms error", ClsLogger.Levels.DEBUG);
                    return;
                }

                MeasResults = QueryString(":BRD?");

                if (MeasResults != null)
                {
                    ExtractResults(MeasResults);
                }
            }
            catch (Exception ex)
            {
                ClsLogger.Error("MeasurementWorker_DoWork PM3000", "2", ex.Message, ClsLogger.Levels.DEBUG);
            }
        }

        /// <summary>
        /// Test for new data, polling the instrument with timeout.
        /// </summary>
        /// <returns>Whether the poll was successful or timed out.</returns>
        protected override MeasStatus Poll(int nMaxPollTries)
        {
            String s = "";
            int nStatus = 0;
            MeasStatus retVal = MeasStatus.OK;

            // Attempt to poll the instrument endPollTime seconds, 
            // may be a better way of doing this, with the timeout on the query command and catching the exception.
            // it would be different for USB, GPIB and Eth implementations.
            int nTries = 0;

            //The Query is handled in two halves
            WriteCmdDirect("*TRG", 0);    // start acquisition
            while ((nStatus & (int)PM3DataStatus.NDV) == 0 && nTries++ < nMaxPollTries)
            {
                try
                {
                    Thread.Sleep(200);

                    //Update the Data Status
                    s = QueryString(":BSR?"); // conditon codes

                    Int32.TryParse(s, out nStatus);

                    if ((nStatus & (int)PM3DataStatus.OVA) > 0)
                    {
                        if ((nStatus & (int)PM3DataStatus.OVV) > 0)
                        {
                            retVal = MeasStatus.VOLTANDAMP_OVR;
                        }
                        else 
                        {
                            retVal = MeasStatus.CURRENT_OVR;
                        }
                    }
                    else if ((nStatus & (int)PM3DataStatus.OVV) > 0)
                    {
                        retVal = MeasStatus.VOLTAGE_OVR;
                    }
                }
                catch (Exception ex)
                {
                    ClsLogger.Error("Poll Error", "3001", ex.Message, ClsLogger.Levels.DEBUG);

                    retVal = MeasStatus.COM_ERROR;
                    ReportCommError(CommStatus.POLL_ERROR);
                    break;
                }
            } // while
            if (nTries > nMaxPollTries)
            {
                retVal = MeasStatus.POLL_TIMEOUT;
            }

            return retVal;
        }

        #endregion METHODS
    }
}
