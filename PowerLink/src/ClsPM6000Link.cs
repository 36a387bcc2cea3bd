using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using NationalInstruments.VisaNS;
using PowerLink.Logger;
using System.Resources;
using System.Threading;

namespace PowerLink
{
    public class ClsPM6000Link : ClsInstLink
    {
        /// <summary>
        /// Shunt choices offered for this instrument. The first number of each entry is the index
        /// that selects the matching row of PM6AmpRanges, so both tables must keep the same order.
        /// </summary>
        private ClsParam<Shunt>[] PM6Shunts = new ClsParam<Shunt>[]
            {
                new ClsParam<Shunt>(0, Shunt.Internal30A, "Mellato(30A)"),
                new ClsParam<Shunt>(1, Shunt.Internal1A, "Mellato(1A)"),
                new ClsParam<Shunt>(2, Shunt.PA4External, "External")
            };

        /// <summary>
        /// One range table per shunt, indexed in the same order as PM6Shunts. In each table entry 0
        /// is Auto and carries the top value of that table, for example 250 for the 30A shunt and 5
        /// for the 1A shunt.
        /// </summary>
        private ClsRange[][] PM6AmpRanges = new ClsRange[][]
            {
                //{Range,Value,Description}
                new ClsRange[] //Internal 30A
                { 
                    new ClsRange(0, 250, "Auto"), 
                    new ClsRange(1, 0.5, "500mApk"), 
                    new ClsRange(2, 1, "1Apk"), 
                    new ClsRange(3, 2.5, "2.5Apk"), 
                    new ClsRange(4, 5, "5Apk"), 
                    new ClsRange(5, 10, "10Apk"), 
                    new ClsRange(6, 25, "25Apk"), 
                    new ClsRange(7, 50, "50Apk"), 
                    new ClsRange(8, 100, "100Apk"), 
                    new ClsRange(9, 250, "250Apk")
                },
                new ClsRange[] //Internal 1A
                { 
                    new ClsRange(0, 5, "Auto"),
                    new ClsRange(1, 0.01, "10mApk"), 
                    new ClsRange(2, 0.02, "20mApk"), 
                    new ClsRange(3, 0.05, "50mApk"), 
                    new ClsRange(4, 0.1, "100mApk"), 
                    new ClsRange(5, 0.2, "200mApk"), 
                    new ClsRange(6, 0.5, "500mApk"), 
                    new ClsRange(7, 1, "1Apk"), 
                    new ClsRange(8, 2, "2Apk"), 
                    new ClsRange(9, 5, "5Apk")
                },
                new ClsRange[] //External
                { 
                    new ClsRange(0, 200, "Auto"),
                    new ClsRange(1, 0.4, "5mVpk"), 
                    new ClsRange(2, 0.8, "10mVpk"), 
                    new ClsRange(3, 2, "25mVpk"), 
                    new ClsRange(4, 4, "50mVpk"), 
                    new ClsRange(5, 8, "100mVpk"), 
                    new ClsRange(6, 20, "250mVpk"), 
                    new ClsRange(7, 40, "500mVpk"), 
                    new ClsRange(8, 80, "1Vpk"), 
                    new ClsRange(9, 200, "2.5Vpk")
                }
            };

        /// <summary>
        /// Voltage ranges. Auto (entry 0) carries the top value, 2000, the same as the highest
        /// fixed range.
        /// </summary>
        private ClsRange[] PM6VoltRanges = new ClsRange[]
            {
                new ClsRange(0, 2000, "Auto"),
                new ClsRange(1, 5, "5Vpk"),
                new ClsRange(2, 10, "10Vpk"),
                new ClsRange(3, 20, "20Vpk"),
                new ClsRange(4, 50, "50Vpk"),
                new ClsRange(5, 100, "100Vpk"),
                new ClsRange(6, 200, "200Vpk"),
                new ClsRange(7, 500, "500Vpk"),                
                new ClsRange(8, 1000, "1000Vpk"),                
                new ClsRange(9, 2000, "2000Vpk")
            };

