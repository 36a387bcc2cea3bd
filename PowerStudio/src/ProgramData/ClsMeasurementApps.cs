/*
 * Builds and holds a fixed catalogue of measurement presets. Each preset is one ClsMeasurementApp
 * for a pair of app ID and instrument model, stored under a Tuple of the two. Init must run once
 * on an empty instance before anything reads the catalogue. It creates each preset, configures its
 * Groups through setter calls that use the named constants below, and adds the preset. Some
 * presets copy the Groups of a preset added earlier, so the order of blocks inside Init matters.
 * After Init, the two-argument indexer fetches one preset, and Match picks the preset needing the
 * most channels that still fit a category, generic ID, instrument and available channel count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PowerLink;
namespace PowerStudio.ProgramData
{
    /// <summary>
    /// Inheriting Dictionary gives callers the whole dictionary API (Count, Values, TryGetValue and
    /// the Tuple-keyed indexer) besides Init, Match and the two-argument indexer. Tuple compares by
    /// its items, so a newly built Tuple with the same ID and instrument finds the stored entry.
    /// Only Init adds entries in this class.
    /// </summary>
    public class ClsMeasurementApps :
        Dictionary<Tuple<MeasurementAppID, InstrumentType>, ClsMeasurementApp>
    {
        /// <summary>
        /// Named flags for the enable argument of SetStdMeasurement, SetHarmConfig, SetThdConfig
        /// and SetAmpAutoUp, so call sites read as words instead of bare booleans. SetSumResults
        /// receives a literal true instead, which has the same value as Enabled.
        /// </summary>
        private const bool Enabled = true;
        private const bool Disabled = false;
        /// <summary>
        /// Group numbers passed as the last argument of every Groups setter. GroupA is 1, so
        /// presets that pass the literal 1 (the standby presets and some ACPower presets) address
        /// the same group as those that pass GroupA. The two for loops need these values to be
        /// consecutive: GroupA..GroupD spans 1 to 4 and GroupA..GroupF spans 1 to 6.
        /// </summary>
        private const int GroupA = 1;
        private const int GroupB = 2;
        private const int GroupC = 3;
        private const int GroupD = 4;
        private const int GroupE = 5;
        private const int GroupF = 6;
        /// <summary>
        /// Integer codes for the fourth argument of SetHarmConfig. Every SetHarmConfig call in Init
        /// passes OddAndEven, which is 0.
        /// </summary>
        private const int OddAndEven = 0;
        private const int OddOnly = 1;
        /// <summary>
        /// Codes for the fifth argument of SetHarmConfig. Every call in Init passes Absolute, which
        /// is 0.
        /// </summary>
        private const int Absolute = 0;
        private const int RelToFund = 1;
        /// <summary>
        /// Codes for the sixth argument of SetThdConfig. Each SetThdConfig call in Init passes
        /// SeriesFormula, which is 0.
        /// </summary>
        private const int SeriesFormula = 0;
        private const int DifferenceFormula = 1;
        /// <summary>
        /// Codes for the fifth argument of SetThdConfig. Init passes ThdRefFund, which is 0, in
        /// each call.
        /// </summary>
        private const int ThdRefFund = 0;
        private const int ThdRefRms = 1;
        /// <summary>
        /// Codes for the fourth argument of SetThdConfig. Each call passes ExcludeDC, which is 0.
        /// The setters receive these codes as plain ints, so the numbers count and the names do
        /// not. Changing a value here changes every preset that uses that constant.
        /// </summary>
        private const int ExcludeDC = 0;
        private const int IncludeDC = 1;

        /// <summary>
        /// Init all measurement app configurations.
        /// </summary>
        /// 
        public void Init()
        {
            /////////////// WT230 Scenarios Setup ///////////////////////////////////

            #region AppDefault

            var app = new ClsMeasurementApp(
                MeasurementAppID.AppDefault,
                MeasureAppCategoryID.CatNone,
                InstrumentType.Instr1_WT230);

            // Init fills the catalogue one instrument at a time: WT230, WT330, WT5000, WT500,
            // WT3000, then WT310. Each block follows the same steps. It constructs the app with
            // ID, category and instrument, wires a channel into a group, and may name the group
            // and set filter, mode and other options. It then enables the standard readings,
            // configures harmonics or THD, sets RequiredChannelCount when more than one channel is
            // involved, and finally calls Add. All of a block's setter calls come before its Add.
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);

            // Voltage and current harmonics get identical arguments; only the MeasurementType
            // differs. This VHarm/AHarm pair, with 13, OddAndEven and Absolute, is repeated in
            // most presets that configure harmonics. A change meant for all of them has to be made
            // in each block.
            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            // The key is read back from the app's own ID and Instrument, so the key always matches
            // the object it points to. Dictionary.Add throws ArgumentException on a duplicate key,
            // so each app ID may appear only once per instrument. Calling Init a second time on
            // the same instance fails at this very first Add.
            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppACPower

            // Same single-channel base as the default preset, plus voltage and current THD
            // readings. The category is CatGeneral instead of CatNone, which is what Match filters
            // on.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppACPower,
                MeasureAppCategoryID.CatGeneral,
                InstrumentType.Instr1_WT230);
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            // Vthd and Athd are enabled as standard readings only. No SetThdConfig call is made in
            // ACPower presets, which configure harmonics instead.
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppInverterInput

            // The WT230 inverter presets use CatLED as their category, as do the inverter presets
            // of every other instrument in this catalogue.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterInput,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr1_WT230);
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            // SetName labels the group. Presets that skip it, such as the WT230 default and
            // ACPower, leave the group with whatever name ClsMeasurementApp starts with.
            app.Groups.SetName(GroupA, "Inverter Input");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            // The input preset enables Vthd but not Athd as a reading, while it still configures
            // both harmonic sets. ACPower, by contrast, enables both THD readings.
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            
            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppInverterOutput

            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterOutput,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr1_WT230);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Inverter Output");

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            // Output presets replace PF with Acf and configure no harmonics. The same holds for
            // every inverter-output preset in Init, including GroupB of the efficiency presets.
            app.Groups.SetStdMeasurement(MeasurementType.Acf, Enabled, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppBallastInput

            // Ballast presets sit under CatBallast, which Match uses to keep them apart from the
            // inverter presets that share the same readings.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppBallastInput,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr1_WT230);
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Ballast Input");

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            // Ballast presets add the Freq reading to the set used by the inverter input.
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppBallastOutput1Ch

            app = new ClsMeasurementApp(
                MeasurementAppID.AppBallastOutput1Ch,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr1_WT230);
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Ballast Output");
            // Ballast output presets set the filter, the mode, and the value 50 passed to
            // SetBallastModFreq on the group before enabling readings. Input presets leave all
            // three at whatever the group starts with.
            app.Groups.SetFilter(Filter.FilterNormal, GroupA);
            app.Groups.SetOperatingMode(Mode.Normal, GroupA);
            app.Groups.SetBallastModFreq(50, GroupA);

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd,  Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            // On WT230, as on WT310, current harmonics for the ballast output are configured with
            // Disabled, while WT500 and WT3000 pass Enabled. The remaining harmonic arguments are
            // still supplied.
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Disabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppLowPowerStandby

            app = new ClsMeasurementApp(
                MeasurementAppID.AppLowPowerStandby,
                MeasureAppCategoryID.CatStandby,
                InstrumentType.Instr1_WT230);
            // The standby presets configure THD through SetThdConfig and call neither
            // SetHarmConfig nor SetName with GroupA.
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            // Standby presets address the group with the literal 1 instead of GroupA. The value is
            // the same, so both forms reach the first group.
            app.Groups.SetName(1, "Input Group");
            app.Groups.SetFilter(Filter.FilterWide, 1);
            // Mode.Standby with FilterWide, plus 10 passed to SetStandbyIntegPeriod, sets this
            // preset apart from the compliance preset below. That preset uses QuickLowPower and
            // makes no SetStandbyIntegPeriod call.
            app.Groups.SetOperatingMode(Mode.Standby, 1);
            app.Groups.SetStandbyIntegPeriod(10, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, 1);
            // Only voltage THD is configured here. The WT500 standby preset also configures
            // current THD.
            app.Groups.SetThdConfig(MeasurementType.Vthd, Enabled, 13, ExcludeDC, ThdRefFund, SeriesFormula, 1);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppStandbyCompliance

            app = new ClsMeasurementApp(
                MeasurementAppID.AppStandbyCompliance,
                MeasureAppCategoryID.CatStandby,
                InstrumentType.Instr1_WT230);
            // Compliance presets share the standby category, so Match tells them apart only
            // through generic ID and RequiredChannelCount.
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(1, "Input Group");
            // Compliance presets use QuickLowPower mode, pass UrangeU1Freq to SetFrequencySource
            // and call SetAmpAutoUp with Enabled. They enable no Freq reading, unlike the standby
            // preset.
            app.Groups.SetOperatingMode(Mode.QuickLowPower, 1);
            app.Groups.SetFilter(Filter.FilterWide, 1);
            app.Groups.SetFrequencySource(FreqSource.UrangeU1Freq, 1);
            app.Groups.SetAmpAutoUp(Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, 1);
            // Both THD types get a SetThdConfig call with the same arguments. These presets
            // configure no VHarm or AHarm harmonics.
            app.Groups.SetThdConfig( MeasurementType.Vthd, Enabled, 13, ExcludeDC, ThdRefFund, SeriesFormula, 1);
            app.Groups.SetThdConfig(MeasurementType.Athd, Enabled, 13, ExcludeDC, ThdRefFund, SeriesFormula, 1);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            /////////////// WT330 Scenarios Setup ///////////////////////////////////

            #region AppDefault

            app = new ClsMeasurementApp(
               MeasurementAppID.AppDefault,
               MeasureAppCategoryID.CatNone,
                InstrumentType.Instr4_WT330);
            // WT330 presets differ from the WT230 ones by passing FilterHz500 to SetFilter in
            // every block. The WT330 set covers only four presets: Default, ACPower, InverterInput
            // and InverterOutput.
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetFilter(Filter.FilterHz500, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region App ACPower

            // The WT330 ACPower repeats the WT230 ACPower with the extra FilterHz500 call and,
            // like it, sets no group name.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppACPower,
                MeasureAppCategoryID.CatGeneral,
                InstrumentType.Instr4_WT330);
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetFilter(Filter.FilterHz500, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppInverterInput

            // The inverter input on WT330 sets no group name, unlike the WT230, WT500, WT3000 and
            // WT310 versions.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterInput,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr4_WT330);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetFilter(Filter.FilterHz500, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppInverterOutput

            // The WT330 inverter output keeps the WT330 filter and, like the other output presets,
            // configures no harmonics.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterOutput,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr4_WT330);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetFilter(Filter.FilterHz500, GroupA);

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Acf, Enabled, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            /////////////// WT5000 Scenarios Setup ///////////////////////////////////

            #region AppDefault

            app = new ClsMeasurementApp(
                MeasurementAppID.AppDefault,
                MeasureAppCategoryID.CatNone,
                InstrumentType.Instr5_WT5000);

            // WT5000 presets call SetFrequencySource with IrangeI1Freq in place of a filter
            // setting. Otherwise they mirror the four WT330 presets, without group names.
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetFrequencySource(FreqSource.IrangeI1Freq, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppACPower

            // WT5000 ACPower: the same readings and harmonics as on the other instruments, plus
            // the WT5000 frequency source.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppACPower,
                MeasureAppCategoryID.CatGeneral,
                InstrumentType.Instr5_WT5000);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetFrequencySource(FreqSource.IrangeI1Freq, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppInverterInput

            // The WT5000 inverter input, like WT330, is left without a group name.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterInput,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr5_WT5000);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetFrequencySource(FreqSource.IrangeI1Freq, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppInverterOutput

            // The WT5000 inverter output uses the same Acf reading set as on the other
            // instruments.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterOutput,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr5_WT5000);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetFrequencySource(FreqSource.IrangeI1Freq, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Acf, Enabled, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            /////////////// WT500 Scenarios Setup ///////////////////////////////////

            #region AppDefault

            app = new ClsMeasurementApp(
               MeasurementAppID.AppDefault,
               MeasureAppCategoryID.CatNone,
                InstrumentType.Instr2_WT500);

            // The WT500 default configures four groups in a loop. Each pass wires one channel into
            // the group of the same number and gives it the full default readings and harmonic
            // set. No group name and no RequiredChannelCount are set here.
            for (var group = GroupA; group <= GroupD; group++)
            {
                // Casting the group number to InstChNum yields the enum member whose underlying
                // value equals that number. Channel and group therefore line up only while
                // InstChNum values match GroupA..GroupD.
                app.Groups.SetWiring((InstChNum)group, Wiring.WiringSingle1Phase, group);
                app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, group);
                app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, group);
                app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, group);
                app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, group);

                app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, group);
                app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, group);
            }

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region App ACPower

            // The WT500 ACPower names group 1 "Input Group" with the literal 1. The ACPower
            // presets of WT230, WT330, WT5000 and WT310 set no name.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppACPower,
                MeasureAppCategoryID.CatGeneral,
                InstrumentType.Instr2_WT500);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(1, "Input Group");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppInverterInput

            // The WT500 inverter input mirrors the WT230 one, including the group name.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterInput,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr2_WT500);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Inverter Input");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppInverterOutput

            // The WT500 inverter output mirrors the WT230 one and has no RequiredChannelCount,
            // like the other single-group presets.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterOutput,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr2_WT500);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Inverter Output");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Acf, Enabled, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion  

            #region AppInverterEfficiency

            // The efficiency preset puts input and output in one app. GroupA repeats the
            // InverterInput setup on channel 1, and GroupB repeats the InverterOutput setup on
            // channel 2.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterEfficiency,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr2_WT500);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Inverter Input");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            // Wiring ChNum2 into GroupB makes this a two-group app. The readings below match the
            // standalone output preset, again without harmonics.
            app.Groups.SetWiring(InstChNum.ChNum2, Wiring.WiringSingle1Phase, GroupB);
            app.Groups.SetName(GroupB, "Inverter Output");

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Acf, Enabled, GroupB);

            // RequiredChannelCount is what Match filters on. Only apps with a value above zero and
            // no greater than the caller's channel count are candidates. The value 2 here matches
            // the two channels wired above.
            app.RequiredChannelCount = 2;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);


            #endregion

            #region AppBallastInput

            // The WT500 ballast input mirrors the WT230 one, with Freq and both harmonic sets
            // enabled.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppBallastInput,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr2_WT500);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Ballast Input");

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppBallastOutput1Ch

            // The WT500 ballast output enables current harmonics, unlike WT230 and WT310. The 2Ch
            // preset below inherits that setting through its copy.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppBallastOutput1Ch,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr2_WT500);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName( GroupA, "Ballast Output");
            app.Groups.SetFilter(Filter.FilterNormal, GroupA);
            app.Groups.SetOperatingMode( Mode.Normal, GroupA);
            app.Groups.SetBallastModFreq( 50, GroupA);

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppBallastOutput2Ch

            // The two-channel ballast output has no setup of its own apart from the changes after
            // the copy.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppBallastOutput2Ch,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr2_WT500);

            // Copies the Groups of AppBallastOutput1Ch for the same instrument instead of
            // repeating its calls. The indexer throws InvalidOperationException if that preset has
            // not been added yet, so this block must stay after the 1Ch block. The copy replaces
            // the Groups the constructor gave this app.
            app.Groups = this[MeasurementAppID.AppBallastOutput1Ch, InstrumentType.Instr2_WT500].Groups.DeepCopy();
            // The only changes from the one-channel preset: GroupA's channel 1 is rewired as
            // CurrentAddSingle, results are summed, and the app now needs two channels. Name,
            // filter, mode, the 50 passed to SetBallastModFreq and all readings come from the
            // copy.
            app.Groups.SetWiring( InstChNum.ChNum1, Wiring.CurrentAddSingle, GroupA );
            app.Groups.SetSumResults(true, GroupA);

            app.RequiredChannelCount = 2;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppBalastEfficiency3Ch

            // The three-channel ballast efficiency preset is built from scratch, and its 2Ch
            // variant below is copied from it.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppBalastEfficiency3Ch,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr2_WT500);

            // GroupA is the single-phase ballast input on channel 1. GroupB, configured below, is
            // the ballast output wired at ChNum2 with CurrentAddSingle and summed results. The app
            // declares three required channels.
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Ballast Input");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            app.Groups.SetWiring(InstChNum.ChNum2, Wiring.CurrentAddSingle, GroupB);
            app.Groups.SetName(GroupB, "Ballast Output");
            app.Groups.SetFilter(Filter.FilterNormal, GroupB);
            app.Groups.SetOperatingMode(Mode.Normal, GroupB);
            app.Groups.SetBallastModFreq(50, GroupB);
            // GroupB repeats the ballast output settings of the 1Ch preset and adds summing. The
            // summing goes with the CurrentAddSingle wiring, as in the 2Ch output preset.
            app.Groups.SetSumResults(true, GroupB);

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, GroupB);

            // In this efficiency preset the ballast output configures AHarm with Enabled as well.
            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupB);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupB);

            app.RequiredChannelCount = 3;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppBalastEfficiency2Ch

            app = new ClsMeasurementApp(
                MeasurementAppID.AppBalastEfficiency2Ch,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr2_WT500);

            // Built from the 3Ch preset, which must already be in the dictionary. Both groups are
            // rewired as plain single-phase on ChNum1 and ChNum2, and the channel need drops to 2.
            app.Groups = this[MeasurementAppID.AppBalastEfficiency3Ch, InstrumentType.Instr2_WT500].Groups.DeepCopy();
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetWiring(InstChNum.ChNum2, Wiring.WiringSingle1Phase, GroupB);

            app.RequiredChannelCount = 2;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion
            
            #region LowPowerStandby

            // The WT500 standby preset repeats the WT230 settings, with the extra Athd
            // SetThdConfig call below.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppLowPowerStandby,
                MeasureAppCategoryID.CatStandby,
                InstrumentType.Instr2_WT500);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(1, "Input Group");
            app.Groups.SetFilter(Filter.FilterWide, 1);
            app.Groups.SetOperatingMode(Mode.Standby, 1);
            app.Groups.SetStandbyIntegPeriod(10, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, 1);
            app.Groups.SetThdConfig(MeasurementType.Vthd, Enabled, 13, ExcludeDC, ThdRefFund, SeriesFormula, 1);
            app.Groups.SetThdConfig(MeasurementType.Athd, Enabled, 13, ExcludeDC, ThdRefFund, SeriesFormula, 1);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppStandbyCompliance

            // The WT500 compliance preset is identical in its calls to the WT230 and WT310 ones.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppStandbyCompliance,
                MeasureAppCategoryID.CatStandby,
                InstrumentType.Instr2_WT500);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(1, "Input Group");
            app.Groups.SetOperatingMode(Mode.QuickLowPower, 1);
            app.Groups.SetFilter(Filter.FilterWide, 1);
            app.Groups.SetFrequencySource(FreqSource.UrangeU1Freq, 1);
            app.Groups.SetAmpAutoUp(Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, 1);
            app.Groups.SetThdConfig( MeasurementType.Vthd, Enabled, 13, ExcludeDC, ThdRefFund, SeriesFormula, 1);
            app.Groups.SetThdConfig(MeasurementType.Athd, Enabled, 13, ExcludeDC, ThdRefFund, SeriesFormula, 1);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppPWMDriveOutput1Ch

            // The WT500 PWM-drive output uses FilterWide and Mode.PWMDrive on GroupA, the four
            // standard readings and both harmonic sets. The WT3000 version passes FilterNormal
            // instead.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppPWMDriveOutput1Ch,
                MeasureAppCategoryID.CatPWMDrive,
                InstrumentType.Instr2_WT500);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Drive Output");
            app.Groups.SetFilter(Filter.FilterWide, GroupA);
            app.Groups.SetOperatingMode(Mode.PWMDrive, GroupA);

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppPWMDriveOutput2Ch

            // The two-channel PWM-drive output depends on the 1Ch block above.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppPWMDriveOutput2Ch,
                MeasureAppCategoryID.CatPWMDrive,
                InstrumentType.Instr2_WT500);

            // Copies the WT500 1Ch preset, then applies the same CurrentAddSingle rewiring and
            // summing as the ballast 2Ch preset.
            app.Groups = this[MeasurementAppID.AppPWMDriveOutput1Ch, InstrumentType.Instr2_WT500].Groups.DeepCopy();
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.CurrentAddSingle, GroupA);
            app.Groups.SetSumResults(true, GroupA);

            app.RequiredChannelCount = 2;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppPWMDriveEfficiency4Ch

            // The four-channel PWM-drive efficiency preset is the root of a copy chain: the 3Ch
            // preset copies it, and the 2Ch preset copies the 3Ch.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppPWMDriveEfficiency4Ch,
                MeasureAppCategoryID.CatPWMDrive,
                InstrumentType.Instr2_WT500);

            // GroupA, "Drive Input", is wired at ChNum1 and GroupB, "Drive Output", at ChNum3.
            // Both use CurrentAddSingle with summed results, and only GroupB gets the PWMDrive
            // mode and the wide filter.
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.CurrentAddSingle, GroupA);
            app.Groups.SetName( GroupA, "Drive Input");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetSumResults(true, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            app.Groups.SetWiring(InstChNum.ChNum3, Wiring.CurrentAddSingle, GroupB);
            app.Groups.SetName(GroupB, "Drive Output");
            app.Groups.SetFilter(Filter.FilterWide, GroupB);
            app.Groups.SetOperatingMode(Mode.PWMDrive, GroupB);
            app.Groups.SetSumResults(true, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupB);
            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupB);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupB);

            // Four is the highest RequiredChannelCount in the catalogue. On an instrument with
            // four or more channels, Match prefers this preset over the 3Ch and 2Ch copies if they
            // share category and generic ID.
            app.RequiredChannelCount = 4;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppPWMDriveEfficiency3Ch

            app = new ClsMeasurementApp(
                MeasurementAppID.AppPWMDriveEfficiency3Ch,
                MeasureAppCategoryID.CatPWMDrive,
                InstrumentType.Instr2_WT500);

            // Derived from the 4Ch preset, so the 4Ch block must come first. GroupA is rewired to
            // plain single-phase on ChNum1, and GroupB moves to ChNum2 as CurrentAddSingle with
            // summing.
            app.Groups = this[MeasurementAppID.AppPWMDriveEfficiency4Ch, InstrumentType.Instr2_WT500].Groups.DeepCopy();
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetWiring(InstChNum.ChNum2, Wiring.CurrentAddSingle, GroupB);
            app.Groups.SetSumResults(true, GroupB);

            app.RequiredChannelCount = 3;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);
            #endregion

            #region AppPWMDriveEfficiency2Ch

            app = new ClsMeasurementApp(
                MeasurementAppID.AppPWMDriveEfficiency2Ch,
                MeasureAppCategoryID.CatPWMDrive,
                InstrumentType.Instr2_WT500);

            // Copied from the 3Ch preset, completing the chain from 4Ch to 3Ch to 2Ch. Only GroupB
            // changes, to plain single-phase on ChNum2. Moving any of these three blocks ahead of
            // its source makes the indexer throw.
            app.Groups = this[MeasurementAppID.AppPWMDriveEfficiency3Ch, InstrumentType.Instr2_WT500].Groups.DeepCopy();
            app.Groups.SetWiring(InstChNum.ChNum2, Wiring.WiringSingle1Phase, GroupB);

            app.RequiredChannelCount = 2;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region EnergyConsumption

            // Energy presets use CatEnergy and exist only for WT500 and WT3000 in this catalogue.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppEnergyConsumption,
                MeasureAppCategoryID.CatEnergy,
                InstrumentType.Instr2_WT500);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Input Group");
            // Energy presets run GroupA in ElectronicLoad mode. The WT500 version also enables
            // the hours, amp-hours and VAr-hours; the WT3000 one enables only the watt-hours.
            app.Groups.SetOperatingMode(Mode.ElectronicLoad, GroupA);

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, GroupA);
            // Hr, WHr, AHr and VArHr are enabled like any other standard reading. This preset
            // makes no harmonic or THD configuration call.
            app.Groups.SetStdMeasurement(MeasurementType.Hr, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.WHr, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.AHr, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.VArHr, Enabled, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            /////////////// WT3000 Scenarios Setup ///////////////////////////////////

            #region AppDefault

            app = new ClsMeasurementApp(
                MeasurementAppID.AppDefault,
                MeasureAppCategoryID.CatNone,
                InstrumentType.Instr3_WT3000);

            // The WT3000 default runs the same loop as the WT500 one, but over GroupA..GroupF.
            // That gives six groups, each wired to the channel with the same number.
            for (var group = GroupA; group <= GroupF; group++)
            {
                app.Groups.SetWiring((InstChNum)group, Wiring.WiringSingle1Phase, group);
                app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, group);
                app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, group);
                app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, group);
                app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, group);

                app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, group);
                app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, group);
            }

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region App ACPower

            // WT3000 ACPower names group 1 "Input Group" with the literal 1, as the WT500 version
            // does.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppACPower,
                MeasureAppCategoryID.CatGeneral,
                InstrumentType.Instr3_WT3000);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(1, "Input Group");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppInverterInput

            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterInput,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr3_WT3000);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Inverter Input");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppInverterOutput

            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterOutput,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr3_WT3000);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Inverter Output");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Acf, Enabled, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppInverterEfficiency

            // WT3000 inverter efficiency has the same two-group layout and channel need as the
            // WT500 version.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterEfficiency,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr3_WT3000);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Inverter Input");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            app.Groups.SetWiring(InstChNum.ChNum2, Wiring.WiringSingle1Phase, GroupB);
            app.Groups.SetName(GroupB, "Inverter Output");

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Acf, Enabled, GroupB);

            app.RequiredChannelCount = 2;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);


            #endregion 

            #region AppBallastInput

            app = new ClsMeasurementApp(
                MeasurementAppID.AppBallastInput,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr3_WT3000);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Ballast Input");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppBallastOutput1Ch

            // The WT3000 ballast output enables current harmonics, and the 2Ch copy below inherits
            // that.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppBallastOutput1Ch,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr3_WT3000);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Ballast Output");
            app.Groups.SetFilter(Filter.FilterNormal, GroupA);
            app.Groups.SetOperatingMode(Mode.Normal, GroupA);
            app.Groups.SetBallastModFreq(50, GroupA);

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppBallastOutput2Ch

            app = new ClsMeasurementApp(
                MeasurementAppID.AppBallastOutput2Ch,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr3_WT3000);

            // Same derivation as the WT500 ballast 2Ch, reading the WT3000 1Ch preset added above.
            // The instrument passed to the indexer must match this block's, or a different
            // instrument's Groups would be copied.
            app.Groups = this[MeasurementAppID.AppBallastOutput1Ch, InstrumentType.Instr3_WT3000].Groups.DeepCopy();
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.CurrentAddSingle, GroupA);
            app.Groups.SetSumResults(true, GroupA);

            app.RequiredChannelCount = 2;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppBalastEfficiency3Ch

            // The WT3000 ballast efficiency preset has the same layout as the WT500 one: GroupA
            // input on channel 1, GroupB summed output at ChNum2, three channels required.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppBalastEfficiency3Ch,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr3_WT3000);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Ballast Input");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            app.Groups.SetWiring(InstChNum.ChNum2, Wiring.CurrentAddSingle, GroupB);
            app.Groups.SetName(GroupB, "Ballast Output");
            app.Groups.SetFilter(Filter.FilterNormal, GroupB);
            app.Groups.SetOperatingMode(Mode.Normal, GroupB);
            app.Groups.SetBallastModFreq(50, GroupB);
            app.Groups.SetSumResults(true, GroupB);

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, GroupB);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupB);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupB);

            app.RequiredChannelCount = 3;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppBalastEfficiency2Ch

            app = new ClsMeasurementApp(
                MeasurementAppID.AppBalastEfficiency2Ch,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr3_WT3000);

            // Copies the WT3000 3Ch ballast preset and rewires both groups as single-phase, as on
            // WT500.
            app.Groups = this[MeasurementAppID.AppBalastEfficiency3Ch, InstrumentType.Instr3_WT3000].Groups.DeepCopy();
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetWiring(InstChNum.ChNum2, Wiring.WiringSingle1Phase, GroupB);

            app.RequiredChannelCount = 2;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppPWMDriveOutput1Ch

            app = new ClsMeasurementApp(
                MeasurementAppID.AppPWMDriveOutput1Ch,
                MeasureAppCategoryID.CatPWMDrive,
                InstrumentType.Instr3_WT3000);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Drive Output");
            // Here the PWM-drive output gets FilterNormal, where the WT500 version uses
            // FilterWide.
            app.Groups.SetFilter(Filter.FilterNormal, GroupA);
            app.Groups.SetOperatingMode(Mode.PWMDrive, GroupA);

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);


            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppPWMDriveOutput2Ch

            app = new ClsMeasurementApp(
                MeasurementAppID.AppPWMDriveOutput2Ch,
                MeasureAppCategoryID.CatPWMDrive,
                InstrumentType.Instr3_WT3000);

            // Copies the WT3000 1Ch PWM preset, which must be added above.
            app.Groups = this[MeasurementAppID.AppPWMDriveOutput1Ch, InstrumentType.Instr3_WT3000].Groups.DeepCopy();
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.CurrentAddSingle, GroupA);
            app.Groups.SetSumResults(true, GroupA);

            app.RequiredChannelCount = 2;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppPWMDriveEfficiency4Ch

            app = new ClsMeasurementApp(
                MeasurementAppID.AppPWMDriveEfficiency4Ch,
                MeasureAppCategoryID.CatPWMDrive,
                InstrumentType.Instr3_WT3000);

            // On WT3000, SetSumResults for GroupA comes right after SetName, and the group then
            // gets the same readings and harmonics as the WT500 version.
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.CurrentAddSingle, GroupA);
            app.Groups.SetName(GroupA,  "Drive Input");
            app.Groups.SetSumResults(true, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            app.Groups.SetWiring(InstChNum.ChNum3, Wiring.CurrentAddSingle, GroupB);
            app.Groups.SetName(GroupB, "Drive Output");
            // GroupB uses FilterNormal here as well, matching the WT3000 one-channel PWM output.
            app.Groups.SetFilter(Filter.FilterNormal, GroupB);
            app.Groups.SetOperatingMode(Mode.PWMDrive, GroupB);
            app.Groups.SetSumResults(true, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupB);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupB);
            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupB);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupB);


            app.RequiredChannelCount = 4;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppPWMDriveEfficiency3Ch

            app = new ClsMeasurementApp(
                MeasurementAppID.AppPWMDriveEfficiency3Ch,
                MeasureAppCategoryID.CatPWMDrive,
                InstrumentType.Instr3_WT3000);

            // Reads the WT3000 4Ch preset. As on WT500, the three PWM efficiency presets form a
            // copy chain that fixes their order in Init.
            app.Groups = this[MeasurementAppID.AppPWMDriveEfficiency4Ch, InstrumentType.Instr3_WT3000].Groups.DeepCopy();
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetWiring(InstChNum.ChNum2, Wiring.CurrentAddSingle, GroupB);
            app.Groups.SetSumResults(true, GroupB);

            app.RequiredChannelCount = 3;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);
            #endregion

            #region AppPWMDriveEfficiency2Ch

            app = new ClsMeasurementApp(
                MeasurementAppID.AppPWMDriveEfficiency2Ch,
                MeasureAppCategoryID.CatPWMDrive,
                InstrumentType.Instr3_WT3000);

            // Copies the WT3000 3Ch preset and rewires only GroupB to single-phase on ChNum2.
            app.Groups = this[MeasurementAppID.AppPWMDriveEfficiency3Ch, InstrumentType.Instr3_WT3000].Groups.DeepCopy();
            app.Groups.SetWiring(InstChNum.ChNum2, Wiring.WiringSingle1Phase, GroupB);

            app.RequiredChannelCount = 2;

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region EnergyConsumption

            // The WT3000 energy preset shares the group name and ElectronicLoad mode of the WT500
            // one.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppEnergyConsumption,
                MeasureAppCategoryID.CatEnergy,
                InstrumentType.Instr3_WT3000);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Input Group");
            app.Groups.SetOperatingMode(Mode.ElectronicLoad, GroupA);

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.WHr, Enabled, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            /////////////// WT310 Scenarios Setup ///////////////////////////////////

            #region AppDefault

            app = new ClsMeasurementApp(
                MeasurementAppID.AppDefault,
                MeasureAppCategoryID.CatNone,
                InstrumentType.Instr6_WT310);

            // WT310 presets cover the same eight app IDs as WT230, with matching group settings
            // and no filter or frequency-source call on the default preset.
            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppACPower

            // WT310 ACPower mirrors WT230 ACPower and sets no group name.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppACPower,
                MeasureAppCategoryID.CatGeneral,
                InstrumentType.Instr6_WT310);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppInverterInput

            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterInput,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr6_WT310);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Inverter Input");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppInverterOutput

            app = new ClsMeasurementApp(
                MeasurementAppID.AppInverterOutput,
                MeasureAppCategoryID.CatLED,
                InstrumentType.Instr6_WT310);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Inverter Output");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Acf, Enabled, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppBallastInput

            app = new ClsMeasurementApp(
                MeasurementAppID.AppBallastInput,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr6_WT310);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Ballast Input");
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Enabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppBallastOutput1Ch

            // The WT310 ballast output passes Disabled for AHarm, matching WT230.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppBallastOutput1Ch,
                MeasureAppCategoryID.CatBallast,
                InstrumentType.Instr6_WT310);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(GroupA, "Ballast Output");
            app.Groups.SetFilter(Filter.FilterNormal, GroupA);
            app.Groups.SetOperatingMode(Mode.Normal, GroupA);
            app.Groups.SetBallastModFreq(50, GroupA);

            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, GroupA);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, GroupA);

            app.Groups.SetHarmConfig(MeasurementType.VHarm, Enabled, 13, OddAndEven, Absolute, GroupA);
            app.Groups.SetHarmConfig(MeasurementType.AHarm, Disabled, 13, OddAndEven, Absolute, GroupA);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region LowPowerStandby

            // The WT310 standby preset matches WT230: Athd is enabled as a reading, but only Vthd
            // gets SetThdConfig.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppLowPowerStandby,
                MeasureAppCategoryID.CatStandby,
                InstrumentType.Instr6_WT310);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(1, "Input Group");
            app.Groups.SetFilter(Filter.FilterWide, 1);
            app.Groups.SetOperatingMode(Mode.Standby, 1);
            app.Groups.SetStandbyIntegPeriod(10, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Freq, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, 1);
            app.Groups.SetThdConfig(MeasurementType.Vthd, Enabled, 13, ExcludeDC, ThdRefFund, SeriesFormula, 1);

            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion

            #region AppStandbyCompliance

            // The WT310 compliance preset repeats the WT230 and WT500 calls unchanged.
            app = new ClsMeasurementApp(
                MeasurementAppID.AppStandbyCompliance,
                MeasureAppCategoryID.CatStandby,
                InstrumentType.Instr6_WT310);

            app.Groups.SetWiring(InstChNum.ChNum1, Wiring.WiringSingle1Phase, GroupA);
            app.Groups.SetName(1, "Input Group");
            app.Groups.SetOperatingMode(Mode.QuickLowPower, 1);
            app.Groups.SetFilter(Filter.FilterWide, 1);
            app.Groups.SetFrequencySource(FreqSource.UrangeU1Freq, 1);
            app.Groups.SetAmpAutoUp(Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Vrms, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Arms, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Watts, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.PF, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Vthd, Enabled, 1);
            app.Groups.SetStdMeasurement(MeasurementType.Athd, Enabled, 1);
            app.Groups.SetThdConfig(MeasurementType.Vthd, Enabled, 13, ExcludeDC, ThdRefFund, SeriesFormula, 1);
            app.Groups.SetThdConfig(MeasurementType.Athd, Enabled, 13, ExcludeDC, ThdRefFund, SeriesFormula, 1);


            // This is the last Add of Init. The catalogue now holds 58 entries: eight for WT230,
            // four each for WT330 and WT5000, eighteen for WT500, sixteen for WT3000 and eight for
            // WT310.
            this.Add(new Tuple<MeasurementAppID, InstrumentType>(app.ID, app.Instrument), app);

            #endregion
        }

        /// <summary>
        /// Match returns the preset for one category, generic ID and instrument whose
        /// RequiredChannelCount is largest without exceeding numOfCh, or null if none fits. An app
        /// whose RequiredChannelCount was never set in Init keeps whatever ClsMeasurementApp gives
        /// it. Such an app can be returned only if that value is above zero. Match reads the
        /// catalogue and changes nothing, so it gives useful results only after Init.
        /// </summary>
        public ClsMeasurementApp Match(
            MeasureAppCategoryID catID,
            MeasureAppGenericID genID,
            InstrumentType instrType,
            int numOfCh)
        {
            // Zero available channels returns null at once. A negative count also ends in null,
            // because no candidate can be above zero and at most a negative number.
            if (numOfCh == 0) return null;
            // ToList collects the candidates once. All four conditions must hold together, so a
            // preset for another instrument never matches, even with the same category and generic
            // ID.
            var revApps =
                this.Values.Where(app =>
                    (app.CategoryID == catID) &&
                    (app.GenericID == genID) &&
                    (app.Instrument == instrType) &&
                    (app.RequiredChannelCount <= numOfCh) &&
                    (app.RequiredChannelCount > 0)).ToList();

            // oldApp holds the best candidate so far and minReqCh its channel count. Starting at 0
            // means the first candidate always qualifies, since every candidate has a count above
            // zero.
            ClsMeasurementApp oldApp = null;
            var minReqCh = 0;
            // The Where predicate runs lazily inside the loop and reads the captured minReqCh, so
            // each test sees the value set by the previous pass. The result is a running maximum
            // in which only a strictly larger count replaces the current pick, so on a tie the
            // candidate found first in Values order wins. Example: counts 1, 2, 2, 3 with numOfCh
            // 2 leave 1, 2, 2. The loop takes 1, then the first 2, skips the second 2 and returns
            // that first two-channel app.
            foreach (var newApp in revApps.Where(newApp => minReqCh < newApp.RequiredChannelCount))
            {
                minReqCh = newApp.RequiredChannelCount;
                oldApp = newApp;
            }
            // Null when the filter left no candidates.
            return oldApp;
        }
        #region indexers
        /// <summary>
        /// Two-argument lookup used inside Init to find the source preset for each DeepCopy. It has
        /// only a getter, so entries are added through Add or the inherited Tuple indexer.
        /// </summary>
        public ClsMeasurementApp this[MeasurementAppID id, InstrumentType instr]
        {
            get
            {
                // A new Tuple finds the stored entry because Tuple equality and hashing compare
                // its items, not its reference.
                var key = new Tuple<MeasurementAppID, InstrumentType>(id, instr);
                // this[key] here calls the inherited Dictionary indexer that takes the Tuple, not
                // this overload, so there is no recursion. The second condition compares the
                // stored app's Instrument with the requested one.
                if (ContainsKey(key) && this[key].Instrument == instr)
                    return this[key];
                // A missing pair raises InvalidOperationException with the ID and instrument in
                // the message, instead of the KeyNotFoundException the inherited indexer would
                // throw.
                throw new InvalidOperationException(
                    string.Format("Measurement app {0} for {1} does not exists", id, instr));
            }
        }
        #endregion       
    }
}
