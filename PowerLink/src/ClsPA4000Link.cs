/*
 * Drives a PA4000 power analyser through the shared ClsInstLink base class, giving it the
 * instrument's tables of ranges, shunts, modes, frequencies, filters and wiring, and the commands
 * that differ from the base. Both constructors run InitClass, which points the base-class table
 * properties at this class's arrays, so lookups by shunt or index read these tables. WriteConfig
 * turns on averaging once. Then, for each group, it lets the base write the common settings and
 * adds shunt, frequency-range and mode commands. Last, it resets each fitted channel that no group
 * uses. CurrentRangeUp moves one group's fixed current range along the same tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.VisaNS;
using System.ComponentModel;
using PowerLink.Logger;

namespace PowerLink
{
    public class ClsPA4000Link : ClsInstLink
    {
        /// <summary>
        /// Each entry's first number is its Shunt enum value, so a table position matches
        /// (int)Shunt: 0 is internal 30A, 1 is internal 1A and 2 is external.
        /// </summary>
        private ClsParam<PowerLink.Shunt>[] PA4Shunts = new ClsParam<PowerLink.Shunt>[] { new ClsParam<PowerLink.Shunt>((int)PowerLink.Shunt.Internal30A, PowerLink.Shunt.Internal30A, "Internal(30A)"),
                                                                                        new ClsParam<PowerLink.Shunt>((int)PowerLink.Shunt.Internal1A, PowerLink.Shunt.Internal1A, "Internal(1A)"),
                                                                                        new ClsParam<PowerLink.Shunt>((int)PowerLink.Shunt.PA4External, PowerLink.Shunt.PA4External, "External"),
                                                                      };

        /// <summary>
        /// There is one row per shunt, in the same order as PA4Shunts, so
        /// AmpRanges[(int)Grp.ShuntType] in CurrentRangeUp picks the row for the group's shunt.
        /// Each row holds Auto at index 0 and then eleven fixed ranges in rising order. Auto's
        /// value equals the row's largest fixed range (200, 5 and 3). The external row is labelled
        /// in volts, not amps.
        /// </summary>
        private ClsRange[][] PA4AmpRanges = new ClsRange[3][]{
                                                                          new ClsRange[12] { new ClsRange(0, 200, "Auto"), 
                                                                                             new ClsRange(2, 0.1, "100mApk"),
                                                                                             new ClsRange(3, 0.2, "200mApk"),
                                                                                             new ClsRange(4, 0.5, "500mApk"),
                                                                                             new ClsRange(5, 1, "1Apk"),
                                                                                             new ClsRange(6, 2, "2Apk"),
                                                                                             new ClsRange(7, 5, "5Apk"),
                                                                                             new ClsRange(8, 10, "10Apk"),
                                                                                             new ClsRange(9, 20, "20Apk"),
                                                                                             new ClsRange(10, 50, "50Apk"),
                                                                                             new ClsRange(11, 100, "100Apk"),
                                                                                             new ClsRange(12, 200, "200Apk"),
                                                                                           },
                                                                          new ClsRange[12] { new ClsRange(0, 5, "Auto"), 
                                                                                             new ClsRange(2, 0.0025, "2.5mApk"),
                                                                                             new ClsRange(3, 0.0050, "5mApk"),
                                                                                             new ClsRange(4, 0.0125, "12.5mApk"),
                                                                                             new ClsRange(5, 0.025, "25mApk"),
                                                                                             new ClsRange(6, 0.05, "50mApk"),
                                                                                             new ClsRange(7, 0.125, "125mApk"),
                                                                                             new ClsRange(8, 0.25, "250mApk"),
                                                                                             new ClsRange(9, 0.5, "500mApk"),
                                                                                             new ClsRange(10, 1.25, "1.25Apk"),
                                                                                             new ClsRange(11, 2.5, "2.5Apk"),
                                                                                             new ClsRange(12, 5, "5Apk"),
                                                                                           },
                                                                          new ClsRange[12] { new ClsRange(0, 3, "Auto"), 
                                                                                             new ClsRange(2, 0.0015, "1.5mVpk"),
                                                                                             new ClsRange(3, 0.0030, "3mVpk"),
                                                                                             new ClsRange(4, 0.0075, "7.5mVpk"),
                                                                                             new ClsRange(5, 0.015, "15mVpk"),
                                                                                             new ClsRange(6, 0.03, "30mVpk"),
                                                                                             new ClsRange(7, 0.075, "75mVpk"),
                                                                                             new ClsRange(8, 0.15, "150mVpk"),
                                                                                             new ClsRange(9, 0.3, "300mVpk"),
                                                                                             new ClsRange(10, 0.75, "750mVpk"),
                                                                                             new ClsRange(11, 1.5, "1.5Vpk"),
                                                                                             new ClsRange(12, 3, "3Vpk"),
                                                                                            },
                                                                     };

        /// <summary>
        /// Voltage ranges use the same layout: Auto at index 0, carrying the 2000 of the top range,
        /// then ten fixed ranges rising from 2Vpk to 2000Vpk.
        /// </summary>
        private ClsRange[] PA4VoltRanges = new ClsRange[11] { new ClsRange(0, 2000, "Auto"), 
                                                             new ClsRange(3, 2, "2Vpk"),
                                                             new ClsRange(4, 5, "5Vpk"),
                                                             new ClsRange(5, 10, "10Vpk"),
                                                             new ClsRange(6, 20, "20Vpk"),
                                                             new ClsRange(7, 50, "50Vpk"),
                                                             new ClsRange(8, 100, "100Vpk"),
                                                             new ClsRange(9, 200, "200Vpk"),
                                                             new ClsRange(10, 500, "500Vpk"),
                                                             new ClsRange(11, 1000, "1000Vpk"),
                                                             new ClsRange(12, 2000, "2000Vpk")
                                                           };

        /// <summary>
        /// The first number runs 0 to 5 by list position and is not the Mode enum value. For
        /// example, Standby is 2 here while Mode.SBY is 4, so the two numbers cannot stand in for
        /// each other.
        /// </summary>
        private ClsParam<PowerLink.Mode>[] PA4Modes = new ClsParam<PowerLink.Mode>[] { new ClsParam<PowerLink.Mode>(0, PowerLink.Mode.NORMAL, "Normal"),
                                                                                        new ClsParam<PowerLink.Mode>(1, PowerLink.Mode.AM, "Ballast"),
                                                                                        new ClsParam<PowerLink.Mode>(2, PowerLink.Mode.SBY, "Standby"),
                                                                                        new ClsParam<PowerLink.Mode>(3, PowerLink.Mode.PWM, "PWM"),
                                                                                        new ClsParam<PowerLink.Mode>(4, PowerLink.Mode.INT, "Integrator"),
                                                                                        new ClsParam<PowerLink.Mode>(5, PowerLink.Mode.LPCOMPL, "Stb.Compl.")
                                                                                      };

        /// <summary>
        /// These entries take their number from the FreqSource enum, so the number and the enum
        /// value agree, from 0 to 3.
        /// </summary>
        private ClsParam<PowerLink.FreqSource>[] PA4FreqSources = new ClsParam<PowerLink.FreqSource>[] { new ClsParam<PowerLink.FreqSource>((int)PowerLink.FreqSource.VOLTAGE, PowerLink.FreqSource.VOLTAGE, "Voltage"),
                                                                                                                   new ClsParam<PowerLink.FreqSource>((int)PowerLink.FreqSource.CURRENT, PowerLink.FreqSource.CURRENT, "Current"),
                                                                                                                   new ClsParam<PowerLink.FreqSource>((int)PowerLink.FreqSource.EXT1, PowerLink.FreqSource.EXT1, "Ext 1"),
                                                                                                                   new ClsParam<PowerLink.FreqSource>((int)PowerLink.FreqSource.EXT2, PowerLink.FreqSource.EXT2, "Ext 2")
                                                                                                                 };

        /// <summary>
        /// Numbered by the FreqRange enum; WriteConfig turns these same three values into ":FSR:RNG
        /// 0", 1 and 2.
        /// </summary>
        private ClsParam<PowerLink.FreqRange>[] PA4FreqRanges = new ClsParam<PowerLink.FreqRange>[] { new ClsParam<PowerLink.FreqRange>((int)PowerLink.FreqRange.DEFAULT, PowerLink.FreqRange.DEFAULT, "> 10Hz"),
                                                                                                              new ClsParam<PowerLink.FreqRange>((int)PowerLink.FreqRange.F1TO100HZ, PowerLink.FreqRange.F1TO100HZ, "1 .. 100Hz"),
                                                                                                              new ClsParam<PowerLink.FreqRange>((int)PowerLink.FreqRange.F0P1TO10HZ, PowerLink.FreqRange.F0P1TO10HZ, "0.1 .. 10Hz")
                                                                                                            };

        /// <summary>
        /// As with the modes, the number is the list position: High is 0 here but Filter.HIGH is 1,
        /// and Low is 1 but Filter.LOW is 2.
        /// </summary>
        private ClsParam<PowerLink.Filter>[] PA4Filters = new ClsParam<PowerLink.Filter>[] { new ClsParam<PowerLink.Filter>(0, PowerLink.Filter.HIGH, "High"),
                                                                                               new ClsParam<PowerLink.Filter>(1, PowerLink.Filter.LOW, "Low")
                                                                                             };

        /// <summary>
        /// Also numbered by position, one below the Wiring enum: 1p2w is 0 here while Wiring._1P2W
        /// is 1.
        /// </summary>
        private ClsParam<Wiring>[] PA4Wiring = new ClsParam<Wiring>[] { new ClsParam<Wiring>(0, Wiring._1P2W, "1p2w"),
                                                                             new ClsParam<Wiring>(1, Wiring._1P3W, "1p3w"),
                                                                             new ClsParam<Wiring>(2, Wiring._3P3W, "3p3w"),
                                                                             new ClsParam<Wiring>(3, Wiring._3P4W, "3p4w")
                                                                            };

        /// <summary>
        /// Builds its own PA4000 identity, then installs the PA4000 tables.
        /// </summary>
        public ClsPA4000Link() : base(new ClsPMIdentity(InstrumentType.PA4000))
        {
            InitClass();
        }

        /// <summary>
        /// Takes an identity from the caller and attaches this class's MeasurementWorker_DoWork to
        /// the base's measurement worker before installing the tables.
        /// </summary>
        public ClsPA4000Link(ClsPMIdentity PA4000) : base(PA4000)
        {
            MeasurementWorker.DoWork += new DoWorkEventHandler(MeasurementWorker_DoWork);
            InitClass();
        }

        /// <summary>
        /// Points the base-class lookups at this instance's tables. Both constructors call it, so
        /// the tables are in place before the object is used.
        /// </summary>
        private void InitClass()
        {
            AmpRanges = PA4AmpRanges;
            VoltRanges = PA4VoltRanges;

            Shunts = PA4Shunts;
            Modes = PA4Modes;
            FreqSources = PA4FreqSources;
            FreqRanges = PA4FreqRanges;
            Filters = PA4Filters;
            WiringOptions = PA4Wiring;
            CommandDelay = 1;
        }

        /// <summary>
        /// Sizes the progress reporting for a config upload: each group counts StartNumber commands
        /// plus its enabled measurements. For example, two groups with StartNumber 20 and with 3
        /// and 5 enabled measurements give 20+3+20+5 = 48 steps, so each command adds 100/48 ≈ 2.08
        /// percent.
        /// </summary>
        protected override void InitUploadProgressInfo(int StartNumber)
        {
            int NumSteps = 0;

            foreach (KeyValuePair<int, ClsGroup> GrpConfPair in GroupConfig.GroupDict)
            {
                NumSteps += StartNumber;
                NumSteps += GrpConfPair.Value.MeasConfig.NumEnabledMeas;
            }

            fConfigProgress = 0;
            ConfigPercentComplete = 0;
            // With no groups, NumSteps stays 0 and the float division gives positive infinity
            // instead of throwing.
            fProgressPerCommand = 100f / NumSteps;
        }

        /// <summary>
        /// This raises the fixed current range of one group by one step and returns false once the
        /// range is at the last entry of the shunt's table. On a virtual instrument, no commands
        /// are sent and the range index is not changed, but the method still returns true.
        /// </summary>
        protected override bool CurrentRangeUp(int GrpNum)
        {
            // GrpNum must be a key of GroupDict.
            ClsGroup Grp = GroupConfig.GroupDict[GrpNum];

            // Each row has 12 entries, so index 11 is the top range; at 11 or above, the method
            // returns false without sending anything. Example: a 30A-shunt group at index 10
            // (100Apk) moves to 11 (200Apk) and returns true, and the next call returns false.
            if (Grp.CurrentRange >= AmpRanges[(int)Grp.ShuntType].Count() - 1)
            {
                return false;
            }

            if (!Identity.IsVirtual)
            {
                // Selects the group first so that the range command that follows applies to it.
                WriteCmdDirect(string.Format(":INST:NSEL {0}", GrpNum), 0);

                // Incremented before the command so that CurrentAmpsRangeNo reads the new range.
                Grp.CurrentRange++;
                WriteCmdDirect(string.Format(":RNG:AMP:FIX {0}", CurrentAmpsRangeNo(Grp)), 0);
            }

            return true;
        }

        public override CommStatus WriteConfig(int group = 0)
        {
            CommStatus rStatus = CommStatus.OK;

            try
            {
                this.InitUploadProgressInfo(20); // 20 - about number of commands needed to write config

                // Turn averaging on at highest level
                WriteCmdDirect(":AVG:AUT 1", 0);

                // The group argument is not used as input: each key overwrites it in turn, so
                // every configured group is written whatever the caller passes.
                foreach (KeyValuePair<int, ClsGroup> GrpConfPair in GroupConfig.GroupDict)
                {
                    group = GrpConfPair.Key;

                    // first do the generic write config
                    rStatus = base.WriteConfig(group);

                    // NOTE ORDER OF SETTING PARAM IS IMPORTANT
                    // processing must be correct to get correct maximum for frequency
                    // range because frequency range cmd looks at upper and lower limits

                    if (rStatus == CommStatus.OK)
                    {
                        // Internal30A has no case of its own and falls to the default ":SHU:INT".
                        switch (GrpConfPair.Value.ShuntType)
                        {
                            case Shunt.PA4External:
                                WriteCmdDirect(":SHU:EXT", 0);
                                break;
                            case Shunt.Internal1A:
                                WriteCmdDirect(":SHU:INT1A", 0);
                                break;
                            default:
                                WriteCmdDirect(":SHU:INT", 0);
                                break;
                        }

                        // DEFAULT, and LOW and FULL, which have no case, all send ":FSR:RNG 0".
                        switch (GrpConfPair.Value.FrequencyRange)
                        {
                            case FreqRange.F0P1TO10HZ:
                                WriteCmdDirect(":FSR:RNG 2", 0);
                                break;
                            case FreqRange.F1TO100HZ:
                                WriteCmdDirect(":FSR:RNG 1", 0);
                                break;
                            default:
                                WriteCmdDirect(":FSR:RNG 0", 0);
                                break;
                        }

                        // The listed modes other than AM and INT send no mode command here. Only a
                        // value with no case, such as CTRIPPLE or Harmonics, reaches ":MOD:NOR".
                        switch (GrpConfPair.Value.OperatingMode)
                        {
                            case Mode.NORMAL:
                                break;
                            case Mode.PWM:
                                break;
                            case Mode.INRUSH:
                                break;
                            case Mode.SBY:
                                break;
                            case Mode.CH:
                                break;
                            case Mode.VF:
                                break;
                            case Mode.LPCOMPL:
                                break;
                            case Mode.AM:
                                WriteCmdDirect(string.Format(":MOD:BAL:FREQ {0}", GrpConfPair.Value.BallastModFreq), 0);
                                break;
                            case Mode.INT:
                                // The StartMethod value is sent as its integer: Manual 0, Clock 1,
                                // Level 2.
                                WriteCmdDirect(string.Format(":MOD:INT:ST:METH {0}", (int)GrpConfPair.Value.IntegStartMethod), 0);
                                // The target PF goes through string.Format with the current
                                // culture, which the config worker sets to invariant, so the
                                // decimal separator is '.' whatever the PC's locale.
                                WriteCmdDirect(string.Format(":MOD:INT:PF {0}", GrpConfPair.Value.IntegTargetPF), 0);
                                break;
                            default:
                                WriteCmdDirect(":MOD:NOR", 0);
                                break;
                        }
                    }

                    // Called after every group, including one whose base write did not return OK.
                    FlushRxBuffer();

                }

                // unused groups must still be cleared otherwise
                // old config remains and measurement status
                // error arises because defaults aren't actually
                // the the device.

                int lastGroup = GroupConfig.GroupCount();
                // lastGroup starts at the number of configured groups and rises by one for each
                // fitted channel that no group holds, so spare channels are cleared as the next
                // group numbers. Example: with two groups and fitted channels 1 to 4, where 3 and
                // 4 are unused, GRP3 and then GRP4 are cleared, and each is selected and set to
                // 1p2w wiring.
                foreach (InstChNum iChannel in Identity.FittedChannels.Keys)
                {
                    if (GroupConfig.GetGroupWithChannel(iChannel) == null)
                    {
                        lastGroup++;
                        WriteCmdDirect(string.Format(":SEL:CLR:GRP{0}", lastGroup), 1000);
                        WriteCmdDirect(string.Format(":INST:NSEL {0}", lastGroup), 0);
                        WriteWiring(Wiring._1P2W);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, from the base write or from a command, ends the whole upload: it
                // is logged at DEBUG level, reported as WRITE_ERROR and returned. Commands already
                // sent are not undone.
                ClsLogger.Error("PA4000 WriteConfig","",ex.Message, ClsLogger.Levels.DEBUG);
                ReportCommError(CommStatus.WRITE_ERROR);
                return (CommStatus.WRITE_ERROR);
            }

            // rStatus is overwritten for each group, so the value returned is that of the last
            // group's base write. An earlier group's failure only skipped that group's shunt,
            // frequency and mode commands.
            return rStatus;
        }
    }
}