        private ClsParam<Mode>[] PM6Modes = new ClsParam<Mode>[]
            {
                new ClsParam<Mode>(0, Mode.NORMAL, "Normal"),
                new ClsParam<Mode>(1, Mode.AM, "Ballast"),
                new ClsParam<Mode>(2, Mode.PWM, "PWM"),
                new ClsParam<Mode>(3, Mode.INT, "Integrator")
            };

        private ClsParam<FreqSource>[] PM6FreqSources = new ClsParam<FreqSource>[]
            {
                new ClsParam<FreqSource>(0, FreqSource.VOLTAGE, "Voltage"),
                new ClsParam<FreqSource>(1, FreqSource.CURRENT, "Current"), 
                new ClsParam<FreqSource>(2, FreqSource.EXT1, "External"), 
                new ClsParam<FreqSource>(3, FreqSource.EXT2, "Slow Ext.")
            };

        /// <summary>
        /// Only one frequency range is offered, so the list always has exactly one entry.
        /// </summary>
        private ClsParam<FreqRange>[] PM6FreqRanges = new ClsParam<FreqRange>[]
            {
                new ClsParam<FreqRange>(0, FreqRange.DEFAULT, "Default")
            };

        /// <summary>
        /// The Auto and High entries are labelled 2MHz and 10MHz. WriteConfig maps them to those
        /// labels.
        /// </summary>
        private ClsParam<Filter>[] PM6Filters = new ClsParam<Filter>[]
            {
                new ClsParam<Filter>(0, Filter.PM6_2kHz, "2kHz"),
                new ClsParam<Filter>(1, Filter.PM6_5kHz, "5kHz"),
                new ClsParam<Filter>(2, Filter.PM6_10kHz, "10kHz"),
                new ClsParam<Filter>(3, Filter.PM6_20kHz, "20kHz"),
                new ClsParam<Filter>(4, Filter.PM6_50kHz, "50kHz"),
                new ClsParam<Filter>(5, Filter.PM6_100kHz, "100kHz"),
                new ClsParam<Filter>(6, Filter.PM6_200kHz, "200kHz"),
                new ClsParam<Filter>(7, Filter.PM6_500kHz, "500kHz"),
                new ClsParam<Filter>(8, Filter.PM6_1MHz, "1MHz"),
                new ClsParam<Filter>(9, Filter.AUTO, "2MHz"),
                new ClsParam<Filter>(10, Filter.HIGH, "10MHz"),
            };

        private ClsParam<Wiring>[] PM6Wiring = new ClsParam<Wiring>[]
            {
                new ClsParam<Wiring>(0, Wiring._1P2W, "1p2w"),
                new ClsParam<Wiring>(1, Wiring._1P3W, "1p3w"),
                new ClsParam<Wiring>(2, Wiring._3P3W, "3p3w"),
                new ClsParam<Wiring>(3, Wiring._3P4W, "3p4w")
            };

        /// <summary>
        /// This constructor does not hook MeasurementWorker_DoWork, while the constructor that
        /// takes an identity does.
        /// </summary>
        public ClsPM6000Link()
            : base(new ClsPMIdentity(InstrumentType.PM6000))
        {
            InitClass();
        }

        public ClsPM6000Link(ClsPMIdentity PM6000)
            : base(PM6000)
        {
            MeasurementWorker.DoWork += new DoWorkEventHandler(MeasurementWorker_DoWork);
            InitClass();

        }

        /// <summary>
        /// Publishes this instrument's tables through the base-class lists and sets the
        /// communication timeout and the gap between commands. Both constructors call it, so every
        /// instance gets the same tables.
        /// </summary>
        private void InitClass()
        {
            AmpRanges = PM6AmpRanges;
            VoltRanges = PM6VoltRanges;
            Shunts = PM6Shunts;
            Modes = PM6Modes;
            FreqSources = PM6FreqSources;
            FreqRanges = PM6FreqRanges;
            Filters = PM6Filters;
            WiringOptions = PM6Wiring;
            ComTimout = 6000;
            CommandDelay = 250;
        }

