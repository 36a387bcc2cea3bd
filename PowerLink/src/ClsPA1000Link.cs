using NationalInstruments;
using NationalInstruments.VisaNS;
using PowerLink.Logger;
using System;
using System.Collections.Generic;

namespace PowerLink
{
    /// <summary>
    /// PA1000 implementation of the ClsInstLink instrument interface class. 
    /// 
    /// (Currently) A wrapper for the Visa libraries, tailored to the PA1000 specific commands.
    /// 
    /// NOTE: Several properties in this class are declared as protected however they 
    /// cannot be overriden by descendants as they require initialisation for a specific
    /// instrument.
    /// 
    /// This was due to the need to group parameters i.e. values supported by different
    /// models in the family, into the one property. Dictionary initialisations are done
    /// here and cannot be over-ridden by descendants.
    /// </summary>
    public class ClsPA1000Link : ClsInstLink
    {
        #region PA1000 specific Parameters
        /// <summary>
        /// List of supported Shunts on the PA1000.
        /// </summary>
        private ClsParam<Shunt>[] PA1Shunts =   {
                     new ClsParam<Shunt>(0, Shunt.Internal30A, "Internal(20A)"),
                     new ClsParam<Shunt>(1, Shunt.Internal1A, "Internal(1A)"),
                     new ClsParam<Shunt>(2, Shunt.PA4External, "External")
        };

        /// <summary>
        /// In each table, entry 0 (Auto) carries the value of that table's largest range.
        /// </summary>
        private ClsRange[][] PA1AmpRanges = 
        {
            new ClsRange[]
            {
                new ClsRange(0, 100.0, "Auto"),
                new ClsRange(1, 0.1, "100mApk"),
                new ClsRange(2, 0.2, "200mApk"),
                new ClsRange(3, 0.5, "500mApk"),
                new ClsRange(4, 1.0, "1Apk"),
                new ClsRange(5, 2.0, "2Apk"),
                new ClsRange(6, 5.0, "5Apk"),
                new ClsRange(7, 10.0, "10Apk"),
                new ClsRange(8, 20.0, "20Apk"),
                new ClsRange(9, 50.0, "50Apk"),
                new ClsRange(10, 100.0, "100Apk")
            },
                       new ClsRange[]
            {
                new ClsRange(0, 2.0, "Auto"),
                new ClsRange(1, 0.002, "2mApk"),
                new ClsRange(2, 0.004, "4mApk"),
                new ClsRange(3, 0.010, "10mApk"),
                new ClsRange(4, 0.020, "20mApk"),
                new ClsRange(5, 0.040, "40mApk"),
                new ClsRange(6, 0.100, "100mApk"),
                new ClsRange(7, 0.200, "200mApk"),
                new ClsRange(8, 0.400, "400mApk"),
                new ClsRange(9, 1.0, "1Apk"),
                new ClsRange(10, 2.0, "2Apk")
            },
            new ClsRange[]
            {
                new ClsRange(0, 100.0, "Auto"),
                new ClsRange(1, 1.0, "12.5mVpk"),
                new ClsRange(2, 2.0, "25mVpk"),
                new ClsRange(3, 5.0, "62.5mVpk"),
                new ClsRange(4, 10.0, "125mVpk"),
                new ClsRange(5, 20.0, "250mVpk"),
                new ClsRange(6, 50.0, "625mVpk"),
                new ClsRange(7, 100.0, "1.25Vpk")
            }
        };
        private ClsRange[] PA1VoltRanges =   
        {
            new ClsRange(0, 1000.0, "Auto"),
            new ClsRange(1, 10.0, "10Vpk"),
            new ClsRange(2, 20.0, "20Vpk"),
            new ClsRange(3, 50.0, "50Vpk"),
            new ClsRange(4, 100.0, "100Vpk"),
            new ClsRange(5, 200.0, "200Vpk"),
            new ClsRange(6, 500.0, "500Vpk"),
            new ClsRange(7, 1000.0, "1000Vpk")
            
        };
        private ClsParam<Mode>[] PA1Modes = 
        {
           new ClsParam<Mode>(0, Mode.NORMAL, "Normal"),
           new ClsParam<Mode>(1, Mode.AM, "Ballast"),
           new ClsParam<Mode>(2, Mode.SBY, "Standby"),
           new ClsParam<Mode>(3, Mode.LPCOMPL, "Stb.Compl.")
        };
        private ClsParam<FreqSource>[] PA1FreqSources =  
        {
                     new ClsParam<FreqSource>(0, FreqSource.VOLTAGE, "Voltage"),
                     new ClsParam<FreqSource>(1, FreqSource.CURRENT, "Current")
        };
        private ClsParam<FreqRange>[] PA1FreqRanges =   
        {
                     new ClsParam<FreqRange>(0, FreqRange.DEFAULT, "Default")
        };
        private ClsParam<Filter>[] PA1Filters =  
        {
                     new ClsParam<Filter>(0, Filter.AUTO, "Auto"),
                     new ClsParam<Filter>(1, Filter.PM1LOWPASS, "Low Pass")
        };

        private ClsParam<Wiring>[] PA1Wiring = 
        {
            new ClsParam<Wiring>(0, Wiring._1P2W, "1p2w")
        };
        #endregion

