/*
 * ClsInstrument holds one connected meter's identity, its physical channels and the groups of
 * channels wired together, and moves per-channel settings between measurement applications, the
 * setup screen and baseline snapshots. Settings flow from a measurement application looked up by
 * app ID and instrument type, through UpdateChannelSettings and UpdateMeasurementSettings into
 * PhysicalChannelDict. ChannelToScreen and MeasureToScreen copy them onto each group's panels, and
 * ReadFromScreen copies edits back. SetWiring rebuilds PhysicalGroupDict and raises the
 * wiring-changed flags. SetUpFrame and InstrumentTabItem must be assigned before any screen or
 * highlighting method runs, because those methods reach the panels through them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PowerLink;
using PowerStudio.Logger;
using PowerStudio.ProgramData;
using PowerStudio.Setup.Panels;
using PowerStudio.Properties;
using PowerStudio.Setup;
using PowerStudio.Setup.PresentationFrame;
using PowerStudio.Setup.PresentationFrame.PresPanels;
using PowerStudio.Util;

namespace PowerStudio.UserData
{
	/// <summary>
	/// Raises PropertyChanged for the string properties and Checked so bound controls refresh; the
	/// IsMeasured and InstrumentType setters store silently and raise no event.
	/// </summary>
	public class ClsInstrument : INotifyPropertyChanged
	{
		private string _Name = "";
		private string _Serial;
		private string _Firmware = "0.0";
		private string _Header;
		private string _HeaderName;
		private string _Abrv;
		private string _ConnectionName;
		private bool _IsMeasured;
		private bool _Checked;
		private InstrumentType _InstrumentType;
		/// <summary>
		/// Kept after construction because ApplyDefault reads FittedChannels from it to find a
		/// PM2000 channel's shunt accessory.
		/// </summary>
		public ClsPMIdentity PMIdentity;
		public UcTabItem InstrumentTabItem;
		/// <summary>
		/// SetWiring sets both flags to true after every accepted change; nothing in this class
		/// clears them.
		/// </summary>
		public bool WiringHasChangedForUpload = false;
		public bool WiringHasChangedForSave = false;
		public ClsPMConnection PMConnection;
		private UcSetupFrame _SetUpFrame;
		private MeasurementAppID _MeasureAppID;
		public Dictionary<string, string> VoltRangeDict = new Dictionary<string, string>();
		public Dictionary<string, string> AmpRangeDict = new Dictionary<string, string>();
		/// <summary>
		/// Group channel lists hold plain ints that are cast to InstChNum to index this dictionary,
		/// so every channel a group claims needs an entry here or the lookups throw
		/// KeyNotFoundException.
		/// </summary>
		public Dictionary<InstChNum, ClsChannel> PhysicalChannelDict = new Dictionary<InstChNum, ClsChannel>();
		/// <summary>
		/// Sorted by group index, so every loop over groups runs 1, 2, 3… in order; SetWiring's
		/// scan depends on this because its grIsValid flag, once set at the requested key, stays
		/// true for all later keys.
		/// </summary>
		public SortedDictionary<int,ClsPhysicalGroup> PhysicalGroupDict =
			new SortedDictionary<int, ClsPhysicalGroup>();

		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
				onPropertyChanged(this, "Name");
			}
		}

		public string Serial
		{
			get
			{
				return _Serial;
			}

			set
			{
				_Serial = value;
				onPropertyChanged(this, "Serial");
			}
		}

		public string Header
		{
			get
			{
				return _Header;
			}

			set
			{
				_Header = value;
				onPropertyChanged(this, "Header");
			}
		}

		public string HeaderName
		{
			get
			{
				return _HeaderName;
			}

			set
			{
				_HeaderName = value;
				onPropertyChanged(this, "HeaderName");
			}
		}

		public string Abrv
		{
			get
			{
				return _Abrv;
			}

			set
			{
				_Abrv = value;
				onPropertyChanged(this, "Abrv");
			}
		}

		public string ConnectionName
		{
			get
			{
				return _ConnectionName;
			}

			set
			{
				_ConnectionName = value;
				onPropertyChanged(this, "ConnectionName");
			}
		}

		public string Firmware
		{
			get
			{
				return _Firmware;
			}

			set
			{
				_Firmware = value;
				onPropertyChanged(this, "Firmware");
			}
		}

		/// <summary>
		/// Plain setter with no change notification, unlike the string properties above.
		/// </summary>
		public bool IsMeasured
		{
			get
			{
				return _IsMeasured;
			}

			set
			{
				_IsMeasured = value;
			}
		}

		public bool Checked
		{
			get
			{
				return _Checked;
			}

			set
			{
				_Checked = value;
				onPropertyChanged(this, "Checked");
			}
		}

		public InstrumentType InstrumentType
		{
			get
			{
				return _InstrumentType;
			}

			set
			{
				_InstrumentType = value;
			}
		}

		/// <summary>
		/// Recomputed on every read by adding up the channel counts of all groups; for example, a
		/// 3-channel group plus a 1-channel group gives 4, and an empty dictionary gives 0.
		/// </summary>
		public int ChannelsUsed
		{
			get
			{
				int sum = 0;
				foreach (var gr in PhysicalGroupDict)
				{
					sum = sum + gr.Value.AttachedChannelList.Count;
				}
				return sum;
			}
		}

		/// <summary>
		/// The setter calls PopuPanels(this) right after storing the frame, so assigning a frame
		/// fills it from this instrument; the value must not be null, since the call goes through
		/// the property just set.
		/// </summary>
		public UcSetupFrame SetUpFrame
		{
			get
			{
				return _SetUpFrame;
			}

			set
			{
				_SetUpFrame = value;
				SetUpFrame.PopuPanels(this);
			}
		} // Reference to the setup frame that displays this instrument

		/// <summary>
		/// Derives every display name from the identity's serial number. The serial must have at
		/// least four characters, or Substring throws ArgumentOutOfRangeException. For a serial
		/// ending in 2345, Abrv is "2345" and Header is Name followed by "(2345)". HeaderName drops
		/// the parentheses and turns each '+' in the name into 'P', so a name "A+" gives "AP2345".
		/// The measurement app starts as AppDefault. PMConnection is built last, once all identity
		/// fields are set.
		/// </summary>
		public ClsInstrument(ClsPMIdentity ident, bool isMeasured)
		{
			PMIdentity = ident;
			Name = ident.InstrumentName;
			Serial = ident.SerialNum;
			Firmware = ident.FirmwareVer;
			ConnectionName = ident.ConnectionName;
			Abrv = ident.SerialNum.Substring(ident.SerialNum.Length - 4, 4);
			Header = $"{ident.InstrumentName}({Abrv})";
			HeaderName = $"{ident.InstrumentName.Replace('+', 'P')}{Abrv}";
			_MeasureAppID = MeasurementAppID.AppDefault;
			IsMeasured = isMeasured;
			InstrumentType = ClsPMIdentity.InstrTypeFromName(Name);
			PMConnection = new ClsPMConnection(this);
		}

		/// <summary>
		/// Stops at the first channel whose mode is Integrator and returns false for an empty
		/// dictionary; every channel needs a non-null ChannelSetting here, or reading Mode throws.
		/// </summary>
		public bool IsIntegratorActive()
		{
			var isIntegActive = false;
			foreach (var pChnDict in PhysicalChannelDict)
			{
				var ch = pChnDict.Value;
				if (ch.ChannelSetting.Mode == Mode.Integrator)
				{
					isIntegActive = true;
					break;
				}
			}
			return isIntegActive;
		}
		/// <summary>
		/// Snapshots every channel's current settings into its BaseSave fields, storing the result
		/// of Clone rather than the live object, so later edits to the current settings don't
		/// change the snapshot; a null setting is recorded as null. ApplyDefault calls this last.
		/// </summary>
		public void CopySettingsToBaseSave()
		{

			foreach (var ch in PhysicalChannelDict)
			{
				if (ch.Value.MeasureSetting != null)
				{
					ch.Value.BaseSaveMeasureSetting = (ClsMeasureSetting)ch.Value.MeasureSetting.Clone();
				}
				else
				{
					ch.Value.BaseSaveMeasureSetting = null;
				}

				if (ch.Value.ChannelSetting != null)
				{
					ch.Value.BaseSaveChannelSetting = (ClsChannelSetting)ch.Value.ChannelSetting.Clone();
				}
				else
				{
					ch.Value.BaseSaveChannelSetting = null;
				}
			}
		}
		// Fire Event on Property Change
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Checks for null because the event has no handler until something subscribes, for example
		/// while the constructor sets the properties.
		/// </summary>
		private void onPropertyChanged(object sender, string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Assigns a wiring plan to one group starting at channel start. It keeps groups
		/// consecutive and packed from channel 1. A request is accepted only for an existing group,
		/// or for the next group index starting on the first unbound channel. Every group with a
		/// higher index is then deleted, so callers must apply groups in ascending order. Rejected
		/// requests and exceptions are only logged at DEBUG; nothing is returned or thrown, so
		/// callers cannot tell success from failure.
		/// </summary>
		public void SetWiring(int group, int start, Wiring wiring)
		{
			try
			{
				ClsLogger.Log($"Setting up group {group} starting on channel {start} to wiring {wiring}", ClsLogger.Levels.DEBUG);
				string s = null;
				foreach (KeyValuePair<int, ClsPhysicalGroup> gr in this.PhysicalGroupDict)
				{
					s = $"\t\tBEFORE: Group[{gr.Key}]: wiring {gr.Value.Wiring} channels";
					foreach (var ch in gr.Value.AttachedChannelList)
					{
						s += $" {ch}";
					}
					s = s + $" name[{gr.Value.GroupName}]";
					ClsLogger.Log(s, ClsLogger.Levels.DEBUG);
				}
				// With no channels there is nothing to bind, so the method logs and returns before
				// any group is touched.
				if (this.PhysicalChannelDict.Count == 0)
				{
					ClsLogger.Error("ClsInstrument", "SetWiring", "Cannot configure any groups because there are no channels in the instrument!", ClsLogger.Levels.DEBUG);
					return;
				}
				int chCount = this.PhysicalChannelDict.Count;
				ClsLogger.Log($"\t\tThis {this.InstrumentType} is fitted with {chCount} channels", ClsLogger.Levels.DEBUG);
				// wiringSize is the number of consecutive channels the new plan occupies, starting
				// at start.
				int wiringSize = ClsPhysicalGroup.WiringLength(wiring);
				ClsLogger.Log($"\t\tNew wiring plan {wiring} will occupy {wiringSize} channels", ClsLogger.Levels.DEBUG);
				bool grIsValid = false;
				bool grFound = false;
				int lastChInUse = 0;
				int lastGr = 0;
				// The scan collects four facts. grIsValid: the requested group exists. grFound:
				// that group, or any group after it in key order, begins at start. lastChInUse:
				// the highest channel claimed by any group. lastGr: the highest index of a group
				// that has channels.
				foreach (KeyValuePair<int, ClsPhysicalGroup> gr in this.PhysicalGroupDict)
				{
					if (gr.Key == @group)
					{
						grIsValid = true;
					}
					// Empty groups are skipped after the grIsValid check, so an existing empty
					// group still counts as valid but adds nothing to lastChInUse or lastGr.
					if (gr.Value.AttachedChannelList.Count == 0)
					{
						ClsLogger.Log($"\t\tGroup {gr.Key} has no channels!", ClsLogger.Levels.DEBUG);
						continue;
					}
					if (grIsValid)
					{
						if (gr.Value.FirstChannel == start)
						{
							grFound = true;
						}
					}
					foreach (var ch in gr.Value.AttachedChannelList) // Scan all channels claimed by this group
					{
						if (ch > lastChInUse)
						{
							lastChInUse = ch;
						}
					}
					if (gr.Key > lastGr)
					{
						lastGr = gr.Key;
					}
				}
				// lastGr becomes the next group index, limited to the channel count
				if (lastGr >= chCount)
				{
					lastGr = chCount;
				}
				else
				{
					lastGr = lastGr + 1;
				}

				// A group that does not exist can only be created as the very next index; asking
				// for group 4 while only group 1 exists is refused.
				if (!grIsValid && @group != lastGr)
				{
					ClsLogger.Error("ClsInstrument", "SetWiring", $"Cannot apply wiring {wiring} to Group {@group} because the group does not exists or its index is not consecutive.", ClsLogger.Levels.DEBUG);
					return;
				}

				// Counts channels from start to the last channel inclusive; for example, 6
				// channels starting at 4 leaves 3, so a 4-channel plan is refused. Unwired needs
				// no channels and skips this test.
				var freeChan = chCount - start + 1;
				if (freeChan < wiringSize && wiring != Wiring.Unwired)
				{
					ClsLogger.Error("ClsInstrument", "SetWiring", $"Cannot apply wiring {wiring} to Group {@group} because there are only {freeChan} channels available.", ClsLogger.Levels.DEBUG);
					return;
				}
				
				// For an existing group, the reference channel is its current first channel. For a
				// new group, it is the channel after the highest one in use, capped at the channel
				// count; groups on channels 1 to 3 give 4.
				if (grIsValid)
				{
					lastChInUse = PhysicalGroupDict[group].FirstChannel;
				}
				else
				{
					if (lastChInUse >= chCount)
					{
						lastChInUse = chCount;
					}
					else
					{
						lastChInUse = lastChInUse + 1;
					}
				}
				ClsLogger.Log($"\t\tFirst unbound channel is {lastChInUse}", ClsLogger.Levels.DEBUG);
				// Exception when the instrument is created without NewInstrumentWizard
				if (this.PhysicalGroupDict.Count == 0 && start == 1 && @group == 1)
				{
					grFound = true;
				}
				// A new group starting on the first unbound channel is accepted
				if (!grIsValid && start == lastChInUse)
				{
					grFound = true;
				}
				// A request that starts on channel 1 with Unwired is always refused, even after
				// the acceptances above, so the group on the first channel can be rewired but not
				// removed.
				if (start == 1 && wiring == Wiring.Unwired)
				{
					grFound = false;
				}
				if (!grFound)
				{
					ClsLogger.Error("ClsInstrument", "SetWiring", $"Ignored invalid request to set Group {@group} starting on channel {start} to wiring {wiring}.", ClsLogger.Levels.DEBUG);
					return;
				}


				ClsLogger.Log($"\t\tApplying wiring {wiring} to Group {@group} starting on channel {start}.", ClsLogger.Levels.DEBUG);
				var firstGr = start;
				// Unwired deletes the group; removing an index that is not present leaves the
				// dictionary unchanged.
				if (wiring == Wiring.Unwired)
				{
					PhysicalGroupDict.Remove(@group);
					ClsLogger.Log($"\t\tDESTROYED group {@group}", ClsLogger.Levels.DEBUG);
				}
				else
				{
					if (!grIsValid)
					{
						// A new group is named from its index as a letter: 1 becomes 'A' and 2
						// becomes 'B', since 64 + 1 is the character code of 'A'.
						PhysicalGroupDict.Add(@group, new ClsPhysicalGroup($"Group {(char)(64 + group)}"));
					}
					// The channel list is cleared before refilling so the old channels never stay
					// attached; for example, start 4 with a 3-channel plan gives channels 4, 5 and
					// 6.
					PhysicalGroupDict[@group].AttachedChannelList.Clear();
					PhysicalGroupDict[@group].Wiring = wiring;
					
					for (var i = 0; i < wiringSize; i++)
						PhysicalGroupDict[@group].AttachedChannelList.Add(firstGr + i);
				}

				// Keys are copied to a list first because a SortedDictionary cannot be modified
				// while it is being enumerated.
				var grToDel = new List<int>(PhysicalGroupDict.Keys);
				foreach (var gr in grToDel)
				{
					if (gr > @group)
					{
						PhysicalGroupDict.Remove(gr);
						ClsLogger.Log($"\t\tDESTROYED group {gr}", ClsLogger.Levels.DEBUG);
					}
				}
				this.WiringHasChangedForUpload = true;
				this.WiringHasChangedForSave = true;
				ClsLogger.Log($"\t\tGroup {@group} starting on channel {start} has been set to new wiring {wiring}", ClsLogger.Levels.DEBUG);
				foreach (KeyValuePair<int, ClsPhysicalGroup> gr in this.PhysicalGroupDict)
				{
					s = $"\t\tAFTER: Group[{gr.Key}]: wiring {gr.Value.Wiring} channels";
					foreach (var ch in gr.Value.AttachedChannelList)
					{
						s += $" {ch}";
					}
					s = s + $" name[{gr.Value.GroupName}]";
					ClsLogger.Log(s, ClsLogger.Levels.DEBUG);
				}
			}
			catch (Exception e)
			{
				ClsLogger.Error("ClsInstrument", "SetWiring", e.Message, ClsLogger.Levels.DEBUG);
			}
		} // SetWiring()

		/// <summary>
		/// Fills the channel panels before the measurement panels; MeasureToScreen then calls
		/// SetUpForMode with each group's stored mode.
		/// </summary>
		public void PopulateScreen()
		{
			ChannelToScreen();
			MeasureToScreen();
		}

		/// <summary>
		/// Shows one set of measurement options per group, read from the group's first channel.
		/// Every channel in a group is given the same values by UpdateMeasurementSettings and
		/// ReadMeasure. Groups without a presentation frame, without channels, or whose first
		/// channel has no MeasureSetting are skipped. The whole loop is inside one try, so an
		/// exception in one group leaves the later groups unfilled and is logged as WARN.
		/// </summary>
		private void MeasureToScreen()
		{
			// Measurement stuf
			try
			{

				foreach (KeyValuePair<int, ClsPhysicalGroup> gr in this.PhysicalGroupDict)
				{
					if (gr.Value.presentationFrame != null)
					{
						UcMearsurementPanel mp = gr.Value.presentationFrame.mearsurementPanel;
						if (gr.Value.AttachedChannelList.Count > 0) // Only need to enter for one channel in the group
						{
							InstChNum firstCh = (InstChNum)gr.Value.FirstChannel;
							if (this.PhysicalChannelDict[firstCh].MeasureSetting != null)
							{
								// Reads ChannelSetting.Mode, so a channel with a MeasureSetting
								// must also have a ChannelSetting here.
								Mode ChnMode = PhysicalChannelDict[firstCh].ChannelSetting.Mode;
								gr.Value.presentationFrame.SetUpForMode(ChnMode);
								var s = PhysicalChannelDict[firstCh].MeasureSetting;
								mp.vrmsCheckBox.IsChecked = s.Vrms;
								mp.armsCheckBox.IsChecked = s.Arms;
								mp.wattsCheckBox.IsChecked = s.Watts;
								mp.frequencyCheckBox.IsChecked = s.Freq;
								mp.powerFactorCheckBox.IsChecked = s.PF;
								mp.voltAmpsCheckBox.IsChecked = s.VA;
								mp.voltAmpsReactiveCheckBox.IsChecked = s.VAr;
								mp.vpkpCheckBox.IsChecked = s.Vpkp;
								mp.vpknCheckBox.IsChecked = s.Vpkn;
								mp.apkpCheckBox.IsChecked = s.Apkp;
								mp.apknCheckBox.IsChecked = s.Apkn;
								mp.vpkCheckBox.IsChecked = s.Vpk;
								mp.apkCheckBox.IsChecked = s.Apk;
								mp.vrmnCheckBox.IsChecked = s.Vrmn;
								mp.armnCheckBox.IsChecked = s.Armn;
								mp.vfCheckBox.IsChecked = s.Vf;
								mp.afCheckBox.IsChecked = s.Af;
								mp.wfCheckBox.IsChecked = s.Wf;
								mp.vafCheckBox.IsChecked = s.VAf;
								mp.varfCheckBox.IsChecked = s.VArf;
								mp.pffCheckBox.IsChecked = s.PFf;
								mp.vrmnfCheckBox.IsChecked = s.Vrmnf;
								mp.armnfCheckBox.IsChecked = s.Armnf;
								mp.hrCheckBox.IsChecked = s.Hr;
								mp.whrCheckBox.IsChecked = s.WHr;
								mp.vahrCheckBox.IsChecked = s.VAHr;
								mp.varhrCheckBox.IsChecked = s.VArHr;
								mp.ahrCheckBox.IsChecked = s.AHr;
								mp.wavCheckBox.IsChecked = s.Wav;
								mp.pfavCheckBox.IsChecked = s.PFav;
								mp.cvarCheckBox.IsChecked = s.CVAr;
								mp.vahfCheckBox.IsChecked = s.VAHf;
								mp.varhfCheckBox.IsChecked = s.VArHf;
								mp.vdcCheckBox.IsChecked = s.Vdc;
								mp.adcCheckBox.IsChecked = s.Adc;
								mp.vcfCheckBox.IsChecked = s.Vcf;
								mp.acfCheckBox.IsChecked = s.Acf;
								mp.zCheckBox.IsChecked = s.Z;
								mp.rCheckBox.IsChecked = s.R;
								mp.xCheckBox.IsChecked = s.X;
								// Both composite checkboxes are made visible on every pass,
								// whatever their checked state.
								mp.thdCheckBox.mainCheckBox.Visibility = Visibility.Visible;
								mp.dfCheckBox.mainCheckBox.Visibility = Visibility.Visible;
								// The main DF box is checked when either the voltage or the
								// current DF is on, and both sub-boxes are cleared when neither
								// is.
								if (s.Vdf | s.Adf)
								{
									mp.dfCheckBox.mainCheckBox.IsChecked = true;
									mp.dfCheckBox.dfControls.vDfCheckBox.IsChecked = s.Vdf;
									mp.dfCheckBox.dfControls.aDfCheckBox.IsChecked = s.Adf;
								}
								else
								{
									mp.dfCheckBox.mainCheckBox.IsChecked = false;
									mp.dfCheckBox.dfControls.vDfCheckBox.IsChecked = false;
									mp.dfCheckBox.dfControls.aDfCheckBox.IsChecked = false;
								}
								// The integer options are two-way codes: 0 selects the first radio
								// button, and any other value selects the second. ReadMeasure
								// writes back 0 or 1 from the same buttons.
								if (s.DfRef == 0)
								{
									mp.dfCheckBox.dfControls.fundamentalRadioButton.IsChecked = true;
								}
								else
								{
									mp.dfCheckBox.dfControls.msRadioButton.IsChecked = true;
								}
								if (s.VThd | s.AThd)
								{
									mp.thdCheckBox.mainCheckBox.IsChecked = true;
									mp.thdCheckBox.thdControls.vThdCheckBox.IsChecked = s.VThd;
									mp.thdCheckBox.thdControls.aThdCheckBox.IsChecked = s.AThd;
								}
								else
								{
									mp.thdCheckBox.mainCheckBox.IsChecked = false;
									mp.thdCheckBox.thdControls.vThdCheckBox.IsChecked = false;
									mp.thdCheckBox.thdControls.aThdCheckBox.IsChecked = false;
								}
								// Only the upper limit spinner of each harmonic range is set from
								// the stored range.
								mp.thdCheckBox.thdControls.minMax.maxSpinner.Value = s.ThdRange;
								if (s.ThdSeq == 0)
								{
									mp.thdCheckBox.thdControls.allRadioButton.IsChecked = true;
								}
								else
								{
									mp.thdCheckBox.thdControls.oddRadioButton.IsChecked = true;
								}
								if (s.ThdDc == 0)
								{
									mp.thdCheckBox.thdControls.excludeRadioButton.IsChecked = true;
								}
								else
								{
									mp.thdCheckBox.thdControls.includeRadioButton.IsChecked = true;
								}
								if (s.ThdRef == 0)
								{
									mp.thdCheckBox.thdControls.fundamentalRadioButton.IsChecked = true;
								}
								else
								{
									mp.thdCheckBox.thdControls.msRadioButton.IsChecked = true;
								}
								mp.voltHarmonyCheckBox.mainCheckBox.IsChecked = s.VoltHarm;
								mp.voltHarmonyCheckBox.harmony.minMax.maxSpinner.Value = s.VoltRange;
								if (s.VoltSeq == 0)
								{
									mp.voltHarmonyCheckBox.harmony.oddEvenRadioButton.IsChecked = true;
								}
								else
								{
									mp.voltHarmonyCheckBox.harmony.oddRadioButton.IsChecked = true;
								}
								if (s.VoltFormat == 0)
								{
									mp.voltHarmonyCheckBox.harmony.absoluteRadioButton.IsChecked = true;
								}
								else
								{
									mp.voltHarmonyCheckBox.harmony.fundamentalRadioButton.IsChecked = true;
								}
								mp.ampHarmonyCheckBox.mainCheckBox.IsChecked = s.AmpHarm;
								mp.ampHarmonyCheckBox.harmony.minMax.maxSpinner.Value = s.AmpRange;
								if (s.AmpSeq == 0)
								{
									mp.ampHarmonyCheckBox.harmony.oddEvenRadioButton.IsChecked = true;
								}
								else
								{
									mp.ampHarmonyCheckBox.harmony.oddRadioButton.IsChecked = true;
								}
								if (s.AmpFormat == 0)
								{
									mp.ampHarmonyCheckBox.harmony.absoluteRadioButton.IsChecked = true;
								}
								else
								{
									mp.ampHarmonyCheckBox.harmony.fundamentalRadioButton.IsChecked = true;
								}
								mp.wattHarmonyCheckBox.mainCheckBox.IsChecked = s.WattHarm;
								mp.wattHarmonyCheckBox.harmony.minMax.maxSpinner.Value = s.WattRange;
								if (s.WattSeq == 0)
								{
									mp.wattHarmonyCheckBox.harmony.oddEvenRadioButton.IsChecked = true;
								}
								else
								{
									mp.wattHarmonyCheckBox.harmony.oddRadioButton.IsChecked = true;
								}
								if (s.WattFormat == 0)
								{
									mp.wattHarmonyCheckBox.harmony.absoluteRadioButton.IsChecked = true;
								}
								else
								{
									mp.wattHarmonyCheckBox.harmony.fundamentalRadioButton.IsChecked = true;
								}
							}
						}
					}
				}
			}
			catch (Exception ie)
			{
				ClsLogger.Error("ClsInstrument", "MeasureToScreen", ie.Message, ClsLogger.Levels.WARN);
			}
		}

		/// <summary>
		/// Shows each group's channel settings from its first channel. Mode, frequency source,
		/// frequency range, filter and shunt are stored as option values and turned into combo
		/// indexes through FindFirstIndexOf on the instrument's option lists. The voltage range is
		/// stored as the combo index itself. Each non-empty group is expected to have a
		/// presentation frame here; an exception ends the loop and is logged under the name
		/// ChannelSettingsToScreen.
		/// </summary>
		private void ChannelToScreen()
		{
			// Channel stuf
			try
			{

				foreach (KeyValuePair<int, ClsPhysicalGroup> gr in this.PhysicalGroupDict)
				{
					if (gr.Value.AttachedChannelList.Count > 0) // Only need to enter for one channel in the group
					{
						UcPresentationFrame cp = gr.Value.presentationFrame;
						InstChNum firstCh = (InstChNum)gr.Value.FirstChannel;
						if (this.PhysicalChannelDict[firstCh].ChannelSetting != null)
						{
							var s = PhysicalChannelDict[firstCh].ChannelSetting;

							cp.modePanel.modeComboBox.SelectedIndex =
								PMConnection.PMxxxx.FindFirstIndexOf(PMConnection.PMxxxx.Modes, s.Mode);

							cp.modePanel.freqComboBox.SelectedIndex =
								PMConnection.PMxxxx.FindFirstIndexOf(PMConnection.PMxxxx.FreqSources, s.FreqSource);

							cp.modePanel.frqRangeComboBox.SelectedIndex =
								PMConnection.PMxxxx.FindFirstIndexOf(PMConnection.PMxxxx.FreqRanges, s.FreqRange);

							// Some instruments have no filter list, and then the filter combo
							// keeps its current selection.
							if (PMConnection.PMxxxx.Filters != null)
							{
								cp.modePanel.filterComboBox.SelectedIndex =
									PMConnection.PMxxxx.FindFirstIndexOf(PMConnection.PMxxxx.Filters, s.Filter);
							}

							cp.voltagePanel.voltageRangePanel.rangeComboBox.SelectedIndex = s.VoltRange;
							cp.voltagePanel.voltageRangePanel.scalingLimitTextBox.Value = s.VoltScaling;

							cp.currentPanel.SetAmpRangeCombo(s.AmpRange);

							cp.currentPanel.IsAutoUpOnly = s.AmpsAutoUp;
							cp.currentPanel.currentRangePanel.scalingLimitTextBox.Value = s.AmpScaling;

							cp.currentPanel.shuntComboBox.SelectedIndex =
								PMConnection.PMxxxx.FindFirstIndexOf(PMConnection.PMxxxx.Shunts, s.ShuntVal);
							// modePanel stuff
							cp.modePanel.BallastModeFreq = s.BallastModeFreq;
							cp.modePanel.IntegTargetPF = s.IntegTargetPF;
							cp.modePanel.StandbyIntegPeriod = s.StandbyIntegPeriod;
							cp.mearsurementPanel.sumresCheckBox.IsChecked = s.SumResultsEnabled;
						}
					}
				}
			}
			catch (Exception e)
			{
				ClsLogger.Error("ClsInstrument", "ChannelSettingsToScreen", e.Message, ClsLogger.Levels.WARN);
			}
		}

		/// <summary>
		/// A null or default application changes no settings; in every case, highlighting is
		/// cleared at the end.
		/// </summary>
		public void ApplyMeasurementApp(ClsMeasurementApp app)
		{
			if (app != null)
			{
				if (app.ID != MeasurementAppID.AppDefault)
				{
					_MeasureAppID = app.ID;
					ClsLogger.Log(
						"Applying new measure application: " + ClsMeasurementApp.AppName(app.ID),
						ClsLogger.Levels.DEBUG);
					// Groups are applied from 1 upward because SetWiring deletes every group above
					// the one it sets, so each later group is rebuilt after the earlier ones. The
					// indexer on the next line expects SetWiring to have accepted the group; if it
					// refused, KeyNotFoundException leaves this method.
					for (int grp = 1; grp <= app.Groups.GroupCount(); grp++)
					{
						SetWiring(grp, app.Groups.GetFirstChanNumInGroup(grp), app.Groups.GetWiring(grp));
						this.PhysicalGroupDict[grp].GroupName =  app.Groups.GetName(grp);
						UpdateChannelSettings(grp, app);
						UpdateMeasurementSettings(grp, app);
					}
					
					// After all groups are rebuilt, the instrument's tab is refreshed and the last
					// visible tab is selected.
					ClsSettingData.Instruments.UpdateTab(this, false);
					ClsSettingData.Instruments.SelectLastVisibileTab(this);
				}
			}
			RemoveAllHighlighting();
		}
		
		/// <summary>
		/// Resets one group to the default application for this instrument type, replacing both
		/// kinds of settings, then refreshes the panels of every group.
		/// </summary>
		public void ApplyDefault(int group)
		{
			try
			{
				_MeasureAppID = MeasurementAppID.AppDefault;
				UpdateMeasurementSettings(group,
					ClsProgData.MeasurementApps[_MeasureAppID, InstrumentType]);
				UpdateChannelSettings(group, ClsProgData.MeasurementApps[_MeasureAppID, InstrumentType]);
				// Shunt may differ based on instrument
				if (InstrumentType == InstrumentType.PM2000)
				{
					// Only the group's first channel gets the fitted accessory's shunt, which is
					// the channel ChannelToScreen reads; the other channels keep the default
					// application's shunt.
					InstChNum ch = (InstChNum)PhysicalGroupDict[group].FirstChannel;
					if (PMIdentity != null && PMIdentity.FittedChannels[ch].ShuntAccessory != null)
					{
						Shunt sunt = PMIdentity.FittedChannels[ch].ShuntAccessory.ShuntType;
						this.PhysicalChannelDict[ch].ChannelSetting.ShuntVal = sunt;
					}
				}
				ChannelToScreen();
				MeasureToScreen();
				CopySettingsToBaseSave(); // applying default app must allow discarding changes and still saving defaults without warning
			}
			catch (Exception e)
			{
				ClsLogger.Error("ClsInstrument", "ApplyDefault",  e.Message, ClsLogger.Levels.WARN);
			}
		}

		/// <summary>
		/// Rebuilds one group's settings from the current application, which may be non-default
		/// after ApplyMeasurementApp, so any unsaved edits for that group are overwritten. It then
		/// redraws all groups, measurement panels first.
		/// </summary>
		public void PopulatePanels(int group)
		{
			try
			{
				MeasureCopy(group);
				ChannelCopy(group);
				MeasureToScreen();
				ChannelToScreen();
			}
			catch (Exception e)
			{
				ClsLogger.Error("ClsInstrument", "PopulatePanels", e.Message, ClsLogger.Levels.WARN);
			}
		}

		/// <summary>
		/// Has its own try so that a failed application lookup is logged here and ChannelCopy still
		/// runs.
		/// </summary>
		private void MeasureCopy(int group)
		{
			try
			{
				var mApp = ClsProgData.MeasurementApps[_MeasureAppID, InstrumentType];
				UpdateMeasurementSettings(group, mApp);
			}
			catch (Exception e)
			{
				ClsLogger.Error("ClsInstrument", "MeasureCopy", e.Message, ClsLogger.Levels.WARN);
			}
		}

		private void ChannelCopy(int group)
		{
			try
			{
				// Uses the same app ID and instrument type lookup as MeasureCopy, so both parts of
				// a group come from one application.
				var mApp = ClsProgData.MeasurementApps[_MeasureAppID, InstrumentType];
				UpdateChannelSettings(group, mApp);
			}
			catch (Exception e)
			{
				ClsLogger.Error("ClsInstrument", "ChannelCopy", e.Message, ClsLogger.Levels.WARN);
			}
		}


		/// <summary>
		/// Update the measurement settings for each channel in group
		/// </summary>
		/// <param name="group">1, 2,..., or 6</param>
		/// <param name="mApp">Measurement application for reference</param>
		public void UpdateMeasurementSettings(int group, ClsMeasurementApp mApp)
		{
			try
			{
				ClsMeasureSetting ms;
				foreach (var ch in this.PhysicalGroupDict[group].AttachedChannelList)
				{
					ms = new ClsMeasureSetting(
						mApp.Groups.GetStdMeasurement(MeasurementType.Vrms, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Arms, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Watts, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Freq, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.PF, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.VA, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.VAr, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Vpkp, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Vpkn, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Apkp, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Apkn, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Vpk, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Apk, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Vdc, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Adc, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Vrmn, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Armn, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Vf, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Af, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Wf, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Vthd, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Athd, group),
						mApp.Groups.GetThdSequence(MeasurementType.Vthd, group),
						mApp.Groups.GetThdRange(MeasurementType.Vthd, group),
						mApp.Groups.GetThdDfReference(MeasurementType.Vthd, group),
						mApp.Groups.GetThdDCIncluded(MeasurementType.Vthd, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Vdf, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Adf, group),
						mApp.Groups.GetThdDfReference(MeasurementType.Vdf, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Vcf, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Acf, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Hr, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.WHr, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.VAHr, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.VArHr, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.AHr, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Wav, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.PFav, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.CVAr, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.VAf, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.VArf, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.PFf, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Vrmnf, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Armnf, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.VAHf, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.VArHf, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.Z, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.R, group),
						mApp.Groups.GetStdMeasurement(MeasurementType.X, group),
						mApp.Groups.GetHarmEnabledStatus(MeasurementType.VHarm, group),
						mApp.Groups.GetHarmSequence(MeasurementType.VHarm, group),
						mApp.Groups.GetHarmRange(MeasurementType.VHarm, group),
						mApp.Groups.GetHarmFormat(MeasurementType.VHarm, group),
						mApp.Groups.GetHarmEnabledStatus(MeasurementType.WHarm, group),
						mApp.Groups.GetHarmSequence(MeasurementType.WHarm, group),
						mApp.Groups.GetHarmRange(MeasurementType.WHarm, group),
						mApp.Groups.GetHarmFormat(MeasurementType.WHarm, group),
						mApp.Groups.GetHarmEnabledStatus(MeasurementType.AHarm, group),
						mApp.Groups.GetHarmSequence(MeasurementType.AHarm, group),
						mApp.Groups.GetHarmRange(MeasurementType.AHarm, group),
						mApp.Groups.GetHarmFormat(MeasurementType.AHarm, group)
					);
					this.PhysicalChannelDict[(InstChNum)ch].MeasureSetting = ms;
				}
			}
			catch (Exception e)
			{
				ClsLogger.Error("ClsInstrument", "UpdateMeasurementSettings", e.Message, ClsLogger.Levels.WARN);
			}
		} // public void UpdateMeasurementSettings()

		/// <summary>
		/// Update the channel settings of each channel in the specified group
		/// </summary>
		/// <param name="group">1,2,3,4,5 or 6</param>
		/// <param name="app">Measurement application for reference</param>
		public void UpdateChannelSettings(int group, ClsMeasurementApp app)
		{
			try
			{
				ClsChannelSetting cs;
				foreach (int ch in this.PhysicalGroupDict[group].AttachedChannelList)
				{
					cs = new ClsChannelSetting();
					cs.Mode = app.Groups.GetOperatingMode(group);
					cs.FreqSource = app.Groups.GetFrequencySource(group);
					cs.FreqRange = app.Groups.GetFrequencyRange(group);
					cs.Filter = app.Groups.GetFilter(group);
					cs.VoltRange = app.Groups.GetVoltageRange(group);
					cs.VoltScaling = app.Groups.GetVoltageScaling(group);
					cs.AmpRange = app.Groups.GetCurrentRange(group);
					cs.AmpsAutoUp = app.Groups.GetAmpAutoUp(group);
					cs.AmpScaling = app.Groups.GetCurrentScaling(group);
					cs.ShuntVal = app.Groups.GetShunt(group);
					cs.BallastModeFreq = app.Groups.GetBallastModFreq(group);
					cs.StandbyIntegPeriod = app.Groups.GetStandbyIntegPeriod(group);
					cs.IntegTargetPF = app.Groups.GetIntegTargetPF(group);
					cs.SumResultsEnabled = app.Groups.GetSumResults(group);
					this.PhysicalChannelDict[(InstChNum)ch].ChannelSetting = cs;
				}
			}
			catch (Exception e)
			{
				ClsLogger.Error("ClsInstrument", "UpdateChannelSettings", e.Message, ClsLogger.Levels.WARN);
			}
		}


		/// <summary>
		/// Copies edits back in the same order the screen was filled: measurements go to every
		/// channel of a group, while channel settings go only to the group's first channel.
		/// </summary>
		public void ReadFromScreen()
		{
			ReadMeasure();
			ReadChannel();
		}

		/// <summary>
		/// Writes the group panel's state into every attached channel's MeasureSetting. Comparing
		/// IsChecked with true maps an unset (null) checkbox to false. Each channel has its own
		/// try, so a channel with no MeasureSetting is logged as "ReadMeasure 1" and the others
		/// still update. A failure reaching the panel is caught by the outer try as "ReadMeasure 2"
		/// and stops the remaining groups.
		/// </summary>
		private void ReadMeasure()
		{
			try
			{

				foreach (KeyValuePair<int,ClsPhysicalGroup> gr in PhysicalGroupDict)
				{
					if (gr.Value.AttachedChannelList != null && gr.Value.AttachedChannelList.Count > 0)
					{
						UcPresentationFrame pres = gr.Value.presentationFrame;
						UcMearsurementPanel mp = pres.mearsurementPanel;
						foreach (int ch in gr.Value.AttachedChannelList)
						{
							try
							{
							var s = PhysicalChannelDict[(InstChNum)ch].MeasureSetting;
							s.Vrms = mp.vrmsCheckBox.IsChecked == true;
							s.Arms = mp.armsCheckBox.IsChecked == true;
							s.Watts = mp.wattsCheckBox.IsChecked == true;
							s.Freq = mp.frequencyCheckBox.IsChecked == true;
							s.PF = mp.powerFactorCheckBox.IsChecked == true;
							s.VA = mp.voltAmpsCheckBox.IsChecked == true;
							s.VAr = mp.voltAmpsReactiveCheckBox.IsChecked == true;
							s.Vpkp = mp.vpkpCheckBox.IsChecked == true;
							s.Vpkn = mp.vpknCheckBox.IsChecked == true;
							s.Apkp = mp.apkpCheckBox.IsChecked == true;
							s.Apkn = mp.apknCheckBox.IsChecked == true;
							s.Vpk = mp.vpkCheckBox.IsChecked == true;
							s.Apk = mp.apkCheckBox.IsChecked == true;
							s.Vdc = mp.vdcCheckBox.IsChecked == true;
							s.Adc = mp.adcCheckBox.IsChecked == true;
							s.Vcf = mp.vcfCheckBox.IsChecked == true;
							s.Acf = mp.acfCheckBox.IsChecked == true;
							s.Vrmn = mp.vrmnCheckBox.IsChecked == true;
							s.Armn = mp.armnCheckBox.IsChecked == true;
							s.Vf = mp.vfCheckBox.IsChecked == true;
							s.Af = mp.afCheckBox.IsChecked == true;
							s.Wf = mp.wfCheckBox.IsChecked == true;
							s.VAf = mp.vafCheckBox.IsChecked == true;
							s.VArf = mp.varfCheckBox.IsChecked == true;
							s.PFf = mp.pffCheckBox.IsChecked == true;
							s.Vrmnf = mp.vrmnfCheckBox.IsChecked == true;
							s.Armnf = mp.armnfCheckBox.IsChecked == true;
							s.Hr = mp.hrCheckBox.IsChecked == true;
							s.WHr = mp.whrCheckBox.IsChecked == true;
							s.VAHr = mp.vahrCheckBox.IsChecked == true;
							s.VArHr = mp.varhrCheckBox.IsChecked == true;
							s.AHr = mp.ahrCheckBox.IsChecked == true;
							s.Wav = mp.wavCheckBox.IsChecked == true;
							s.PFav = mp.pfavCheckBox.IsChecked == true;
							s.CVAr = mp.cvarCheckBox.IsChecked == true;
							s.VAHf = mp.vahfCheckBox.IsChecked == true;
							s.VArHf = mp.varhfCheckBox.IsChecked == true;
							s.Z = mp.zCheckBox.IsChecked == true;
							s.R = mp.rCheckBox.IsChecked == true;
							s.X = mp.xCheckBox.IsChecked == true;
							s.VThd = mp.thdCheckBox.thdControls.vThdCheckBox.IsChecked == true;
							s.AThd = mp.thdCheckBox.thdControls.aThdCheckBox.IsChecked == true;
							s.ThdRange = mp.thdCheckBox.thdControls.minMax.maxSpinner.Value;
							s.ThdSeq = mp.thdCheckBox.thdControls.allRadioButton.IsChecked == true ? 0 : 1;
							s.ThdDc = mp.thdCheckBox.thdControls.excludeRadioButton.IsChecked == true ? 0 : 1;
							s.ThdRef = mp.thdCheckBox.thdControls.fundamentalRadioButton.IsChecked == true ? 0 : 1;
							s.Vdf = mp.dfCheckBox.dfControls.vDfCheckBox.IsChecked == true;
							s.Adf = mp.dfCheckBox.dfControls.aDfCheckBox.IsChecked == true;
							s.DfRef = mp.dfCheckBox.dfControls.fundamentalRadioButton.IsChecked == true ? 0 : 1;
							s.VoltHarm = mp.voltHarmonyCheckBox.mainCheckBox.IsChecked == true;
							s.VoltRange = mp.voltHarmonyCheckBox.harmony.minMax.maxSpinner.Value;
							s.VoltSeq = mp.voltHarmonyCheckBox.harmony.oddEvenRadioButton.IsChecked == true ? 0 : 1;
							s.VoltFormat = mp.voltHarmonyCheckBox.harmony.absoluteRadioButton.IsChecked == true ? 0 : 1;
							s.AmpHarm = mp.ampHarmonyCheckBox.mainCheckBox.IsChecked == true;
							s.AmpRange = mp.ampHarmonyCheckBox.harmony.minMax.maxSpinner.Value;
							s.AmpSeq = mp.ampHarmonyCheckBox.harmony.oddEvenRadioButton.IsChecked == true ? 0 : 1;
							s.AmpFormat = mp.ampHarmonyCheckBox.harmony.absoluteRadioButton.IsChecked == true ? 0 : 1;
							s.WattHarm = mp.wattHarmonyCheckBox.mainCheckBox.IsChecked == true;
							// The watt harmonic range and sequence are not read from the watt
							// panel; they are derived from the volt and amp settings.
							s.WattFormat = mp.wattHarmonyCheckBox.harmony.absoluteRadioButton.IsChecked == true ? 0 : 1;
							// The watt range is the smaller of the two ranges; for example, a volt
							// range of 40 and an amp range of 25 give 25.
							s.WattRange =  (s.VoltRange < s.AmpRange) ? s.VoltRange : s.AmpRange;
							// The watt sequence is odd-only (1) when either the volt or the amp
							// sequence is odd-only.
							s.WattSeq = (s.AmpSeq > 0 || s.VoltSeq > 0) ? 1 : 0;
							}
							catch (Exception e)
							{
								ClsLogger.Error("ClsInstrument", "ReadMeasure 1",  e.Message, ClsLogger.Levels.WARN);
							}
						} // foreach int ch in AttachedChannelList
					} // if AttachedChannelList is not empty
				} // foreach group in PhysicalGroupDict
			}
			catch (Exception e)
			{
				ClsLogger.Error("ClsInstrument", "ReadMeasure 2",  e.Message, ClsLogger.Levels.WARN);
			}
		} // ReadMeasure()

		/// <summary>
		/// Stores the channel panel's state only in the first channel of each group that has a
		/// frame. The other channels in the group keep their previous ChannelSetting. Combo indexes
		/// are turned back into option values by indexing the instrument's option lists, so a combo
		/// with no selection (index -1) throws. That exception is logged and stops the remaining
		/// groups.
		/// </summary>
		private void ReadChannel()
		{
			try
			{

				foreach (KeyValuePair<int,ClsPhysicalGroup> gr in PhysicalGroupDict)
				{
					if (gr.Value.AttachedChannelList.Count > 0 && gr.Value.presentationFrame != null)
					{
						UcPresentationFrame pres = gr.Value.presentationFrame;
						var s = this.PhysicalChannelDict[(InstChNum)gr.Value.FirstChannel].ChannelSetting;
						s.Mode = PMConnection.PMxxxx.Modes[pres.modePanel.modeComboBox.SelectedIndex].Type;
						s.FreqSource = PMConnection.PMxxxx.FreqSources[pres.modePanel.freqComboBox.SelectedIndex].Type;
						s.FreqRange = PMConnection.PMxxxx.FreqRanges[pres.modePanel.frqRangeComboBox.SelectedIndex].Type;

						// For UMC, the filter is stored as 0 without reading the filter combo or
						// the Filters list.
						if (this.InstrumentType == InstrumentType.UMC)
						{
							s.Filter = 0;
						}
						else
						{
							s.Filter = PMConnection.PMxxxx.Filters[pres.modePanel.filterComboBox.SelectedIndex].Type;
						}
						s.ShuntVal = PMConnection.PMxxxx.Shunts[pres.currentPanel.shuntComboBox.SelectedIndex].Type;
						s.VoltScaling = pres.voltagePanel.voltageRangePanel.scalingLimitTextBox.Value;
						// Stored as the raw combo index, matching the way ChannelToScreen restores
						// it.
						s.VoltRange = pres.voltagePanel.voltageRangePanel.rangeComboBox.SelectedIndex;
						s.AmpRange = pres.currentPanel.GetAmpRangeIndex();
						s.AmpsAutoUp = pres.currentPanel.IsAutoUpOnly;
						s.AmpScaling = pres.currentPanel.currentRangePanel.scalingLimitTextBox.Value;

						// modePanel stuff
						s.BallastModeFreq = pres.modePanel.BallastModeFreq;
						s.IntegTargetPF = pres.modePanel.IntegTargetPF;
						s.StandbyIntegPeriod = pres.modePanel.StandbyIntegPeriod;
						s.SumResultsEnabled = pres.mearsurementPanel.sumresCheckBox.IsChecked == true;
					}
				} // foreach group in PhysicalGroupDict
			}
			catch (Exception e)
			{
				ClsLogger.Error("ClsInstrument", "ReadChannel",  e.Message, ClsLogger.Levels.WARN);
			}
		} // ReadChannel

		/// <summary>
		/// Needs InstrumentTabItem to be assigned; RemoveAllHighlighting restores the colour.
		/// </summary>
		public void Highlight()
		{
			InstrumentTabItem.Header.Foreground = Brushes.Red;
		}

		/// <summary>
		/// Marks in red the wiring tab and every channel label numbered above fittedChCount. For
		/// example, with 4 channels fitted, labels 5 up to MAX_CHANNELS turn red. ChannelTextDict
		/// must hold keys 1 to MAX_CHANNELS.
		/// </summary>
		public void HighlightMissingChannels(int fittedChCount)
		{
			var grouptab = (UcTabItem) SetUpFrame.groupTabControl.Items[0]; // Channel Wiring Config
			grouptab.Header.Foreground = Brushes.Red;
			var chPanel = (UcChannelPanel) grouptab.Content;
			for (int i = 1; i <= ClsSettingData.MAX_CHANNELS; i++)
				if (i > fittedChCount)
					chPanel.ChannelTextDict[i].Foreground = Brushes.Red;
		}

		/// <summary>
		/// Tab index gr holds group gr's presentation frame, since index 0 is the wiring tab. On
		/// PM2000, the shunt combo is enabled so a new shunt can be picked, and
		/// RemoveAllHighlighting disables it again.
		/// </summary>
		public void HighlightInvalidShuntSelection(int gr)
		{
			var instrumentTab = (UcTabItem)SetUpFrame.groupTabControl.Items[gr];
			instrumentTab.Header.Foreground = Brushes.Red;
			var channelTab = (UcPresentationFrame)instrumentTab.Content;
			channelTab.currentPanel.shuntLabel.Foreground = Brushes.Red;
			if (this.InstrumentType == InstrumentType.PM2000)
			{
				channelTab.currentPanel.shuntComboBox.IsEnabled = true;
			}
		}

		/// <summary>
		/// Returns every highlighted element to the system text colour and, on PM2000, disables the
		/// shunt combo again, so that combo is only enabled while a shunt problem is flagged. Every
		/// item in the group tab control must be a UcTabItem for the foreach cast. Only visible
		/// tabs are reset.
		/// </summary>
		public void RemoveAllHighlighting()
		{
			InstrumentTabItem.Header.Foreground = SystemColors.ControlTextBrush;
			foreach (UcTabItem t in _SetUpFrame.groupTabControl.Items)
			{
				if (t.IsVisible)
				{
					t.Header.Foreground = SystemColors.ControlTextBrush;

					if (t.Content is UcChannelPanel) // Change color of Channel Text
					{
						var chPanel = (UcChannelPanel)t.Content;
						for (int i = 1; i <= ClsSettingData.MAX_CHANNELS; i++)
							chPanel.ChannelTextDict[i].Foreground = SystemColors.ControlTextBrush;
					}

					if (t.Content is UcPresentationFrame)
					{
						var pframe = (UcPresentationFrame)t.Content;
						pframe.currentPanel.shuntLabel.Foreground = SystemColors.ControlTextBrush;

						if (this.InstrumentType == InstrumentType.PM2000)
						{
							pframe.currentPanel.shuntComboBox.IsEnabled = false;
						}
					}
				}

			}
		}

	}
}