        /// <summary>
        /// PM6000 does not return DC values in harmonics unless voltage or current DC measurements are enabled.
        /// DC calculation happens also only under that circumstances
        /// Therefore modify the response index for harmonics if DC values are not included
        /// </summary>
        protected override void ExtractHarmResult(ClsMeasResults Results, MeasurementType Meas, ref int nPos, string[] sResults)
        {
            // The cast assumes that the result entry for Meas holds harmonic results and harmonic
            // measurement info. Any other type throws InvalidCastException.
            ClsHarmRes HarmonicsResults = (ClsHarmRes)Results.MeasResultsDict[Meas];

            int Seq = ((ClsHarmMeasurement)Results.MeasResultsDict[Meas].MeasInfo).Seq;
            int Range = ((ClsHarmMeasurement)Results.MeasResultsDict[Meas].MeasInfo).Range;


            // Seq 1 means odd harmonics only, so every second order is read: 1, 3, 5 and so on.
            int SeqStep = 1;
            if (Seq == 1)
            {
                SeqStep = 2;
            }

            //If V DC or A DC are not enabled then there is extra element  >0 inFormat  and therefore the index needs to be adjusted.  
            if ((Meas == MeasurementType.VHarm) && !Results.MeasResultsDict[MeasurementType.Vdc].MeasInfo.IsEnabled)
            {
                nPos += 1;
            }

            //If V DC or A DC are not enabled then there is extra element  >0 inFormat  and therefore the index needs to be adjusted.  
            if ((Meas == MeasurementType.AHarm) && !Results.MeasResultsDict[MeasurementType.Adc].MeasInfo.IsEnabled)
            {
                nPos += 1;
            }


            // Each harmonic takes two fields in the reply, starting at nPos. With Range 7 and Seq
            // 1, orders 1, 3, 5 and 7 are read and nPos moves on by 8.
            for (int i = 1; i <= Range; i += SeqStep)
            {
                // A short or unparsable reply stores zeros for this order but still moves nPos on
                // by two, so the fields that follow stay aligned.
                try
                {
                    HarmonicsResults.Update(i, sResults[nPos], sResults[nPos + 1]);
                }
                catch (Exception)
                {
                    HarmonicsResults.Update(i, 0d, 0d);
                }
                nPos += 2;
            }
        }

        /// <summary>
        /// Does nothing unless some group has an integrator. On a virtual instrument, the
        /// integrators inside each channel's results are driven instead of sending a command.
        /// </summary>
        public override void IntegratorStart()
        {
            if (GroupConfig.AnyIntegratorAvailable)
            {
                if (!Identity.IsVirtual)
                {
                    WriteCommand(":INT:RUN");
                }
                else
                {
                    foreach (KeyValuePair<InstChNum, ClsMeasResults> pair in ResultsDict)
                    {
                        pair.Value.StartVirtualIntegrator();
                    }
                }
            }
        }

        public override void IntegratorStop()
        {
            if (GroupConfig.AnyIntegratorAvailable)
            {
                if (!Identity.IsVirtual)
                {
                    WriteCommand(":INT:STOP");
                }
                else
                {
                    foreach (KeyValuePair<InstChNum, ClsMeasResults> pair in ResultsDict)
                    {
                        pair.Value.StopVirtualIntegrator();
                    }
                }
            }
        }

        public override void IntegratorReset()
        {
            if (GroupConfig.AnyIntegratorAvailable)
            {
                if (!Identity.IsVirtual)
                {
                    WriteCommand(":INT:RESET");
                }
                else
                {
                    foreach (KeyValuePair<InstChNum, ClsMeasResults> pair in ResultsDict)
                    {
                        pair.Value.ResetVirtualIntegrator();
                    }
                }
            }
        }