        #region Constructors
        /// <summary>
        /// Class constructor
        /// </summary>
        public ClsPA1000Link() : base(new ClsPMIdentity(InstrumentType.PA1000))
        {
            // The base constructor runs first, so these assignments replace whatever it set.
            InitClass();
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="PA1000"></param>
        public ClsPA1000Link(ClsPMIdentity PA1000) : base(PA1000)
        {
            InitClass();
        }
        #endregion

        private void InitClass()
        {
            this.CommandDelay = 500;
            this.AmpRanges = PA1AmpRanges;
            this.VoltRanges = PA1VoltRanges;
            this.Shunts = PA1Shunts;
            this.Modes = PA1Modes;
            this.FreqSources = PA1FreqSources;
            this.FreqRanges = PA1FreqRanges;
            this.Filters = PA1Filters;
            this.WiringOptions = PA1Wiring;
        }

        #region integrator control methods
        /// <summary>
        /// Start the integrator(s).
        /// </summary>
        public override void IntegratorStart()
        {
            // When no group has an integrator, nothing happens, including in virtual mode.
            if (this.GroupConfig.AnyIntegratorAvailable)
            {
                // Virtual instruments go to the base implementation and send no command.
                if (this.Identity.IsVirtual)
                {
                    base.IntegratorStart();
                    return;
                }
                WriteCommand(":INT:MAN:RUN");
            }

        }

        /// <summary>
        /// Stop the integrator(s).
        /// </summary>
        public override void IntegratorStop()
        {
            if (this.GroupConfig.AnyIntegratorAvailable)
            {
                if (this.Identity.IsVirtual)
                {
                    base.IntegratorStop();
                    return;
                }
                WriteCommand(":INT:MAN:STOP");
            }
        }

        /// <summary>
        /// Reset the integrator(s).
        /// </summary>
        public override void IntegratorReset()
        {
            if (this.GroupConfig.AnyIntegratorAvailable)
            {
                if (this.Identity.IsVirtual)
                {
                    base.IntegratorReset();
                    return;
                }
                WriteCommand(":INT:RESET");
            }
        }
        #endregion

        /// <summary>
        /// A poll function for:
        /// 
        /// *OPC Results.
        /// 
        /// May be over-ridden by specific instrument implementations.
        /// </summary>
        /// <param name="nMaxPollTries">Max poll cycles to wait for PPC</param>
        /// <returns>MeasStatus</returns>
        protected override MeasStatus Poll(int nMaxPollTries)
        {
                // Over-ridden to return VOLTORAMP_OVR because the PA1000 does not have out of
                // range detect for OPC. For ACQ peek it could return a generic res_not_ready.
            PowerLink.MeasStatus RetVal = base.Poll(nMaxPollTries);
            // Only a poll timeout is remapped. Every other status passes through unchanged.
            if (RetVal == PowerLink.MeasStatus.POLL_TIMEOUT)
            {
                RetVal = PowerLink.MeasStatus.VOLTORAMP_OVR;
            }
            return RetVal;
        }


        /// <summary>
        /// Initialise this instance nWiring for operation. May be overriden by 
        /// descendants if required.
        /// 
        /// Public access to this method is provided via ClsPowerLink.
        /// 
        /// NOTE: Before calling it the client MUST SET UP THE SHUNTS TYPES, 
        /// CURRENT RANGES AND VOLTAGE RANGES. ENSURE THEY ARE NOT ZERO OR AUTO.
        /// </summary>
        /// <returns>CommStatus. OK if all writes successful.</returns>
        public override CommStatus WriteConfig(int group = 0)
        {
            CommStatus retVal = CommStatus.OK;
            try
            {
                // 12 is the step count used for upload progress.
                this.InitUploadProgressInfo(12);
                // Called without the group argument, so the base default applies. PA1000-specific
                // commands follow only if the base write returned OK.
                retVal = base.WriteConfig();
                // Only group 1 is read. If it is absent, GroupDict[1] throws KeyNotFoundException,
                // which is caught below and reported as WRITE_ERROR.
                if( retVal == CommStatus.OK)
                {
                    // Handle Shunts
                    switch (GroupConfig.GroupDict[1].ShuntType)
                    {
                        case Shunt.PA4External:
                            WriteCmdDirect(":SHU:EXT");
                            break;
                        case Shunt.Internal1A:
                            WriteCmdDirect(":SHU:INT1A");
                            break;
                        default:
                            WriteCmdDirect(":SHU:INT");
                            break;
                    }

                    // Operating Mode
                    switch(GroupConfig.GroupDict[1].OperatingMode)
                    {
                        // These modes send no mode command here.
                        case Mode.NORMAL:
                        case Mode.PWM:
                        case Mode.INRUSH:
                        case Mode.SBY:
                        case Mode.CH:
                        case Mode.VF:
                        case Mode.LPCOMPL:
                            break;
                        case Mode.INT:
                            // The start method is sent as the enum's integer value.
                            WriteCmdDirect(String.Format(":INT:START {0}", (int)GroupConfig.GroupDict[1].IntegStartMethod));
                            WriteCmdDirect(String.Format(":MOD:INT:PF {0}", GroupConfig.GroupDict[1].IntegTargetPF));
                            break;
                        case Mode.AM:
                            WriteCmdDirect(":MOD:BAL");
                            break;
                        // Modes not listed fall back to normal mode.
                        default:
                            WriteCmdDirect(":MOD:NOR");
                            break;
                    }
                }

                // Runs even when the base write failed.
                FlushRxBuffer();
            }
            catch (Exception ex)
            {
                // Logged at DEBUG, so it is written only when the log level is DEBUG.
                PowerLink.Logger.ClsLogger.Error("PA1000 WriteConfig", "", ex.Message, PowerLink.Logger.ClsLogger.Levels.DEBUG);
                this.ReportCommError(CommStatus.WRITE_ERROR);
                return CommStatus.WRITE_ERROR;
            }
                
            return retVal;
        }
   }
}
