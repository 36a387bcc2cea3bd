/*
 * Builds a lookup of control settings for each instrument and mode, keyed by an (InstrumentType,
 * Mode) tuple. Init creates one ClsModeSetting per supported pair, changes only the properties
 * that should differ from that class's own initial values, and adds it. After that, the
 * two-argument indexer retrieves it. Init must run once before any lookup; a second call adds the
 * same keys again and Dictionary.Add throws ArgumentException. Pairs Init never adds, such as
 * WTRID or SHUNT in any mode but System, make the indexer throw InvalidOperationException.
 */
using PowerLink;
using PowerLink.Properties;
using PowerStudio.Util;
using PowerStudio.WPFControls;
using System;
using System.Collections.Generic;
using System.Windows;

namespace PowerStudio.ProgramData
{
    /// <summary>
    /// This class contains information to show and to enable the controls in the Mainwindow2 for each mode of each instrument
    /// </summary>
    public class ClsModeSettings : Dictionary<Tuple<InstrumentType, Mode>, ClsModeSetting>
    {
        /// <summary>
        /// Initialize each instrument, mode pair with appropriate settings
        /// </summary>
        public void Init()
        {
            // One variable is reused for every entry; each block assigns a freshly constructed
            // ClsModeSetting to it before setting properties.
            ClsModeSetting ms;
            #region MX15
            #region System Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.MX15, Mode.System);
            // MX15 System mode is added unchanged, so every property keeps the value
            // ClsModeSetting starts with. The key comes from the object's own Instrument and ID,
            // so key and contents agree at insertion.
            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Standby Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.MX15, Mode.Standby);

            // Visibility
            ms.Standby = Visibility.Visible;

            // Controls
            ms.FilterEnabled = false;
            // The filter is pinned to Full: its Enabled flag is off and its Setting forced. This
            // pairing of a false Enabled flag with a forced Setting or Checked value recurs
            // throughout. Choices are stored as ints cast from ChannelData enums.
            ms.FilterSetting = (int)ChannelData.UpperFilterEnum.Full;

            // Standby switches off a long list of measurement flags but sets none of their Checked
            // values, so those keep their starting state.
            ms.VpkpEnabled = false;
            ms.VpknEnabled = false;
            ms.ApkpEnabled = false;
            ms.ApknEnabled = false;

            ms.VpkEnabled = false;
            ms.ApkEnabled = false;

            ms.VdcEnabled = false;
            ms.AdcEnabled = false;
            ms.AcfEnabled = false;

            ms.Z_Enabled = false;
            ms.R_Enabled = false;
            ms.X_Enabled = false;

            ms.VrmnEnabled = false;
            ms.ArmnEnabled = false;

            ms.VfEnabled = false;
            ms.AfEnabled = false;
            ms.WfEnabled = false;

            ms.VAfEnabled = false;
            ms.VArfEnabled = false;
            ms.PFfEnabled = false;

            ms.VrmnfEnabled = false;
            ms.ArmnfEnabled = false;

            ms.AThdEnabled = false;
            ms.AdfEnabled = false;

            ms.AmpHarmEnabled = false;
            ms.WattHarmEnabled = false;

            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Harmonics Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.MX15, Mode.Harmonics);

            // Controls
            ms.AmpsRangeEnabled = false;
            // The amps range flag is off, with auto-up forced on.
            ms.AmpsAutoUpSetting = true;

            ms.FilterEnabled = false;
            ms.FilterSetting = (int)ChannelData.UpperFilterEnum.Full;

            ms.FrqSourceEnabled = false;
            // The frequency source is pinned to Voltage.
            ms.FrqSourceSetting = (int)ChannelData.FrequencyEnum.Voltage;

            // In Harmonics each of these quantities has its Enabled flag off yet Checked forced
            // true, so the setting fixes them as selected.
            ms.VrmsEnabled = false;
            ms.VrmsChecked = true;
            ms.ArmsEnabled = false;
            ms.ArmsChecked = true;

            ms.WattsEnabled = false;
            ms.WattsChecked = true;
            ms.FreqEnabled = false;
            ms.FreqChecked = true;
            ms.PF_Enabled = false;
            ms.PF_Checked = true;

