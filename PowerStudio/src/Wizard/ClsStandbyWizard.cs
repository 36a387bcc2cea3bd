/*
 * Configures an analyzer for a low power standby test or a full compliance standby test, one
 * wizard page at a time. StandbyConstructor builds the page set for a WizID. On page 0, a pending
 * RestartWithNewID makes NextPage rebuild the wizard for that ID instead of moving forward. The
 * pages set PeakCurrent, which decides whether the 1A shunt is used, and StandbyIntegTime.
 * FinishWizard writes these values into the wizard's measurement app object and applies that app
 * to the instrument.
 */
using System.Collections.Generic;

using PowerLink;

using PowerStudio.ProgramData;
using PowerStudio.UserData;
using PowerStudio.Help;
using PowerStudio.Properties;

namespace PowerStudio.Wizard
	{
	/// <summary>
	/// This is the wizard used to set up an analyzer to either measure Low Power Standby, 
	/// or full compliance, standby tests
	/// </summary>
	public class ClsStandbyWizard : WizardWindow
		{
		/// <summary>
		/// The limit is inclusive, so a peak of exactly 2.0 still selects the 1A shunt.
		/// </summary>
		const double CurrentTreshold = 2.0;			// If peak current is more than this value the 1A shunt is not used
		/// <summary>
		/// A range is accepted when the peak is no more than range × 1.2; for example, a 0.5 range
		/// accepts peaks up to 0.6.
		/// </summary>
		const double Headroom = 1.2;				// Allow headroom when determining range

		#region Private variables
		private ClsMeasurementApp _StandbyApp		= null;
		private ClsInstrument _Instrument				= null;
		private WizID _WizardID								= WizID.None;
		/// <summary>
		/// The default peak equals the threshold, which matches the default _IsUsing1AShunt of true
		/// because 2.0 is not above 2.0.
		/// </summary>
		private double _PeakCurrent							= CurrentTreshold;
		private bool _IsUsing1AShunt						= true;
		private int _StandbyIntegTime						= 10;
		/// <summary>
		/// WizID.None means no restart is pending.
		/// </summary>
		private WizID _RestartWithNewID						= WizID.None;
		#endregion Private variables
		

		public ClsStandbyWizard(WizID id, ClsInstrument instr)
			{
			_Instrument = instr;
			
			StandbyConstructor(id);
			}

		/// <summary>
		/// Clears all pages and builds them again for id. Standby gets only the selector page and
		/// shows it. StandbyLowPower and StandbyCompliance each get three pages (selector,
		/// integration, wiring) and open on index 1, so the user can still step back to the
		/// selector. An unsupported id throws before _WizardID changes.
		/// </summary>
		private void StandbyConstructor(WizID id)
			{
			ThisPage.Content = null;
			PagesClear();

			switch (id)
				{
				case WizID.Standby:
					PageAdd(new ClsWizardPage(new UcStandbyWizardSelectorPage(this),
											"Standby Power Wizard",
											"Driven by consumer demand and energy efficiency legislation, there is an ever-increasing need to measure power consumption of product while they are in standby mode.",
											"Applications Wizard",
											false, false, false, true, true));

					PageShow(0);
					break;
				case WizID.StandbyLowPower:
					PageAdd(new ClsWizardPage(new UcStandbyWizardSelectorPage(this),
											"Standby Power Wizard",
											"Driven by consumer demand and energy efficiency legislation, there is an ever-increasing need to measure power consumption of product while they are in standby mode.",
											"Applications Wizard",
											false, false, false, true, true));

					PageAdd(new ClsWizardPage(new UcStandbyWizardIntegrationPage(this),
											"Low Power Standby Wizard",
											"The most widely used standards for standby power require the measurement of power over a prolonged period of time without missing any short duration power events.",
											"Low Power Standby Application",
											true, true, false, true, true));

					PageAdd(new ClsWizardPage(new UcStandbyWizardLowPowerPage(this),
											"Low Power Standby Wizard",
											"Wiring diagram of a product connected via the Universal Break-out Box to the voltage and current inputs of an analyzer.",
											"Low Power Standby Application",
											false, true, true, true, true));

					PageShow(1);

					break;
				case WizID.StandbyCompliance:
					PageAdd(new ClsWizardPage(new UcStandbyWizardSelectorPage(this),
											"Full Compliance Standby Wizard",
											"Driven by consumer demand and energy efficiency legislation, there is an ever-increasing need to measure power consumption of product while they are in standby mode.",
											"Applications Wizard",
											false, false, false, true, true));

					PageAdd(new ClsWizardPage(new UcStandbyWizardIntegrationPage(this),
											"Full Compliance Standby Wizard",
											"This wizard will help you configure your " + Properties.Resources.ProgPublisher + " Power Analyzer for a full compliance low power standby test, which can be run/controled from the \"Test\" tab in the main window.",
											"Full Compliance Standby Application",
											true, true, false, true, true));

					PageAdd(new ClsWizardPage(new UcStandbyWizardLowPowerPage(this),
											"Full Compliance Standby Wizard",
											"Wiring diagram of a product connected via the Universal Break-out Box to the voltage and current inputs of an analyzer.",
											"Full Compliance Standby Application",
											false, true, true, true, true));

					PageShow(1);
					break;
				default:
					throw new System.ArgumentException("An attempt to create an instance of ClsStandbyWizard class using incorrect WizardID: " + id);
				}
			// The second switch runs only for ids that passed the first switch, so its default
			// branch cannot be reached from here.
			_WizardID = id;

			switch (_WizardID)
				{
				case WizID.Standby:
					_StandbyApp = null;
					break;
				case WizID.StandbyLowPower:
					// The app is looked up by app ID and instrument type, and the object returned
					// by DeepCopy is the one FinishWizard edits and applies.
					_StandbyApp = ClsProgData.MeasurementApps[MeasurementAppID.AppLowPowerStandby, _Instrument.InstrumentType].DeepCopy();
					Help.Help.SetKeyword(this, "Low Power Standby Application");
					break;
				case WizID.StandbyCompliance:
					_StandbyApp = ClsProgData.MeasurementApps[MeasurementAppID.AppStandbyCompliance, _Instrument.InstrumentType].DeepCopy();
					Help.Help.SetKeyword(this, "Full Compliance Standby Application");
					break;
				default:
					_StandbyApp = null;
					break;
				}
			}

		public WizID WizardID
			{
			get
				{
				return _WizardID;
				}
			}

		public InstrumentType InstrumentType
			{
			get
				{
				return _Instrument.InstrumentType;
				}
			}

		public ClsInstrument Instrument
			{
			get
				{
				return _Instrument;
				}
			}

		/// <summary>
		///  Peak Current - either in A or mA
		/// </summary>
		/// <remarks>
		/// Used to specify the range for current channel and if inside the threshold to work with a low current shunt
		/// </remarks>
		public double PeakCurrent
			{
			get
				{
				return _PeakCurrent;
				}
			// On PM6000, PM3000A and PM3000, a peak of 1.5 keeps the 1A shunt and a peak of 2.5
			// turns it off; on any other instrument the 1A shunt is never used.
			set
				{
				_PeakCurrent = value;
				
				if (_Instrument.InstrumentType == InstrumentType.PM6000
					 || _Instrument.InstrumentType == InstrumentType.PM3000A
					 || _Instrument.InstrumentType == InstrumentType.PM3000)
					{
					if (_PeakCurrent > CurrentTreshold)
						_IsUsing1AShunt = false;
					else
						_IsUsing1AShunt = true;
					}
				else
					_IsUsing1AShunt = false;
				}
			}

		/// <summary>
		/// True if the peak current is less then the 2.0A threshold
		/// </summary>
		/// <remarks>
		/// Used to when the shunt is selected (1A for instruments that support it)  
		/// </remarks>
		public bool IsUsing1AShunt
			{
			get
				{
				return _IsUsing1AShunt;
				}
			}

		public int StandbyIntegTime
			{
			get
				{
				return _StandbyIntegTime;
				}
			set
				{
				_StandbyIntegTime = value;
				}
			}

		/// <summary>
		/// Write-only; only NextPage reads the stored value, and only on page 0.
		/// </summary>
		public WizID RestartWithNewID
			{
			set
				{
				_RestartWithNewID = value;
				}
			}

		/// <summary>
		/// When a restart is pending on page 0, the pages are rebuilt for the new id, and
		/// StandbyConstructor opens them at index 1. The pending id is then cleared so later Next
		/// clicks move forward normally.
		/// </summary>
		public override void NextPage()
			{
			if (NextButtonEnabled && (PageIndex <= (PageCount-1)))
				{
				if (_RestartWithNewID != WizID.None &&	PageIndex == 0 )
					{
					StandbyConstructor(_RestartWithNewID);

					_RestartWithNewID = WizID.None;
					}
				else
					{
					base.NextPage();
					}
				}
			}
		/// <summary>
		/// Runs only when the Finish button is enabled. Low power sets the integration period, the
		/// shunt and the current range for group 1. Compliance sets only the shunt. For any other
		/// id, a null app is passed to ApplyMeasurementApp.
		/// </summary>
		public override void FinishWizard()
			{
			if (FinishButtonEnabled)
				{
				// Associated settings
				switch (_WizardID)
					{
					case WizID.StandbyLowPower:
						_StandbyApp.Groups.SetStandbyIntegPeriod(_StandbyIntegTime, 1);
						if (_IsUsing1AShunt && _Instrument.InstrumentType == InstrumentType.PM6000)
							_StandbyApp.Groups.SetShunt(Shunt._1A, 1);
						else if (_IsUsing1AShunt && _Instrument.InstrumentType == InstrumentType.PM3000A)
							_StandbyApp.Groups.SetShunt(Shunt._1A, 1);
						else if (_IsUsing1AShunt && _Instrument.InstrumentType == InstrumentType.PM3000)
							_StandbyApp.Groups.SetShunt(Shunt._1A, 1);
						else
							_StandbyApp.Groups.SetShunt(Shunt.Normal, 1);

						// The range list is chosen by the same shunt rule as the SetShunt calls
						// above, so the range index matches the shunt written into the app.
						SetUpCurrentRange(_PeakCurrent, 1);
						break;
					case WizID.StandbyCompliance:
						if (_IsUsing1AShunt && _Instrument.InstrumentType == InstrumentType.PM6000)
							_StandbyApp.Groups.SetShunt(Shunt._1A, 1);
						else if (_IsUsing1AShunt && _Instrument.InstrumentType == InstrumentType.PM3000A)
							_StandbyApp.Groups.SetShunt(Shunt._1A, 1);
						else if (_IsUsing1AShunt && _Instrument.InstrumentType == InstrumentType.PM3000)
							_StandbyApp.Groups.SetShunt(Shunt._1A, 1);
						else
							_StandbyApp.Groups.SetShunt(Shunt.Normal, 1);
						break;
					default:
						_StandbyApp = null;
						break;
					}
				
				// Here, the current application is replaced by the one chosen by the user
				_Instrument.ApplyMeasurementApp(_StandbyApp);

				base.FinishWizard();
				}
			}

		/// <summary>
		/// Gets the instrument's current ranges for the active shunt and picks the first index from
		/// 1 upward whose range × Headroom covers pkValue. With ranges [0.1, 0.5, 2, 10], a peak of
		/// 0.7 fails at index 1 (0.6) and gets index 2 (2.4). A peak of 15 matches no range and
		/// gets the last index, 3. A list with one entry gives index 0.
		/// </summary>
		private void SetUpCurrentRange(double pkValue, int grp)
			{
			List<double> ranges;

			if (IsUsing1AShunt && (_Instrument.InstrumentType == InstrumentType.PM6000))
				ranges = _Instrument.PMConnection.PMxxxx.ListAmpValueRanges(Shunt._1A);
			else if (IsUsing1AShunt && (_Instrument.InstrumentType == InstrumentType.PM3000A))
				ranges = _Instrument.PMConnection.PMxxxx.ListAmpValueRanges(Shunt._1A);
			else if (IsUsing1AShunt && (_Instrument.InstrumentType == InstrumentType.PM3000))
				ranges = _Instrument.PMConnection.PMxxxx.ListAmpValueRanges(Shunt._1A);
			else
				ranges = _Instrument.PMConnection.PMxxxx.ListAmpValueRanges(Shunt.Normal);
			
			int selection = -1;

			// Start at index 1 because we do not test signals <= range 0
			for (int i = 1; i < ranges.Count; i++)
				{
				// The loop never picks index 0, even when the peak would fit inside it.
				if (pkValue <= (ranges[i] * Headroom))
					{
					selection = i;
					break;
					}
				}
			// When no range is large enough, selection becomes the largest range.
			if (selection == -1)
				selection = ranges.Count - 1;

			// The index is stored in the app object for group grp, and it reaches the instrument
			// only when FinishWizard calls ApplyMeasurementApp.
			_StandbyApp.Groups.SetCurrentRange(selection, grp);
			}
		}
	}
