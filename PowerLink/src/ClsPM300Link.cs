using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using PowerLink.Logger;

namespace PowerLink
{
    /// <summary>
    /// This class is support the PM300.
    /// </summary>
    public class ClsPM300Link : ClsInstLink
    {
        /// <summary>
        /// Data Status Flags of the PM300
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
                new ClsRange(1, 0.1,"100mApk"),
                new ClsRange(2, 0.3,"300mApk"),
                new ClsRange(3, 0.9,"900mApk"),
                new ClsRange(4, 2.7,"2.7Apk"),
                new ClsRange(5, 8.1,"8.1Apk"),
                new ClsRange(6, 24.3,"24.3Apk"),
                new ClsRange(7, 72.9,"72.9Apk"),
                new ClsRange(8, 200.0,"200Apk")
            },
            new ClsRange[]
            {
                new ClsRange(0, 200.0, "Auto"),
                new ClsRange(1, 0.1, "1.25mVpk"),
                new ClsRange(2, 0.3, "3.75mVpk"),
                new ClsRange(3, 0.8999999999999999, "11.25mVpk"),
                new ClsRange(4, 2.7, "33.75mVpk"),
                new ClsRange(5, 8.0, "101mVpk"),
                new ClsRange(6, 24.0, "303mVpk"),
                new ClsRange(7, 72.9, "91.1mVpk"),
                new ClsRange(8, 200.0,"2.5Vpk")
            }
        };
        private ClsRange[] PM3VoltRanges = new ClsRange[]
        {
            new ClsRange(0, 1000,"Auto"),
            new ClsRange(1, 7.5,"7.5Vpk"),
            new ClsRange(2, 15.0,"15Vpk"),
            new ClsRange(3, 30.0,"30Vpk"),
            new ClsRange(4, 60.0,"60Vpk"),
            new ClsRange(5, 120.0,"120Vpk"),
            new ClsRange(6, 240.0,"240Vpk"),
            new ClsRange(7, 480.0,"480Vpk"),
            new ClsRange(8, 1000.0,"1000Vpk")
        };
        private ClsParam<Mode>[] PM3Modes = new ClsParam<Mode>[]
        {
            new ClsParam<Mode>(0, Mode.NORMAL, "Normal"),
        };
        private ClsParam<FreqSource>[] PM3FreqSources = new ClsParam<FreqSource>[]
        {
            new ClsParam<FreqSource>(0,FreqSource.EXT1, "Auto"),
            new ClsParam<FreqSource>(1,FreqSource.VOLTAGE, "Voltage"),
            new ClsParam<FreqSource>(2,FreqSource.CURRENT, "Current")
        };
        private ClsParam<FreqRange>[] PM3FreqRanges = new ClsParam<FreqRange>[]
        {
            new ClsParam<FreqRange>(0, FreqRange.DEFAULT, "Default"),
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
        /// Constructor for the PM300.
        /// </summary>
        public ClsPM300Link() : base(new ClsPMIdentity(InstrumentType.PM300))
        {
            InitClass();            
        }

        /// <summary>
        /// Constructor for a PM300 Power Meter
        /// </summary>
        /// <param name="PM300"></param>
        public ClsPM300Link(ClsPMIdentity PM300)
            : base(PM300)
        {
            // the additional work actions are handled asynchronously for all instruments
            MeasurementWorker.DoWork += new DoWorkEventHandler(MeasurementWorker_DoWork);

            // set the command delay and COM Timeout settings
            CommandDelay = 500;    // command dealy in milliseconds used for commands issued that have a return value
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
            WiringOptions = PM3Wiring;
        }

        /// <summary>
        /// Override of the base class processing of results. 
        /// 
        /// It applies to a full set of results returned from the instrument as a single string. 
        /// Each results contains the string `instrument lable` for the query which was posted
        /// in the the config upload process. By convention, the 
        /// start of the label is the name of the measurement in capitals, followed by any other 
        /// fields delimited by a "_" char. Eg "VRMS_AC" returns the voltage RMS measurement of the AC component, 
        /// and the query returns a 
        /// scalar result. "ICF_AC_DC" returns the current inrush factor for the AC/DC measurement, and is a
        /// scalar result. "VFMG_MAG" returns the voltage fundamental for the harmonic voltage measuement, and is a
        /// harmonic result. In this case a label of "VFMG_MAG_IRE_PHS" would return Real, Imag, Mag and Az results
        /// for the fundamental.
        /// Results are delimited with a comma. Harmonic results are grouped. This function sorts out 
        /// the structure of the results and passes them to the *measurement result classes*.
        /// This function is called as a callback after starting a measurement with QueryAsync.
        ///  </summary>
        /// <param name="ResultsString"></param>
        protected override void ExtractResults(String ResultsString)
        {
            String[] resultsArr = null;
            int nPos = 0;
            int Ch = GroupConfig.GroupDict[1].NumChansInGroup;

            try
            {
                // Split into an array.
                resultsArr = ResultsString.Split(new char[] { ',' });

                // Harmonic Measurements returns interleaved values. And requires knowing
                // some data from the V and A harmonic Measurement States

                foreach (KeyValuePair<MeasurementType, ClsResult> kvpRef in ResultsDict[InstChNum.Ch1].MeasResultsDict)
                {
                    foreach (KeyValuePair<InstChNum, ClsMeasResults> kvpChan in ResultsDict)
                    {
                        ClsResult res = kvpChan.Value.MeasResultsDict[kvpRef.Key];

                        if (res.MeasInfo.IsEnabled && !res.MeasInfo.IsComputed)
                        {
                            ExtractStdResult(kvpChan.Value, kvpRef.Key, ref nPos, resultsArr);
                        }                        

                    }
                }

                // Set the starting positon the harmonic extraction 
                // Accounting for two rows of instantaneous values of Wiremax+1 that is Neutral and Gnd/Case
                if (ResultsDict[InstChNum.Ch1].MeasResultsDict.ContainsKey(MeasurementType.VHarm))
                {
                    ClsHarmMeasurement harm = (ClsHarmMeasurement)ResultsDict[InstChNum.Ch1].MeasResultsDict[MeasurementType.VHarm].MeasInfo;
                    if (harm.IsEnabled && !harm.IsComputed)
                    {
                        nPos += (2 * Ch);
                    }
                }
                if (ResultsDict[InstChNum.Ch1].MeasResultsDict.ContainsKey(MeasurementType.AHarm))
                {
                    ClsHarmMeasurement harm = (ClsHarmMeasurement)ResultsDict[InstChNum.Ch1].MeasResultsDict[MeasurementType.AHarm].MeasInfo;
                    if (harm.IsEnabled && !harm.IsComputed)
                    {
                        nPos += (2 * Ch);
                    }
                }

                //
                // At this point we are at the end of Standard measurements and any instanteous measurments at the start of the
                // result line.
                //
                int nHarmPos = nPos;
                foreach (KeyValuePair<MeasurementType, ClsResult> kvpHarmRef in ResultsDict[InstChNum.Ch1].MeasResultsDict)
                {
                    foreach (KeyValuePair<InstChNum, ClsMeasResults> kvpHarmChan in ResultsDict)
                    {
                        ClsResult resHarm = kvpHarmChan.Value.MeasResultsDict[kvpHarmRef.Key];

                        if ((kvpHarmRef.Key == MeasurementType.VHarm || kvpHarmRef.Key == MeasurementType.AHarm) &&
                            resHarm.MeasInfo.IsEnabled && !resHarm.MeasInfo.IsComputed)
                        {
                            ExtractHarmResult(kvpHarmChan.Value, kvpHarmRef.Key, ref nHarmPos, resultsArr);

                        }
                    }
                }

                // Process the results in the results dictionary into measurements and writes it to
                // the reference measurement details
                ProcessResults();
            }
            catch (Exception ex)
            {
                ClsLogger.Error("PM300ExtractResults", String.Format("PM300MeasResults: |{0}| length {1} Count {2} Pos {3}", ResultsString, ResultsString.Length, resultsArr.Count(), nPos), ex.Message, ClsLogger.Levels.DEBUG);
                throw;
            }
        }

        /// <summary>
        /// Process all of the Harmonic Results for the given Type.
        /// PM300 format: AMAG_1, AAIM_1, ... AMAG_N, AAIM_N, VMAG_1, VAIM_1, ... VMAG_N, VAIM_N NOTE: THERE IS NO DC DATA
        /// </summary>
        /// <param name="Meas"></param>
        /// <param name="nPos"></param>
        /// <param name="Harmonic"></param>
        protected override void ExtractHarmResult(ClsMeasResults Results, MeasurementType Meas, ref int nPos, string[] sResults)
        {
            ClsHarmMeasurement AMeas = (ClsHarmMeasurement)Results.MeasResultsDict[MeasurementType.AHarm].MeasInfo;
            ClsHarmMeasurement VMeas = (ClsHarmMeasurement)Results.MeasResultsDict[MeasurementType.VHarm].MeasInfo;
            ClsHarmRes MeasRes = (ClsHarmRes)Results.MeasResultsDict[Meas];

            int MaxHarmonic = VMeas.Range > AMeas.Range ? VMeas.Range : AMeas.Range;
            int Ch = GroupConfig.GroupDict[1].NumChansInGroup;

            int LoopInc = 1;
            if (VMeas.Seq == 1 && AMeas.Seq == 1)
            {
                LoopInc = 2;
            }

            // Offset to theals result, taking into account the preceding result measurements and time stamp.
            int HarmOffset = 0;
            if (VMeas.IsEnabled && !VMeas.IsComputed)
            {
                ++HarmOffset;
            }
            if (AMeas.IsEnabled && !AMeas.IsComputed)
            {
                ++HarmOffset;
            }

            var harmVOffset = nPos;
            if (Meas == MeasurementType.AHarm)
            {
                harmVOffset = nPos + Ch + (MaxHarmonic * Ch);
            }
            var harmAMagOffset = nPos + 2 * (Ch + (MaxHarmonic * Ch)) + HarmOffset;
            if (Meas == MeasurementType.AHarm)
            {
                harmAMagOffset += (MaxHarmonic * Ch);
            }

            for (var i = 0; i <= MaxHarmonic; i += LoopInc)
            {
                try
                {
                    if (i == 0)
                    {
                        MeasRes.Update(i, sResults[harmVOffset], "0.0");
                    }
                    else
                    {
                        MeasRes.Update(i, sResults[harmVOffset + (i * Ch)], sResults[harmAMagOffset + (i * Ch)]);      
                    }
                }
                catch (Exception)
                {
                    MeasRes.Update(i, 0.0, 0.0);
                }
            }

            // Update the position by 4 rows plus the time stamp
            nPos = nPos + (2 * Ch) + (2 * MaxHarmonic * Ch) + HarmOffset + (2 * MaxHarmonic * Ch);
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
            group = 1; // PM300 has only one group
            CommStatus retVal = CommStatus.OK;

            try
            {
                InitUploadProgressInfo(11);
                ClsGroup g = GroupConfig.GroupDict[group];

                ResetInstrument();

                // Clear Math Channels
                WriteCmdDirect(":SEL:CLR", 0);

                // Setup the meter for fixed averaging.
                WriteCmdDirect(":AVG:FIX 1", 0);

                // Go into the correct measurement mode -this is probably overkill
                WriteCmdDirect(":CFG 35, 1", 0);

                //Go into normal mode
                WriteCmdDirect(":CFG 26, 1", 0);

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

                WriteWiring(g.WiringType); 

                //Setup Channels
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

                FreqSource freqSrcVal = g.FrequencySource;
                switch (freqSrcVal)
                {
                    case FreqSource.VOLTAGE:
                        WriteCmdDirect(":FSR:FIX:VLT", 0);
                        break;
                    case FreqSource.CURRENT:
                        WriteCmdDirect(":FSR:FIX:AMP", 0);
                        break;
                    case FreqSource.EXT1:
                        WriteCmdDirect(":FSR:AUT", 0);
                        break;
                    default:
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

                WriteCmdDirect(":DSE 26", 0);
            }
            catch (Exception ex)
            {
                ClsLogger.Error("PM300 WriteConfig", "", ex.Message, ClsLogger.Levels.DEBUG);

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
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

            // wait for the configuration process started in ConfigWorker_DoWork to complete
            while (ConfigWorker.IsBusy)
            {
                Thread.Sleep(50);
            }

            try
            {
                LastMeasStatus = Poll(30);

                if (LastMeasStatus == MeasStatus.POLL_TIMEOUT || LastMeasStatus == MeasStatus.COM_ERROR)
                {
                    ClsLogger.Error("ClsPM300Link", "MeasurementWorker_DoWork", "Poll timeout or Comms error", ClsLogger.Levels.DEBUG);
                    return;
                }

                MeasResults = QueryString(":FRD?");

                if (MeasResults != null)
                {
                    ExtractResults(MeasResults);
                }

            }
            catch (Exception ex)
            {
                ClsLogger.Error("MeasurementWorker_DoWork PM300", "2", ex.Message, ClsLogger.Levels.DEBUG);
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
                    s = QueryString(":DSR?"); // conditon codes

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
