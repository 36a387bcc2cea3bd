/*
 * Shows and edits the presentation settings of one instrument group (mode, current, voltage,
 * measurement and wiring) by driving several child panels. SetCombosAndSpinners stores the
 * instrument and fills the panels, and every later step reads that stored instrument. Once the
 * control is loaded, each mode change looks up a ClsModeSetting for the instrument type and the
 * new mode, then applies its enable flags and any preset values to the panel controls. The wiring
 * combo lists only the wiring options the instrument's channel count can support. Picking one
 * writes it to group 1, refreshes the first group tab's controls and applies that group's
 * defaults.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PowerLink;
using PowerStudio.Logger;
using PowerStudio.ProgramData;
using PowerStudio.Util;
using PowerStudio.UserData;

namespace PowerStudio.Setup.PresentationFrame
{
    /// <summary>
    /// Interaction logic for ucPresentationFrame.xaml
    /// </summary>
    public partial class UcPresentationFrame : UserControl
    {
        /// <summary>
        /// Instrument shown by this control, set by SetCombosAndSpinners. The other members read it
        /// without a null check, so that call has to come first.
        /// </summary>
        ClsInstrument instrument;

        public UcPresentationFrame()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the child panels for one instrument and group index. The groupIdx goes only to the
        /// current and measurement panels; the wiring combo always describes group 1.
        /// </summary>
        public void SetCombosAndSpinners(ClsInstrument inst, int groupIdx)
        {

            // Stored before SetUpWiringCombobox runs, because that method reads the field rather
            // than taking the instrument as an argument.
            instrument = inst;
            modePanel.FillCombo(inst.PMConnection.PMxxxx);
           
           
            currentPanel.InitCurrentPanel(inst, groupIdx);

            SetUpWiringCombobox();
            mearsurementPanel.SetupLayout(inst, groupIdx);

            // Only PM320E and PM330 get a lower limit of 0.00001 on the voltage scaling box; other
            // instrument types keep the limit the text box already has.
            switch (inst.InstrumentType) { 
                case InstrumentType.PM320E:
                case InstrumentType.PM330:
                    voltagePanel.voltageRangePanel.scalingLimitTextBox.LowerLimit = .00001;
                    break;
            }
        }



        /// <summary>
        /// The mode handler is attached here rather than in the constructor. Selection changes
        /// raised before Loaded, such as those from filling the combo, do not reach
        /// modeComboBox_SelectionChanged.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            modePanel.modeComboBox.SelectionChanged += new SelectionChangedEventHandler(modeComboBox_SelectionChanged);
        }

        /// <summary>
        /// Applies the ClsModeSetting for the current instrument type and the given mode. For most
        /// controls IsEnabled comes from a flag. A non-null preset (a …Checked or …Setting value)
        /// is then applied even when the control is disabled. With no preset, a disabled checkbox
        /// is cleared, while an enabled one keeps the user's choice. Any exception is logged, and
        /// the settings after the failing line are not applied, so the panels can be left partly
        /// updated.
        /// </summary>
        public void SetUpForMode(PowerLink.Mode mode)
        {
            try
            {
                // Settings are keyed on both instrument type and mode, so the same mode can enable
                // different controls on different instruments.
                ClsModeSetting newMode = ClsProgData.ModeSettings[instrument.InstrumentType, mode];

                // The amp range combo is enabled from the mode's flag. A non-null AmpsRangeSetting
                // then forces the range even when the combo is disabled, so a mode can lock the
                // range at a fixed value.
                currentPanel.currentRangePanel.rangeComboBox.IsEnabled = newMode.AmpsRangeEnabled;
                if (newMode.AmpsRangeSetting != null)
                {
                    currentPanel.SetAmpRangeCombo(newMode.AmpsRangeSetting.Value);
                }

                if (newMode.AmpsAutoUpSetting != null)
                {
                    // Auto-up is only changed when the mode gives a value; otherwise the current
                    // panel keeps its previous IsAutoUpOnly state.
                    currentPanel.IsAutoUpOnly = newMode.AmpsAutoUpSetting.Value;
                }

                // These four settings are Visibility values assigned directly, so a mode hides or
                // shows whole grids instead of disabling them.
                modePanel.BallastFreqGrid.Visibility = newMode.Ballast;
                modePanel.StandbyIntegGrid.Visibility = newMode.Standby;
                modePanel.IntegTargetPFGrid.Visibility = newMode.Integrator;
                modePanel.FreqRangeGrid.Visibility = newMode.FrqRange;


                // The filter, frequency-source and frequency-range presets are combo indices, so
                // they depend on the order in which the combos' items were filled.
                modePanel.filterComboBox.IsEnabled = newMode.FilterEnabled;

                if (newMode.FilterSetting != null)
                {
                    modePanel.filterComboBox.SelectedIndex = newMode.FilterSetting.Value;
                }


                modePanel.freqComboBox.IsEnabled = newMode.FrqSourceEnabled;

                if (newMode.FrqSourceSetting != null)
                {
                    modePanel.freqComboBox.SelectedIndex = newMode.FrqSourceSetting.Value;
                }

                modePanel.frqRangeComboBox.IsEnabled = newMode.FrqRangeEnabled;

                if (newMode.FrqRangeSetting != null)
                {
                    modePanel.frqRangeComboBox.SelectedIndex = newMode.FrqRangeSetting.Value;
                }

                // Example for the preset pattern: with VrmsEnabled false and VrmsChecked null, the
                // box ends disabled and unchecked. With VrmsEnabled true and VrmsChecked null, it
                // is enabled and keeps its state. With VrmsChecked false, it is unchecked whatever
                // the enable flag says.
                mearsurementPanel.vrmsCheckBox.IsEnabled = newMode.VrmsEnabled;

                if (newMode.VrmsChecked != null)
                {
                    mearsurementPanel.vrmsCheckBox.IsChecked = newMode.VrmsChecked;
                }
                else
                {
                    if (!newMode.VrmsEnabled)
                    {
                        mearsurementPanel.vrmsCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.armsCheckBox.IsEnabled = newMode.ArmsEnabled;

                if (newMode.ArmsChecked != null)
                {
                    mearsurementPanel.armsCheckBox.IsChecked = newMode.ArmsChecked;
                }
                else
                {
                    if (!newMode.ArmsEnabled)
                    {
                        mearsurementPanel.armsCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.wattsCheckBox.IsEnabled = newMode.WattsEnabled;

                if (newMode.WattsChecked != null)
                {
                    mearsurementPanel.wattsCheckBox.IsChecked = newMode.WattsChecked;
                }
                else
                {
                    if (!newMode.WattsEnabled)
                    {
                        mearsurementPanel.wattsCheckBox.IsChecked = false;
                    }
                }

                // VA and VAR have no preset, so a mode can only clear these boxes when it disables
                // them and never checks them.
                mearsurementPanel.voltAmpsCheckBox.IsEnabled = newMode.VA_Enabled;

                if (!newMode.VA_Enabled)
                {
                    mearsurementPanel.voltAmpsCheckBox.IsChecked = false;
                }

                mearsurementPanel.voltAmpsReactiveCheckBox.IsEnabled = newMode.VarEnabled;

                if (!newMode.VarEnabled)
                {
                    mearsurementPanel.voltAmpsReactiveCheckBox.IsChecked = false;
                }

                mearsurementPanel.frequencyCheckBox.IsEnabled = newMode.FreqEnabled;

                if (newMode.FreqChecked != null)
                {
                    mearsurementPanel.frequencyCheckBox.IsChecked = newMode.FreqChecked;
                }
                else
                {
                    if (!newMode.FreqEnabled)
                    {
                        mearsurementPanel.frequencyCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.powerFactorCheckBox.IsEnabled = newMode.PF_Enabled;

                if (newMode.PF_Checked != null)
                {
                    mearsurementPanel.powerFactorCheckBox.IsChecked = newMode.PF_Checked;
                }
                else
                {
                    if (!newMode.PF_Enabled)
                    {
                        mearsurementPanel.powerFactorCheckBox.IsChecked = false;
                    }
                }


                // From vpkp through adc, each box follows the enable-or-clear rule only; enabling
                // a box leaves its check state to the user.
                mearsurementPanel.vpkpCheckBox.IsEnabled = newMode.VpkpEnabled;

                if (!newMode.VpkpEnabled)
                {
                    mearsurementPanel.vpkpCheckBox.IsChecked = false;
                }

                mearsurementPanel.vpknCheckBox.IsEnabled = newMode.VpknEnabled;
                
                if (!newMode.VpknEnabled)
                {
                    mearsurementPanel.vpknCheckBox.IsChecked = false;
                }

                mearsurementPanel.apkpCheckBox.IsEnabled = newMode.ApkpEnabled;

                if (!newMode.ApkpEnabled)
                {
                    mearsurementPanel.apkpCheckBox.IsChecked = false;
                }


                mearsurementPanel.apknCheckBox.IsEnabled = newMode.ApknEnabled;

                if (!newMode.ApknEnabled)
                {
                    mearsurementPanel.apknCheckBox.IsChecked = false;
                }


                mearsurementPanel.vpkCheckBox.IsEnabled = newMode.VpkEnabled;

                if (!newMode.VpkEnabled)
                {
                    mearsurementPanel.vpkCheckBox.IsChecked = false;
                }

                mearsurementPanel.apkCheckBox.IsEnabled = newMode.ApkEnabled;

                if (!newMode.ApkEnabled)
                {
                    mearsurementPanel.apkCheckBox.IsChecked = false;
                }

                mearsurementPanel.vdcCheckBox.IsEnabled = newMode.VdcEnabled;

                if (!newMode.VdcEnabled)
                {
                    mearsurementPanel.vdcCheckBox.IsChecked = false;
                }

                mearsurementPanel.adcCheckBox.IsEnabled = newMode.AdcEnabled;

                if (!newMode.AdcEnabled)
                {
                    mearsurementPanel.adcCheckBox.IsChecked = false;
                }

                // vcf and acf use the preset pattern, like vrms above.
                mearsurementPanel.vcfCheckBox.IsEnabled = newMode.VcfEnabled;

                if (newMode.VcfChecked != null)
                {
                    mearsurementPanel.vcfCheckBox.IsChecked = newMode.VcfChecked;
                }
                else
                {
                    if (!newMode.VcfEnabled)
                    {
                        mearsurementPanel.vcfCheckBox.IsChecked = false;
                    }
                }


                mearsurementPanel.acfCheckBox.IsEnabled = newMode.AcfEnabled;
                if (newMode.AcfChecked != null)
                {
                    mearsurementPanel.acfCheckBox.IsChecked = newMode.AcfChecked;
                }
                else
                {
                    if (!newMode.AcfEnabled)
                    {
                        mearsurementPanel.acfCheckBox.IsChecked = false;
                    }
                }


                // From vrmn through armnf, each box again follows the enable-or-clear rule with no
                // preset.
                mearsurementPanel.vrmnCheckBox.IsEnabled = newMode.VrmnEnabled;

                if (!newMode.VrmnEnabled)
                {
                    mearsurementPanel.vrmnCheckBox.IsChecked = false;
                }

                mearsurementPanel.armnCheckBox.IsEnabled = newMode.ArmnEnabled;

                if (!newMode.ArmnEnabled)
                {
                    mearsurementPanel.armnCheckBox.IsChecked = false;
                }

                mearsurementPanel.vfCheckBox.IsEnabled = newMode.VfEnabled;

                if (!newMode.VfEnabled)
                {
                    mearsurementPanel.vfCheckBox.IsChecked = false;
                }


                mearsurementPanel.afCheckBox.IsEnabled = newMode.AfEnabled;

                if (!newMode.AfEnabled)
                {
                    mearsurementPanel.afCheckBox.IsChecked = false;
                }

                mearsurementPanel.wfCheckBox.IsEnabled = newMode.WfEnabled;

                if (!newMode.WfEnabled)
                {
                    mearsurementPanel.wfCheckBox.IsChecked = false;
                }

                mearsurementPanel.vafCheckBox.IsEnabled = newMode.VAfEnabled;

                if (!newMode.VAfEnabled)
                {
                    mearsurementPanel.vafCheckBox.IsChecked = false;
                }

                mearsurementPanel.varfCheckBox.IsEnabled = newMode.VArfEnabled;

                if (!newMode.VArfEnabled)
                {
                    mearsurementPanel.varfCheckBox.IsChecked = false;
                }

                mearsurementPanel.pffCheckBox.IsEnabled = newMode.PFfEnabled;

                if (!newMode.PFfEnabled)
                {
                    mearsurementPanel.pffCheckBox.IsChecked = false;
                }

                mearsurementPanel.vrmnfCheckBox.IsEnabled = newMode.VrmnfEnabled;

                if (!newMode.VrmnfEnabled)
                {
                    mearsurementPanel.vrmnfCheckBox.IsChecked = false;
                }


                mearsurementPanel.armnfCheckBox.IsEnabled = newMode.ArmnfEnabled;

                if (!newMode.ArmnfEnabled)
                {
                    mearsurementPanel.armnfCheckBox.IsChecked = false;
                }

                
                // From hr through varhf, every box has a nullable preset and follows the same
                // pattern as vrms.
                mearsurementPanel.hrCheckBox.IsEnabled = newMode.HrEnabled;

                if (newMode.HrChecked != null)
                {
                    mearsurementPanel.hrCheckBox.IsChecked = newMode.HrChecked;
                }
                else
                {
                    if (!newMode.HrEnabled)
                    {
                        mearsurementPanel.hrCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.whrCheckBox.IsEnabled = newMode.WHrEnabled;

                if (newMode.WHrChecked != null)
                {
                    mearsurementPanel.whrCheckBox.IsChecked = newMode.WHrChecked;
                }
                else
                {
                    if (!newMode.WHrEnabled)
                    {
                        mearsurementPanel.whrCheckBox.IsChecked = false;
                    }
                }


                mearsurementPanel.vahrCheckBox.IsEnabled = newMode.VAHrEnabled;

                if (newMode.VAHrChecked != null)
                {
                    mearsurementPanel.vahrCheckBox.IsChecked = newMode.VAHrChecked;
                }
                else
                {
                    if (!newMode.VAHrEnabled)
                    {
                        mearsurementPanel.vahrCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.varhrCheckBox.IsEnabled = newMode.VArHrEnabled;

                if (newMode.VArHrChecked != null)
                {
                    mearsurementPanel.varhrCheckBox.IsChecked = newMode.VArHrChecked;
                }
                else
                {
                    if (!newMode.VArHrEnabled)
                    {
                        mearsurementPanel.varhrCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.ahrCheckBox.IsEnabled = newMode.AHrEnabled;

                if (newMode.AHrChecked != null)
                {
                    mearsurementPanel.ahrCheckBox.IsChecked = newMode.AHrChecked;
                }
                else
                {
                    if (!newMode.AHrEnabled)
                    {
                        mearsurementPanel.ahrCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.wavCheckBox.IsEnabled = newMode.WavEnabled;

                if (newMode.WavChecked != null)
                {
                    mearsurementPanel.wavCheckBox.IsChecked = newMode.WavChecked;
                }
                else
                {
                    if (!newMode.WavEnabled)
                    {
                        mearsurementPanel.wavCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.pfavCheckBox.IsEnabled = newMode.PFavEnabled;

                if (newMode.PFavChecked != null)
                {
                    mearsurementPanel.pfavCheckBox.IsChecked = newMode.PFavChecked;
                }
                else
                {
                    if (!newMode.PFavEnabled)
                    {
                        mearsurementPanel.pfavCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.cvarCheckBox.IsEnabled = newMode.CVArEnabled;

                if (newMode.CVArChecked != null)
                {
                    mearsurementPanel.cvarCheckBox.IsChecked = newMode.CVArChecked;
                }
                else
                {
                    if (!newMode.CVArEnabled)
                    {
                        mearsurementPanel.cvarCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.vahfCheckBox.IsEnabled = newMode.VAHfEnabled;

                if (newMode.VAHfChecked != null)
                {
                    mearsurementPanel.vahfCheckBox.IsChecked = newMode.VAHfChecked;
                }
                else
                {
                    if (!newMode.VAHfEnabled)
                    {
                        mearsurementPanel.vahfCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.varhfCheckBox.IsEnabled = newMode.VArHfEnabled;

                if (newMode.VArHfChecked != null)
                {
                    mearsurementPanel.varhfCheckBox.IsChecked = newMode.VArHfChecked;
                }
                else
                {
                    if (!newMode.VArHfEnabled)
                    {
                        mearsurementPanel.varhfCheckBox.IsChecked = false;
                    }
                }
                // z, r and x follow the enable-or-clear rule only.
                mearsurementPanel.zCheckBox.IsEnabled = newMode.Z_Enabled;

                if (!newMode.Z_Enabled)
                {
                    mearsurementPanel.zCheckBox.IsChecked = false;
                }

                mearsurementPanel.rCheckBox.IsEnabled = newMode.R_Enabled;

                if (!newMode.R_Enabled)
                {
                    mearsurementPanel.rCheckBox.IsChecked = false;
                }

                mearsurementPanel.xCheckBox.IsEnabled = newMode.X_Enabled;

                if (!newMode.X_Enabled)
                {
                    mearsurementPanel.xCheckBox.IsChecked = false;
                }

                // The THD group is a composite: its main checkbox and its two sub-boxes are
                // enabled from separate flags. Disabling the main box does not by itself disable
                // or clear the sub-boxes.
                mearsurementPanel.thdCheckBox.mainCheckBox.IsEnabled = newMode.ThdEnabled;

                mearsurementPanel.thdCheckBox.thdControls.vThdCheckBox.IsEnabled = newMode.VThdEnabled;

                if(newMode.VThdChecked != null)
                {
                    mearsurementPanel.thdCheckBox.thdControls.vThdCheckBox.IsChecked = newMode.VThdChecked;
                    // A preset of true on either sub-box also checks the main box, so a checked
                    // child never sits under an unchecked parent. A preset of false leaves the
                    // main box as it was.
                    if (newMode.VThdChecked == true)
                    {
                        mearsurementPanel.thdCheckBox.mainCheckBox.IsChecked = true;
                    }
                }
                else
                {
                    if (!newMode.VThdEnabled)
                    {
                        mearsurementPanel.thdCheckBox.thdControls.vThdCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.thdCheckBox.thdControls.aThdCheckBox.IsEnabled = newMode.AThdEnabled;

                if (newMode.AThdChecked != null)
                {
                    mearsurementPanel.thdCheckBox.thdControls.aThdCheckBox.IsChecked = newMode.AThdChecked;
                    if (newMode.AThdChecked == true)
                    {
                        mearsurementPanel.thdCheckBox.mainCheckBox.IsChecked = true;
                    }
                }
                else
                {
                    if (!newMode.AThdEnabled)
                    {
                        mearsurementPanel.thdCheckBox.thdControls.aThdCheckBox.IsChecked = false;
                    }
                }

                // Only the max spinner of the THD min/max control is driven by the mode; its value
                // is replaced only when ThdRangeSetting is non-null.
                mearsurementPanel.thdCheckBox.thdControls.minMax.maxSpinner.IsEnabled = newMode.ThdRangeEnabled;

                if (newMode.ThdRangeSetting != null)
                {
                    mearsurementPanel.thdCheckBox.thdControls.minMax.maxSpinner.Value = newMode.ThdRangeSetting.Value;
                }

                mearsurementPanel.thdCheckBox.thdControls.AllOddStackPanel.IsEnabled = newMode.ThdSequenceEnabled;

                if (newMode.ThdSequenceSetting != null)
                {
                    // The preset is a code: 0 selects allRadioButton and 1 selects oddRadioButton.
                    // Any other value matches no case and leaves the buttons as they were. The DC
                    // (0 exclude, 1 include) and reference (0 fundamental, 1 ms) switches below
                    // use the same scheme.
                    switch (newMode.ThdSequenceSetting)
                    {
                        case 0:
                            mearsurementPanel.thdCheckBox.thdControls.allRadioButton.IsChecked = true;
                            break;
                        case 1:
                            mearsurementPanel.thdCheckBox.thdControls.oddRadioButton.IsChecked = true;
                            break;
                    }
                }

                mearsurementPanel.thdCheckBox.thdControls.dcStackPanel.IsEnabled = newMode.ThdDCIncludedEnabled;

                if (newMode.ThdDCIncludedSetting != null)
                {
                    switch (newMode.ThdDCIncludedSetting)
                    {
                        case 0:
                            mearsurementPanel.thdCheckBox.thdControls.excludeRadioButton.IsChecked = true;
                            break;
                        case 1:
                            mearsurementPanel.thdCheckBox.thdControls.includeRadioButton.IsChecked = true;
                            break;
                    }
                }

                mearsurementPanel.thdCheckBox.thdControls.fundRMSStackPanel.IsEnabled = newMode.ThdReferenceEnabled;

                if (newMode.ThdReferenceSetting != null)
                {
                    switch (newMode.ThdReferenceSetting)
                    {
                        case 0:
                            mearsurementPanel.thdCheckBox.thdControls.fundamentalRadioButton.IsChecked = true;
                            break;
                        case 1:
                            mearsurementPanel.thdCheckBox.thdControls.msRadioButton.IsChecked = true;
                            break;
                    }
                }

                // The DF group mirrors the THD group: a separate main enable flag, sub-box presets
                // that check the main box when true, and a 0/1 reference switch.
                mearsurementPanel.dfCheckBox.mainCheckBox.IsEnabled = newMode.DfEnabled;

                mearsurementPanel.dfCheckBox.dfControls.vDfCheckBox.IsEnabled = newMode.VdfEnabled;
                if (newMode.VdfChecked != null)
                {
                    mearsurementPanel.dfCheckBox.dfControls.vDfCheckBox.IsChecked = newMode.VdfChecked;
                    if (newMode.VdfChecked == true)
                    {
                        mearsurementPanel.dfCheckBox.mainCheckBox.IsChecked = true;
                    }
                }
                else
                {
                    if (!newMode.VdfEnabled)
                    {
                        mearsurementPanel.dfCheckBox.dfControls.vDfCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.dfCheckBox.dfControls.aDfCheckBox.IsEnabled = newMode.AdfEnabled;
                if (newMode.AdfChecked != null)
                {
                    mearsurementPanel.dfCheckBox.dfControls.aDfCheckBox.IsChecked = newMode.AdfChecked;
                    if (newMode.AdfChecked == true)
                    {
                        mearsurementPanel.dfCheckBox.mainCheckBox.IsChecked = true;
                    }
                }
                else
                {
                    if (!newMode.AdfEnabled)
                    {
                        
                        mearsurementPanel.dfCheckBox.dfControls.aDfCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.dfCheckBox.dfControls.fundRMSStackPanel.IsEnabled = newMode.DfReferenceEnabled;

                if (newMode.DfReferenceSetting != null)
                {
                    switch (newMode.DfReferenceSetting)
                    {
                        case 0:
                            mearsurementPanel.dfCheckBox.dfControls.fundamentalRadioButton.IsChecked = true;
                            break;
                        case 1:
                            mearsurementPanel.dfCheckBox.dfControls.msRadioButton.IsChecked = true;
                            break;
                    }
                }

                // For the harmonic controls, IsEnabled is set on the outer control, while presets
                // and clearing act on its inner mainCheckBox.
                mearsurementPanel.voltHarmonyCheckBox.IsEnabled = newMode.VoltHarmEnabled;
                if (newMode.VoltHarmChecked != null)
                {
                    mearsurementPanel.voltHarmonyCheckBox.mainCheckBox.IsChecked = newMode.VoltHarmChecked;
                }
                else
                {
                    if (!newMode.VoltHarmEnabled)
                    {
                        mearsurementPanel.voltHarmonyCheckBox.mainCheckBox.IsChecked = false;
                    }
                }

                mearsurementPanel.ampHarmonyCheckBox.IsEnabled = newMode.AmpHarmEnabled;
                if (newMode.AmpHarmChecked != null)
                {
                    mearsurementPanel.ampHarmonyCheckBox.mainCheckBox.IsChecked = newMode.AmpHarmChecked;
                }
                else
                {
                    if (!newMode.AmpHarmEnabled)
                    {
                        mearsurementPanel.ampHarmonyCheckBox.mainCheckBox.IsChecked = false;
                    }
                }

                // Watt harmonics has no preset, so a mode can only clear it when it disables it.
                mearsurementPanel.wattHarmonyCheckBox.IsEnabled = newMode.WattHarmEnabled;
                if (!newMode.WattHarmEnabled)
                {
                    mearsurementPanel.wattHarmonyCheckBox.mainCheckBox.IsChecked = false;
                }
            }
            catch (Exception e)
            {
                // Every failure in this method, including a missing mode setting, ends here. Only
                // the message is logged, at DEBUG level, and nothing is rethrown.
                ClsLogger.Error("UcPresentationFrame", "SetUpForMode", e.Message, ClsLogger.Levels.DEBUG);
            }
        }



        /// <summary>
        /// Turns the removed and added combo items back into modes through their strings, then
        /// applies the new mode. When leaving CTRIPPLE for any other mode, the amp range combo is
        /// first reset to index 0. A selection change with no added item, such as clearing the
        /// selection, applies nothing.
        /// </summary>
        public void modeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // RMS stands in when nothing was removed, as on a first selection, so that case never
            // counts as leaving CTRIPPLE.
            PowerLink.Mode oldMode = PowerLink.Mode.RMS;

            if (e.RemovedItems.Count > 0)
            {
                oldMode = ClsModeSetting.ModeID(e.RemovedItems[0].ToString());
            }

            if (e.AddedItems.Count > 0)
            {
                PowerLink.Mode mode = ClsModeSetting.ModeID(e.AddedItems[0].ToString());

                // The reset happens before SetUpForMode, so an AmpsRangeSetting in the new mode
                // still overrides index 0.
                if (mode != PowerLink.Mode.CTRIPPLE && oldMode == PowerLink.Mode.CTRIPPLE)
                {
                    currentPanel.SetAmpRangeCombo(0);
                }

                SetUpForMode(mode);
            }

        }

        public void ShowWiringCombBox()
        {
            wiringStackPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Collapsed rather than Hidden, so the wiring row takes no layout space while it is
        /// hidden.
        /// </summary>
        public void HideWiringCombBox()
        {
            wiringStackPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Rebuilds the wiring combo from the instrument's wiring options. The handler is detached
        /// while the list is cleared and refilled. Otherwise those programmatic selection changes
        /// would call wiringComboBox_SelectionChanged, which writes wiring to the instrument and
        /// applies defaults.
        /// </summary>
        private void    SetUpWiringCombobox()
        {
            // Removal with a new delegate works because delegates compare equal when they share
            // the same target and method.
            wiringComboBox.SelectionChanged -= new SelectionChangedEventHandler(wiringComboBox_SelectionChanged);
            wiringComboBox.Items.Clear();
            int elements = 0;

            // With no physical channels, the method returns before re-attaching the handler. The
            // combo then stays empty and unsubscribed until a later call finds channels.
            if (instrument.PhysicalChannelDict.Count != 0)
            {
                elements = instrument.PhysicalChannelDict.Count;
            }
            else
            {
                return;
            }

            // Reset to -1 so that nothing is selected if no listed option matches group 1's
            // current wiring.
            wiringComboBox.SelectedIndex = -1;

            foreach (ClsParam<PowerLink.Wiring> wire in instrument.PMConnection.PMxxxx.WiringOptions)
            {
                // An option is listed only when its WiringLength is non-zero and no larger than
                // the physical channel count. Example: with 2 channels, options of length 1 and 2
                // are listed, while options of length 3 or 0 are skipped.
                int wireQty = ClsPhysicalGroup.WiringLength(wire.Type);

                if (wireQty <= elements)
                {
                    if (wireQty != 0)
                    {
                        wiringComboBox.Items.Add(wire.Name);

                        // The selection follows group 1's wiring, the same group the change
                        // handler writes to. IndexOf finds the first item with that name.
                        if (instrument.PhysicalGroupDict[1].Wiring == wire.Type)
                        {
                            wiringComboBox.SelectedIndex = wiringComboBox.Items.IndexOf(wire.Name);
                        }
                    }
                }
            }

            // Re-attached only after the list and selection are final, so only user changes reach
            // the handler.
            wiringComboBox.SelectionChanged += new SelectionChangedEventHandler(wiringComboBox_SelectionChanged);
        }

        /// <summary>
        /// Converts the selected display name back to a Wiring value by adding a leading underscore
        /// and parsing case-insensitively, so names must match enum members without that
        /// underscore. For example, "1P2W" parses to Wiring._1P2W. It then writes the value,
        /// refreshes the first group tab and applies defaults. A missing selection, an unparseable
        /// name or a failed cast throws, and the remaining steps are skipped.
        /// </summary>
        public void wiringComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Wiring wire = Wiring._1P2W;

                wire = (Wiring)Enum.Parse(typeof(Wiring), "_" + wiringComboBox.SelectedValue.ToString(), true);
                // The parsed wiring is written before the refresh, so UpdateGroupControls sees the
                // new wiring.
                instrument.SetWiring(1, 1, wire);

                // Expects the first item of the instrument's groupTabControl to be a UcTabItem
                // whose content is a UcChannelPanel. Anything else throws InvalidCastException,
                // which is caught and logged below.
                UcTabItem groupItem = (UcTabItem)instrument.SetUpFrame.groupTabControl.Items[0];
                Setup.Panels.UcChannelPanel presFrame = (Setup.Panels.UcChannelPanel)groupItem.Content;
                presFrame.UpdateGroupControls();
                // Defaults for group 1 are applied last, after the group controls have been
                // updated for the new wiring.
                instrument.ApplyDefault(1);
            }
            catch (Exception err)
            {
                ClsLogger.Error("UcPresentationFrame", "comboBox_SelectionChanged", err.Message, ClsLogger.Levels.DEBUG);
            }
        }
    }
}
