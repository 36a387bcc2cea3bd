/*
 * Configures the link for one PM1000-type instrument. It loads fixed tables of shunts, current and
 * voltage ranges, modes, frequency sources and ranges, filters and wiring into the base link. It
 * then adds PM1000 command strings for integrator control and for writing shunt and mode settings
 * after the base configuration. Integrator calls do nothing unless the group configuration reports
 * an integrator, and virtual identities defer to the base implementation instead of sending
 * commands. Poll reuses the base poll but turns a timeout into an over-range status.
 */
using System;
using NationalInstruments.VisaNS;
using PowerLink.Logger;

namespace PowerLink
{
    public class ClsPM1000Link : ClsInstLink
    {
        /// <summary>
        /// Index 0 is Internal30A and index 1 is Internal1A, labelled External; WriteConfig sends
        /// the external shunt command only for Internal1A.
        /// </summary>
        ClsParam<Shunt>[] PM1Shunts = new ClsParam<Shunt>[]{
            new ClsParam<Shunt>(0,Shunt.Internal30A,"Internal"),
            new ClsParam<Shunt>(1,Shunt.Internal1A,"External")
        };
        /// <summary>
        /// Two range tables with identical numeric values, in the same order as the two shunt
        /// entries; the first carries amp labels and the second millivolt labels. Each Auto entry
        /// uses the top range value.
        /// </summary>
        ClsRange[][] PM1AmpRanges = new ClsRange[][] { 
            new ClsRange[] {
                new ClsRange(0, 100, "Auto"),
                new ClsRange(1, 0.1, "0.10Apk"),
                new ClsRange(2, 0.4, "0.4Apk"),
                new ClsRange(3, 1.6, "1.6Apk"),
                new ClsRange(4, 6.25, "6.25Apk"),
                new ClsRange(5, 25.0, "25Apk"),
                new ClsRange(6, 100.0, "100Apk")
            },
            new ClsRange[]{
                new ClsRange(0, 100.0, "Auto"),
                new ClsRange(1, 0.1, "1.25mVpk"),
                new ClsRange(2, 0.4, "5mVpk"),
                new ClsRange(3, 1.6, "20mVpk"),
                new ClsRange(4, 6.248, "78.1mVpk"),
                new ClsRange(5, 25, "312.5mVpk"),
                new ClsRange(6, 100, "1.25Vpk")
            }        
        };
        /// <summary>
        /// Auto is listed with 900, the same value as the highest fixed range.
        /// </summary>
        ClsRange[] PM1VoltRanges = new ClsRange[]{
                new ClsRange(0,900,"Auto"),
                new ClsRange(1,10,"10Vpk"),
                new ClsRange(2,46,"46Vpk"),
                new ClsRange(3,215,"215Vpk"),
                new ClsRange(4,900,"900Vpk")
            };