        /// <summary>
        /// Remote configuration of a PM6000 instrument. It is assumed that what is already configured on the
        /// instrument panel will not be overwritten. 
        /// Assumptions:
        /// 1] GPIB, USB-TMC, Eth connection where the E5806 is installed  will be sent "broadcast messages
        /// 2] Serial connection where only one instrument is installed
        /// will be send using instrument specific identifiers
        /// 3] If serial and one channel is fitted to the PM6000 the measurements are assumed to be enabled
        /// 4] For any serial instrument a broadcast harmonics configuration command HMX etc make no sense as instruments cannot store harmonics
        /// unless multi Ch RAM capacity module is fitted
        /// 5] Integrator is reset if a measSetup command is sent
        /// There is no need to send :INPut:FILT:LPAS 2000000.000000 or any other filter. This is only meaningful when the measurements are done on non-standard frequencies
        /// </summary>
        /// <param name="group">0</param>
        public override CommStatus WriteConfig(int group = 0)
        {
            CommStatus status = CommStatus.OK;

            // Only group 0 is accepted. Every group in GroupConfig is still written in the loop
            // below.
            if (group > 0) throw new Exception("Not supported on PM6000");

            try
            {
                // The value 20 sets up the upload progress counter for this sequence of
                // configuration commands.
                InitUploadProgressInfo(20);

                WriteCmdDirect(":CFG 275, 0");   //Set rNoise=0
                WriteCmdDirect(":CFG 276, 1");   //Set aNoise=1

                WriteCmdDirect(":AVG:FIX 1"); //ClsAvgMode, turn off averaging.

                WriteCmdDirect(":CFG 26, 0"); //ClsWireMode to Wye (default)
                //Vector scopes do not take the average across all channels,
                //therefore each channels vectors are drawn with respect to U1. Since Ch1 is forced when the vector scope is displayed it means to look at
                //U2 or I2 vector scopes the cvector scope must be on, otherwise not data is shown.
                WriteCmdDirect(":CFG 18, 1"); //Phasor depends on config, changed to DEPendent in v1.06
                WriteCmdDirect(":CFG 279, 1"); //Set cross channel measurements on.
                WriteCmdDirect(string.Format(":SEL:CLR")); //Clear any selected measurements (probably not necessary at this point - but it doesn't hurt)

                //Iterate for number of instruments for this connection ID
                foreach (KeyValuePair<int, ClsGroup> configpair in GroupConfig.GroupDict)
                {
                    ClsGroup groupInfo = configpair.Value;
                    int GroupNum = configpair.Key;
                    //For parallel operation the pm6000 must be setup as a group but still measurements can be send individually
                    WriteCmdDirect(string.Format(":INST:NSEL {0}", GroupNum));      //Setup GroupNum of instrument


                    //The following sets a mode
                    switch (groupInfo.OperatingMode)
                    {
                        case Mode.AM:
                            WriteCmdDirect(":PWM:DIS");
                            WriteCmdDirect(":INT:DIS");
                            WriteCmdDirect(":BAL:ENB");
                            // Sends a fixed modulation frequency unless 0.3 s is a whole number of
                            // its periods. For example, 50 Hz gives a period of 0.02 s and
                            // 0.3/0.02 = 15, so the built-in 50Hz setting is used; 60 Hz gives 18
                            // periods and also takes that branch.
                            if (Math.Abs(Math.IEEERemainder(0.3, 1.0 / groupInfo.BallastModFreq)) > 0.000001)
                            {
                                WriteCmdDirect(String.Format(":BAL:FIX {0}", groupInfo.BallastModFreq));
                            }
                            else
                            {
                                WriteCmdDirect(":BAL:50H");
                            }
                            break;

                        case Mode.INT:
                            WriteCmdDirect(":BAL:DIS");
                            WriteCmdDirect(":PWM:DIS");
                            WriteCmdDirect(":INT:ENB");
                            WriteCmdDirect(string.Format(":INT:TRG {0}", 2));  //2= TRIGGER_SLOW
                            break;

                        case Mode.PWM:
                            WriteCmdDirect(":BAL:DIS");
                            WriteCmdDirect(":INT:DIS");
                            WriteCmdDirect(":PWM:ENB");
                            WriteCmdDirect(string.Format(":PWM:OUT {0}", 1));  //1= OUTPUT_PICO - fixed
                            break;

                        default:
                            WriteCmdDirect(":BAL:DIS");
                            WriteCmdDirect(":PWM:DIS");
                            WriteCmdDirect(":INT:DIS");
                            break;
                    }

                    //ClsWireMode to Single wire (1p2w). The PM6000 DLL forces URMS to be enabled if any harmonics measurements are enabled.
                    WriteWiring(groupInfo.WiringType);

                    //Scaling
                    WriteCmdDirect(String.Format(":SCL:VLT {0}", groupInfo.VoltageScaling));
                    WriteCmdDirect(String.Format(":SCL:AMP {0}", groupInfo.CurrentScaling));

                    //Ranging
                    WriteRanging(GroupNum);

                    //Frequency source
                    switch (groupInfo.FrequencySource)
                    {
                        case FreqSource.VOLTAGE:
                            WriteCmdDirect(":FSR:VLT");
                            break;
                        case FreqSource.CURRENT:
                            WriteCmdDirect(":FSR:AMP");
                            break;
                        case FreqSource.EXT1:
                            WriteCmdDirect(":FSR:EXT");
                            break;
                        case FreqSource.EXT2:
                            WriteCmdDirect(":FSR:SLW");
                            break;
                        default:
                            WriteCmdDirect(":FSR:VLT");
                            break;
                    }

                    //Filter
                    switch (groupInfo.FilterType)
                    {
                        case Filter.PM6_2kHz:
                            WriteCmdDirect(":INP:FILT:LPAS 2000");
                            break;
                        case Filter.PM6_5kHz:
                            WriteCmdDirect(":INP:FILT:LPAS 5000");
                            break;
                        case Filter.PM6_10kHz:
                            WriteCmdDirect(":INP:FILT:LPAS 10000");
                            break;
                        case Filter.PM6_20kHz:
                            WriteCmdDirect(":INP:FILT:LPAS 20000");
                            break;
                        case Filter.PM6_50kHz:
                            WriteCmdDirect(":INP:FILT:LPAS 50000");
                            break;
                        case Filter.PM6_100kHz:
                            WriteCmdDirect(":INP:FILT:LPAS 100000");
                            break;
                        case Filter.PM6_200kHz:
                            WriteCmdDirect(":INP:FILT:LPAS 200000");
                            break;
                        case Filter.PM6_500kHz:
                            WriteCmdDirect(":INP:FILT:LPAS 500000");
                            break;
                        case Filter.PM6_1MHz:
                            WriteCmdDirect(":INP:FILT:LPAS 1000000");
                            break;
                        case Filter.HIGH: //10MHz
                            WriteCmdDirect(":INP:FILT:LPAS 10000000");
                            break;
                        case Filter.AUTO: //2MHz
                        default:
                            WriteCmdDirect(":INP:FILT:LPAS 2000000");
                            break;
                    }

                    #region Harm/THD

                    

                    // A range of 0 means no THD or distortion is requested for that quantity,
                    // which skips the forcing block further down. A sequence of 1 means odd
                    // harmonics.
                    int VThdRange = 0;
                    int AThdRange = 0;
                    int VThdSequence = 1;
                    int AThdSequence = 1;



                    #region THD

                    // Requesting distortion alone still needs harmonic data, so range 1 is set as
                    // a minimum.
                    if (groupInfo.GetStdMeasConfig(MeasurementType.Vdf)) VThdRange = 1;
                    if (groupInfo.GetStdMeasConfig(MeasurementType.Adf)) AThdRange = 1;

                    //If any THD measurements selected copy the THD range and seq from group to any unselected (default=0) for clean later transaction
                    if (groupInfo.GetStdMeasConfig(MeasurementType.Vthd))
                    {
                        VThdRange = groupInfo.GetThdRange(MeasurementType.Vthd);
                        VThdSequence = groupInfo.GetThdSequence(MeasurementType.Vthd);
                    }                    
                    if (groupInfo.GetStdMeasConfig(MeasurementType.Athd))
                    {
                        AThdRange = groupInfo.GetThdRange(MeasurementType.Athd);
                        AThdSequence = groupInfo.GetThdSequence(MeasurementType.Athd);
                    }


                    // THD is computed from the harmonic list, so harmonics are forced on. The
                    // range is widened to the larger of the THD range and the harmonic range. The
                    // sequence takes the smaller value, so that all orders win over odd ones. Vrms
                    // and Vdc are enabled as well. This changes groupInfo, which later reads of
                    // the results depend on.
                    if (VThdRange > 0)
                    {
                        int VHarmRange = groupInfo.GetHarmRange(MeasurementType.VHarm);
                        if (groupInfo.GetStdMeasConfig(MeasurementType.VHarm))
                        {
                            VThdRange = VThdRange > VHarmRange ? VThdRange : VHarmRange; // max=theMax(VThdRange, VHarmRange)
                        }
                        //VThDSeq in pmD6000 can only be 0 or 1 for all harmonics
                        int VHarmSequence = groupInfo.GetHarmSequence(MeasurementType.VHarm);
                        if (groupInfo.GetStdMeasConfig(MeasurementType.VHarm))
                        {
                            VThdSequence = VThdSequence < VHarmSequence ? VThdSequence : VHarmSequence;  //min=theMin(VThdSequence, VHarmSequence)
                        }
                        groupInfo.SetStdMeasConfig(MeasurementType.Vrms, true);  //Always enable Vrms
                        groupInfo.SetStdMeasConfig(MeasurementType.Vdc, true);   //Always enable Vdc
                        groupInfo.SetHarmConfig(MeasurementType.VHarm, true, VThdRange, VThdSequence, groupInfo.GetHarmFormat(MeasurementType.VHarm));//THD measurement alone- no additional harmonics                    
                    }

                    // Same forcing as for voltage, applied to current harmonics, Arms and Adc.
                    if (AThdRange > 0)
                    {
                        int AHarmRange = groupInfo.GetHarmRange(MeasurementType.AHarm);
                        if (groupInfo.GetStdMeasConfig(MeasurementType.AHarm))
                        {
                            AThdRange = AThdRange > AHarmRange ? AThdRange : AHarmRange; // max=theMax(VThdRange, VHarmRange)
                        }
                        //VThDSeq in pmD6000 can only be 0 or 1 for all harmonics
                        int AHarmSequence = groupInfo.GetHarmSequence(MeasurementType.AHarm);
                        if (groupInfo.GetStdMeasConfig(MeasurementType.AHarm))
                        {
                            AThdSequence = AThdSequence < AHarmSequence ? AThdSequence : AHarmSequence;  //min=theMin(VThdSequence, VHarmSequence)
                        }

                        groupInfo.SetStdMeasConfig(MeasurementType.Arms, true);  //Always enable Arms
                        groupInfo.SetStdMeasConfig(MeasurementType.Adc, true);  //Always enable Adc

                        groupInfo.SetHarmConfig(MeasurementType.AHarm, true, AThdRange, AThdSequence, groupInfo.GetHarmFormat(MeasurementType.AHarm));//THD measurement alone- no additional harmonics
                    }

                    #endregion
                    #region "Harmonics"

                    // Selects every channel in this group, so the harmonic commands that follow
                    // apply to all of its channels.
                    for (InstChNum ch = groupInfo.FirstChanNumInGroup; ch <= groupInfo.LastChanNumInGroup; ch++)
                    {
                        WriteCmdDirect(string.Format(":SEL:CH{0}", (int)ch));
                    }
                   
                    if (groupInfo.GetStdMeasConfig(MeasurementType.VHarm))
                    {                        
                        int range = groupInfo.GetHarmRange(MeasurementType.VHarm);

                        int seq = groupInfo.GetHarmSequence(MeasurementType.VHarm);

                        // A sequence of 0 asks for all harmonic orders, and any other value asks
                        // for odd orders only. ExtractHarmResult steps through the reply to match
                        // this.
                        string cmdSeq = seq == 0 ? ":HMX:VHM:ALL" : ":HMX:VHM:ODD";

                        cmdSeq += string.Format(" {0}", range);

                        WriteCmdDirect(cmdSeq);
                    }
                    if (groupInfo.GetStdMeasConfig(MeasurementType.AHarm))
                    {
                        int range = groupInfo.GetHarmRange(MeasurementType.AHarm);

                        //VThDSeq in pmD6000 can only be 0 or 1 for all harmonics
                        int seq = groupInfo.GetHarmSequence(MeasurementType.AHarm);

                        string cmdSeq = groupInfo.GetHarmSequence(MeasurementType.AHarm) == 0 ? ":HMX:AHM:ALL" : ":HMX:AHM:ODD";

                        cmdSeq += string.Format(" {0}", range);

                        WriteCmdDirect(cmdSeq);
                    }
                    #endregion

                    #endregion

                    //Group specific measurements sent here
                    
                    if (GroupNum == GroupConfig.GroupCount())
                    {
                        foreach (KeyValuePair<int, ClsGroup> pair in GroupConfig.GroupDict)
                        {
                            GroupNum = pair.Key;
                            WriteCmdDirect(string.Format(":INST:NSEL {0}", GroupNum));      //Setup GroupNum of instrument

                            //These measurements are NOT assigned to a channel
                            foreach (var InstMeas in pair.Value.MeasConfig)
                            {
                                // Entries with an empty command are not sent to the instrument.
                                if (InstMeas.Value.IsEnabled && (InstMeas.Value.CommCmd != ""))
                                {
                                    WriteCmdDirect(InstMeas.Value.CommCmd);
                                }
                            }
                        }
                    }
                }

                // FlushRxBuffer then discards any replies the configuration commands left behind,
                // so they are not read as measurement data.
                WriteCmdDirect(":DSE 31");
                FlushRxBuffer();
            }
            catch (Exception ex)
            {
                ClsLogger.Error("PM6000WriteConfig", "", ex.Message, ClsLogger.Levels.DEBUG);
                ReportCommError(CommStatus.WRITE_ERROR);
                // Any failure stops the configuration partway through. Commands already sent stay
                // in effect on the instrument.
                return CommStatus.WRITE_ERROR;
            }
            return status;
        }