            ms.VcfEnabled = false;
            ms.VcfChecked = true;
            ms.AcfEnabled = false;
            ms.AcfChecked = true;
            ms.ThdEnabled = false;
            ms.VThdEnabled = false;
            ms.VThdChecked = true;
            ms.AThdEnabled = false;
            ms.AThdChecked = true;
            ms.ThdRangeEnabled = false;
            // Every THD option is disabled and pinned: range VThd, sequence Normal, reference
            // Fundamental, DC not included.
            ms.ThdRangeSetting = (int)ChannelData.ThdRangeEnum.VThd;
            ms.ThdSequenceEnabled = false;
            ms.ThdSequenceSetting = (int)ChannelData.ThdSequenceEnum.Normal;
            ms.ThdReferenceEnabled = false;
            ms.ThdReferenceSetting = (int)ChannelData.ThdReferenceEnum.Fundamental;
            ms.ThdDCIncludedEnabled = false;
            ms.ThdDCIncludedSetting = (int)ChannelData.ThdDCIncludedEnum.No;

            // The voltage and current harmonic checks are cleared, while their Enabled flags keep
            // their starting values.
            ms.VoltHarmChecked = false;

            ms.AmpHarmChecked = false;

            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Meter Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.MX15, Mode.Meter);

            // Controls
            ms.AmpHarmEnabled = false;
            // Meter mode only disables and unchecks the AmpHarm, AThd and Adf pairs; everything
            // else is left as constructed.
            ms.AmpHarmChecked = false;

            ms.AThdEnabled = false;
            ms.AThdChecked = false;

            ms.AdfEnabled = false;
            ms.AdfChecked = false;

            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #endregion

            #region WTRID
            #region System Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.WTRID, Mode.System);
            // WTRID and SHUNT get only a System entry, so looking up any other mode for them
            // throws in the indexer.
            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #endregion

            #region SHUNT
            #region System Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.SHUNT, Mode.System);
            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #endregion

            #region SC
            #region System Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.SC, Mode.System);

            // Visibility
            ms.FrqRange = Visibility.Visible;

            // Unlike MX15, every SC mode makes FrqRange visible, starting with System.
            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Meter Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.SC, Mode.Meter);

            // Visibility
            ms.FrqRange = Visibility.Visible;
            // SC Meter also shows Ballast, and pins the frequency range to Hz3_775 with its
            // Enabled flag off.
            ms.Ballast = Visibility.Visible;

            // Controls
            ms.FilterEnabled = false;
            ms.FilterSetting = (int)ChannelData.UpperFilterEnum.Full;
            ms.FrqRangeEnabled = false;
            ms.FrqRangeSetting = (int)ChannelData.FrequencyRangeEnum.Hz3_775;

            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Standby Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.SC, Mode.Standby);

            // Visibility
            ms.FrqRange = Visibility.Visible;
            // SC Standby changes only the filter, the frequency range and the two visibilities. It
            // sets none of the long list of disabled flags that MX15 Standby sets.
            ms.Standby = Visibility.Visible;

            // Controls
            ms.FilterEnabled = false;
            ms.FilterSetting = (int)ChannelData.UpperFilterEnum.Full;
            ms.FrqRangeEnabled = false;
            ms.FrqRangeSetting = (int)ChannelData.FrequencyRangeEnum.Hz3_775;

            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Harmonics Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.SC, Mode.Harmonics);

            // Visibility
            ms.AmpsRangeEnabled = false;
            // SC Harmonics repeats the MX15 Harmonics values and adds FrqRange visibility plus a
            // pinned Hz3_775 frequency range.
            ms.AmpsAutoUpSetting = true;
            ms.FrqRange = Visibility.Visible;

            // Controls
            ms.FilterEnabled = false;
            ms.FilterSetting = (int)ChannelData.UpperFilterEnum.Full;
            ms.FrqSourceEnabled = false;
            ms.FrqSourceSetting = (int)ChannelData.FrequencyEnum.Voltage;
            ms.FrqRangeEnabled = false;
            // Hz3_775 is the same pinned range used in SC Meter and Standby.
            ms.FrqRangeSetting = (int)ChannelData.FrequencyRangeEnum.Hz3_775;

            ms.VrmsEnabled = false;
            ms.VrmsChecked = true;
            ms.ArmsEnabled = false;
            ms.ArmsChecked = true;

            ms.WattsEnabled = false;
            ms.WattsChecked = true;
            ms.FreqEnabled = false;
            ms.FreqChecked = true;
            ms.PF_Enabled = false;
            ms.PF_Checked = true;

            ms.VcfEnabled = false;
            ms.VcfChecked = true;
            ms.AcfEnabled = false;
            ms.AcfChecked = true;
            ms.ThdEnabled = false;
            ms.VThdEnabled = false;
            ms.VThdChecked = true;
            ms.AThdEnabled = false;
            ms.AThdChecked = true;
            ms.ThdRangeEnabled = false;
            ms.ThdRangeSetting = (int)ChannelData.ThdRangeEnum.VThd;
            ms.ThdSequenceEnabled = false;
            ms.ThdSequenceSetting = (int)ChannelData.ThdSequenceEnum.Normal;
            ms.ThdReferenceEnabled = false;
            ms.ThdReferenceSetting = (int)ChannelData.ThdReferenceEnum.Fundamental;
            ms.ThdDCIncludedEnabled = false;
            ms.ThdDCIncludedSetting = (int)ChannelData.ThdDCIncludedEnum.No;

            ms.VoltHarmChecked = false;

            ms.AmpHarmChecked = false;

            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Power Quality Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.SC, Mode.PowerQuality);

            // Visibility
            ms.FrqRange = Visibility.Visible;

            // Controls
            ms.FilterEnabled = false;
            // SC Power Quality pins only the filter to Full.
            ms.FilterSetting = (int)ChannelData.UpperFilterEnum.Full;

            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Integrator Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.SC, Mode.Integrator);

            // Visibility
            ms.FrqRange = Visibility.Visible;
            // Integrator is shown only in this SC mode, not in EMSTATXN's Integrator entry.
            ms.Integrator = Visibility.Visible;

            // For SC Integrator, every one of these integrator quantities is both enabled and
            // checked.
            ms.HrEnabled = true;
            ms.HrChecked = true;
            ms.WHrEnabled = true;
            ms.WHrChecked = true;
            ms.VAHrEnabled = true;
            ms.VAHrChecked = true;
            ms.VArHrEnabled = true;
            ms.VArHrChecked = true;
            ms.AHrEnabled = true;
            ms.AHrChecked = true;
            ms.WavEnabled = true;
            ms.WavChecked = true;
            ms.PFavEnabled = true;
            ms.PFavChecked = true;
            ms.CVArEnabled = true;
            ms.CVArChecked = true;
            ms.VAHfEnabled = true;
            ms.VAHfChecked = true;
            ms.VArHfEnabled = true;
            ms.VArHfChecked = true;

            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #endregion

            #region EMSTATXN
            #region System Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.EMSTATXN, Mode.System);
            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Meter Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.EMSTATXN, Mode.Meter);

            // Visibility
            ms.Ballast = Visibility.Visible;

            // Controls
            ms.FilterEnabled = false;
            // EMSTATXN pins the filter to Filter9 rather than Full, in both Meter and Power
            // Quality.
            ms.FilterSetting = (int)ChannelData.UpperFilterEnum.Filter9;

            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Power Quality Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.EMSTATXN, Mode.PowerQuality);

            // Controls
            ms.FilterEnabled = false;
            ms.FilterSetting = (int)ChannelData.UpperFilterEnum.Filter9;

            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Integrator Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.EMSTATXN, Mode.Integrator);

            // Controls
            ms.HrEnabled = false;
            // EMSTATXN Integrator enables and checks only WHr, VAHr and VArHr. The remaining flags
            // are switched off without setting their Checked values, so those keep their starting
            // state.
            ms.WHrEnabled = true;
            ms.WHrChecked = true;
            ms.VAHrEnabled = true;
            ms.VAHrChecked = true;
            ms.VArHrEnabled = true;
            ms.VArHrChecked = true;
            ms.AHrEnabled = false;
            ms.WavEnabled = false;
            ms.PFavEnabled = false;
            ms.CVArEnabled = false;
            ms.VAHfEnabled = false;
            ms.VArHfEnabled = false;

            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #endregion

            #region PWRElite_DM5 (Dual Mode) (Parent)
            #region System Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.PWRElite_DM5, Mode.System);
            // PWRElite_DM5 gets the same four modes with the same values as MX15: System
            // unchanged, then Standby, Harmonics and Meter.
            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Standby Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.PWRElite_DM5, Mode.Standby);

            // Visibility
            ms.Standby = Visibility.Visible;

            // Controls
            ms.FilterEnabled = false;
            // As in MX15 Standby, the filter is pinned to Full and the same list of measurement
            // flags follows, all switched off.
            ms.FilterSetting = (int)ChannelData.UpperFilterEnum.Full;

            ms.VpkpEnabled = false;
            ms.VpknEnabled = false;
            ms.ApkpEnabled = false;
            ms.ApknEnabled = false;

            ms.VpkEnabled = false;
            ms.ApkEnabled = false;

            ms.VdcEnabled = false;
            ms.AdcEnabled = false;
            ms.AcfEnabled = false;

            ms.Z_Enabled = false;
            ms.R_Enabled = false;
            ms.X_Enabled = false;

            ms.VrmnEnabled = false;
            ms.ArmnEnabled = false;

            ms.VfEnabled = false;
            ms.AfEnabled = false;
            ms.WfEnabled = false;

            ms.VAfEnabled = false;
            ms.VArfEnabled = false;
            ms.PFfEnabled = false;

            ms.VrmnfEnabled = false;
            ms.ArmnfEnabled = false;

            ms.AThdEnabled = false;
            ms.AdfEnabled = false;

            ms.AmpHarmEnabled = false;
            ms.WattHarmEnabled = false;


            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Harmonics Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.PWRElite_DM5, Mode.Harmonics);

            // Controls
            ms.AmpsRangeEnabled = false;
            // Harmonics settings here match MX15 Harmonics exactly, including the pinned THD
            // options.
            ms.AmpsAutoUpSetting = true;

            ms.FilterEnabled = false;
            ms.FilterSetting = (int)ChannelData.UpperFilterEnum.Full;

            ms.FrqSourceEnabled = false;
            ms.FrqSourceSetting = (int)ChannelData.FrequencyEnum.Voltage;

            ms.VrmsEnabled = false;
            ms.VrmsChecked = true;
            ms.ArmsEnabled = false;
            ms.ArmsChecked = true;

            ms.WattsEnabled = false;
            ms.WattsChecked = true;
            ms.FreqEnabled = false;
            ms.FreqChecked = true;
            ms.PF_Enabled = false;
            ms.PF_Checked = true;

            ms.VcfEnabled = false;
            ms.VcfChecked = true;
            ms.AcfEnabled = false;
            ms.AcfChecked = true;
            ms.ThdEnabled = false;
            ms.VThdEnabled = false;
            ms.VThdChecked = true;
            ms.AThdEnabled = false;
            ms.AThdChecked = true;
            ms.ThdRangeEnabled = false;
            ms.ThdRangeSetting = (int)ChannelData.ThdRangeEnum.VThd;
            ms.ThdSequenceEnabled = false;
            ms.ThdSequenceSetting = (int)ChannelData.ThdSequenceEnum.Normal;
            ms.ThdReferenceEnabled = false;
            ms.ThdReferenceSetting = (int)ChannelData.ThdReferenceEnum.Fundamental;
            ms.ThdDCIncludedEnabled = false;
            ms.ThdDCIncludedSetting = (int)ChannelData.ThdDCIncludedEnum.No;

            ms.VoltHarmChecked = false;

            ms.AmpHarmChecked = false;

            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #region Meter Mode
            // Initialize
            ms = new ClsModeSetting(InstrumentType.PWRElite_DM5, Mode.Meter);

            // Controls
            ms.AmpHarmEnabled = false;
            // Meter mode again disables and unchecks only the AmpHarm, AThd and Adf pairs.
            ms.AmpHarmChecked = false;

            ms.AThdEnabled = false;
            ms.AThdChecked = false;

            ms.AdfEnabled = false;
            ms.AdfChecked = false;

            this.Add(new Tuple<InstrumentType, Mode>(ms.Instrument, ms.ID), ms);
            #endregion
            #endregion
        }

        /// <summary>
        /// Indexer to look up instrument, mode pair settings
        /// </summary>
        public ClsModeSetting this[InstrumentType instr, Mode id]
        {
            get
            {
                // Tuple compares by its items, so a newly built key matches the one Init stored.
                Tuple<InstrumentType, Mode> key = new Tuple<InstrumentType, Mode>(instr, id);
                // A setting is returned only if its key exists and the stored setting's ID equals
                // the requested mode; otherwise an InvalidOperationException names both. Here
                // this[key] takes a Tuple, so it resolves to the base Dictionary indexer, not to
                // this one.
                if(this.ContainsKey(key) && this[key].ID == id)
                    return this[key];
                else
                    throw new InvalidOperationException(string.Format("Mode {0} for {1} do not exist", id, instr));
                
            }
        }
    }
}