        ClsParam<Mode>[] PM1Modes = new ClsParam<Mode>[]{
            new ClsParam<Mode>(0,Mode.NORMAL,"Normal"),
            new ClsParam<Mode>(1,Mode.AM,"Ballast"),
            new ClsParam<Mode>(2,Mode.SBY,"Standby"),
            new ClsParam<Mode>(3,Mode.LPCOMPL,"Stb.Compl.")
        };
        ClsParam<FreqSource>[] PM1FreqSources = new ClsParam<FreqSource>[]{
            new ClsParam<FreqSource>(0,FreqSource.VOLTAGE,"Voltage"),
            new ClsParam<FreqSource>(1,FreqSource.CURRENT,"Current")
        };
        ClsParam<FreqRange>[] PM1FreqRanges = new ClsParam<FreqRange>[]{
            new ClsParam<FreqRange>(0,FreqRange.DEFAULT,"Default")
        };
        ClsParam<Filter>[] PM1Filters = new ClsParam<Filter>[]{
            new ClsParam<Filter>(0,Filter.AUTO,"Auto"),
            new ClsParam<Filter>(1,Filter.PM1LOWPASS,"Low Pass")
        };
        ClsParam<Wiring>[] PM1Wiring = new ClsParam<Wiring>[]{
            new ClsParam<Wiring>(0,Wiring._1P2W,"1p2w")
        };
        /// <summary>
        /// Creates a bare identity of type PM1000, with no identity-string data.
        /// </summary>
        public ClsPM1000Link()
            : base(new ClsPMIdentity(InstrumentType.PM1000))
        {
            InitClass();
        }
        public ClsPM1000Link(ClsPMIdentity PM1000)
            : base(PM1000)
        {
            InitClass();
        }
        /// <summary>
        /// Both constructors call this after the base constructor, so the base link uses these
        /// tables and a command delay of 500.
        /// </summary>
        void InitClass()
        {
            CommandDelay = 500;
            AmpRanges = PM1AmpRanges;
            VoltRanges = PM1VoltRanges;
            Shunts = PM1Shunts;
            Modes = PM1Modes;
            FreqSources = PM1FreqSources;
            FreqRanges = PM1FreqRanges;
            Filters = PM1Filters;
            WiringOptions = PM1Wiring;
        }
        public override void IntegratorStart()
        {
            // Without an available integrator the call is ignored, for real and virtual
            // instruments alike.
            if (GroupConfig.AnyIntegratorAvailable)
            {
                // Virtual instruments get the base behaviour, and no command is written.
                if(Identity.IsVirtual)
                {
                    base.IntegratorStart();
                    return;
                }
                WriteCommand(":INT:MAN:RUN", 0);
            }
        }
        public override void IntegratorStop()
        {
            if (GroupConfig.AnyIntegratorAvailable)
            {
                if (Identity.IsVirtual)
                {
                    base.IntegratorStop();
                    return ;
                }
                WriteCommand(":INT:MAN:STOP", 0);
            }
        }
        public override void IntegratorReset()
        {
            if (GroupConfig.AnyIntegratorAvailable)
            {
                if (Identity.IsVirtual)
                {
                    base.IntegratorReset();
                    return;
                }
                WriteCommand(":INT:RESET", 0);
            }
        }
        protected override MeasStatus Poll(int nMaxPollTries)
        {
            MeasStatus tRetVal = base.Poll(nMaxPollTries);
            // Only a timeout is remapped; every other status from the base poll passes through
            // unchanged.
            if (tRetVal == MeasStatus.POLL_TIMEOUT) 
                tRetVal = MeasStatus.VOLTORAMP_OVR;//workaround for PM1000 FW bug #354
            return tRetVal;
        }
                   
        public override CommStatus WriteConfig(int group = 0)
        {
            CommStatus tRetVal=CommStatus.OK;
            try
            {
                // Sets up upload progress tracking with 12 steps before the base writes its part.
                InitUploadProgressInfo(12);
                // Called without the group argument; the PM1000 settings below are taken from
                // GroupDict[1].
                tRetVal = base.WriteConfig(); //group 1 is the only group for the PM1000
                if (tRetVal == CommStatus.OK)
                {
                    Shunt tShunt = GroupConfig.GroupDict[1].ShuntType;
                    if (tShunt == Shunt.Internal1A)
                        WriteCmdDirect(":SHU:EXT");
                    else
                        WriteCmdDirect(":SHU:INT");
                    // The modes listed first need no extra command; INT sends the start method and
                    // target power factor, AM selects ballast mode, and any other mode falls back
                    // to normal mode.
                    switch (GroupConfig.GroupDict[1].OperatingMode)
                    {
                        case Mode.NORMAL:
                        case Mode.PWM:
                        case Mode.INRUSH:
                        case Mode.SBY:
                        case Mode.CH:
                        case Mode.VF:
                        case Mode.LPCOMPL:
                            break;
                        case Mode.INT:
                                WriteCmdDirect(string.Format(":INT:START {0}", (int)GroupConfig.GroupDict[1].IntegStartMethod));
                                WriteCmdDirect(string.Format(":MOD:INT:PF {0}", GroupConfig.GroupDict[1].IntegTargetPF));
                                break;
                            case Mode.AM:
                                WriteCmdDirect(":MOD:BAL");
                                break;
                            default:
                                WriteCmdDirect(":MOD:NOR");  //normal mode
                                break;
                    }
                }
                // Runs after the base write and any mode commands, whether the base returned OK or
                // not; an exception skips it.
                FlushRxBuffer();
            }
            catch (Exception ex)
            {
                // Any exception is logged at debug level and reported, and WRITE_ERROR is returned
                // in place of the base result.
                ClsLogger.Error("PM1000 WriteConfig", "",ex.Message, ClsLogger.Levels.DEBUG);
                ReportCommError(CommStatus.WRITE_ERROR);
                return CommStatus.WRITE_ERROR;
               
            }
            return tRetVal;
        }
        
    }
}