        public override CommStatus GetReadings()
        {
            try
            {
                // Waits for new data for at most 40 status queries of about 200 ms each, so
                // roughly 8 s plus the time taken by the queries. An overrange status is still
                // read and does not count as an error.
                LastMeasStatus = Poll(40);

                if (LastMeasStatus == MeasStatus.POLL_TIMEOUT ||
                    LastMeasStatus == MeasStatus.COM_ERROR)
                {
                    ClsLogger.Error("ClsPM6000Link", "GetReadings", "Poll timeout or Comms error", ClsLogger.Levels.DEBUG);
                    return CommStatus.READ_ERROR;
                }

                //write a serial-specific query:
                if (Identity.IsSerial && (Identity.FittedChannels.Count > 1))
                {
                    int numChannels = 0;
                    foreach (KeyValuePair<int, ClsGroup> pair in GroupConfig.GroupDict)
                    {
                        numChannels += pair.Value.NumChansInGroup;
                    }

                    int timeOut = ComTimout;
                    if (numChannels > 1) timeOut = ComTimout * numChannels;

                    if (timeOut != ComLink.Timeout) ComLink.Timeout = timeOut;
                }

                //Test showed that "SYSTEM:BRD?" and ":BRD:ALL?" return complete strings: scalars and harmonics.
                //However, status is returned as 0 or 1 not as a string, so ExtractResults
                //might not show pass/fail status if PCTW sets pass/fail delimiters to a string values

                MeasResults = QueryString(":BRD:ALL?");

                // Replies of 3 characters or fewer are treated as errors. If QueryString returns
                // null, Trim throws here before the null check below, and the catch reports a read
                // error.
                if (MeasResults.Trim().Length <= 3)
                {
                    throw new Exception("Too short reply to BRD query: " + MeasResults.Trim());
                }

                if (MeasResults != null) ExtractResults(MeasResults);                
            }
            catch (Exception ex)
            {
                FlushRxBuffer();
                ClsLogger.Error("GetReadings", "PM6000", ex.Message, ClsLogger.Levels.DEBUG);
                return CommStatus.READ_ERROR;
            }

            return CommStatus.OK;
        }

        /// <summary>
        /// Triggers one measurement, then polls the status until the new-data bit (NDV) is set or
        /// nMaxPollTries is used up. Overrange bits found along the way set the returned status.
        /// </summary>
        protected override MeasStatus Poll(int nMaxPollTries)
        {
            string sStat = "0";
            int iStat = 0;
            MeasStatus ret = MeasStatus.OK;
            PollRetries = 0;

            WriteCmdDirect("*TRG"); //To initiate the measurements and to terminate polling

            // PollRetries ends at nMaxPollTries + 1 when the limit is reached, which is what the
            // timeout checks below rely on.
            while ((iStat & (int)PM6DataStatus.NDV) == 0 && (PollRetries++ < nMaxPollTries))
            {
                try
                {
                    //Query the measurement status 
                    sStat = QueryString(":BSR?");
                    System.Threading.Thread.Sleep(200);


                    // A status reply is a small number of at most 3 digits. Anything longer is
                    // treated as a communication fault.
                    if (sStat.Trim().Length > 3)
                        throw new Exception(String.Format("Too long ({0}) reply to BSR query: {1}...", sStat.Trim().Length, sStat.Trim().Substring(0, 3)));
                    // If parsing fails, iStat becomes 0, so the loop keeps polling.
                    int.TryParse(sStat, out iStat);

                    if ((iStat & (int)PM6DataStatus.OVA) > 0)
                        if ((iStat & (int)PM6DataStatus.OVV) > 0)
                            ret = MeasStatus.VOLTANDAMP_OVR;
                        else
                            ret = MeasStatus.CURRENT_OVR;
                    else if ((iStat & (int)PM6DataStatus.OVV) > 0)
                        ret = MeasStatus.VOLTAGE_OVR;
                }
                catch (Exception ex)
                {
                    ClsLogger.Error("Poll Error", "PM6000", ex.Message, ClsLogger.Levels.DEBUG);
                    FlushRxBuffer();
                    if (PollRetries > nMaxPollTries)
                    {
                        ret = MeasStatus.COM_ERROR;
                        ReportCommError(CommStatus.POLL_ERROR);
                        return ret;
                    }
                }
            }

            if (PollRetries > nMaxPollTries) ret = MeasStatus.POLL_TIMEOUT;

            return ret;
        }

        /// <summary>
        /// Bit flags in the status reply. END combines DVL and OVA (1 + 16 = 17).
        /// </summary>
        internal enum PM6DataStatus
        {
            DVL = 1,
            NDV = 2,
            AVF = 4,
            OVV = 8,
            OVA = 16,
            END = DVL + OVA
        }
    }
}
