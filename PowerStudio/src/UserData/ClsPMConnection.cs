/*
 * Drives one power-analyser instrument through a PowerLink link object picked by instrument type
 * and feeds its results into the worksheet tables. SetMeasureFrame binds the measure frame, its
 * CalcData and the unit and column maps. SetPMxxx then subscribes to the link's events once,
 * connects, sends every non-empty physical group's settings and posts the configuration. When the
 * link signals new data, MeasurementFinished moves to the frame's UI thread, where each used unit
 * of each channel, then each group's sum, is read, formatted into the value, min and max tables
 * and stored, before NewDataReady is raised. Results are only written while IsTablePrepared is
 * true, which SetMeasureFrame clears.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

using Microsoft.Win32;

using PowerStudio.Logger;
using PowerStudio.Measure;
using PowerStudio.Util;
using PowerStudio.Worksheet;

using PowerLink;

namespace PowerStudio.UserData
{
	public class ClsPMConnection
	{

		/// <summary>
		/// Instrument link; stays null if the instrument type is none of the six handled, and
		/// OpenConnection and CloseConnection then do nothing.
		/// </summary>
		public PowerLink.ClsInstLink PMxxxx;

		private UcMeasureFrame MF;

		private ClsCalcData CD;

		/// <summary>
		/// Keyed by channel number, the units the worksheet shows for that channel; channels with
		/// no entry are skipped when results arrive.
		/// </summary>
		public Dictionary<int, ClsUnits> InstrUnitsDict = new Dictionary<int, PowerStudio.Worksheet.ClsUnits>();

		public ClsInstrument Instrument;

		public bool ConfigOK;

		/// <summary>
		/// Gate for writing results: SetMeasureFrame sets it false, and a caller must set it true
		/// before incoming data is shown.
		/// </summary>
		public bool IsTablePrepared;
		/// <summary>
		/// Keeps SetPMxxx from adding the three handlers again on later calls, which would run each
		/// handler once per subscription.
		/// </summary>
		private bool PMEventsSubscibed;

		public PowerLink.MeasStatus LastMeasStatus;

		public bool DoRetry;

		/// <summary>
		/// Maps a channel number, shifted by the count of sum columns placed before it, to a
		/// worksheet column index.
		/// </summary>
		private Dictionary<int, int> XColIdxDict = new Dictionary<int, int>();

		private readonly object _OutputLocker = new object();

		public ClsPMConnection(ClsInstrument instrument)
		{
			this.Instrument = instrument;
			switch (this.Instrument.InstrumentType) {
				case InstrumentType.PM1000:
					this.PMxxxx = new ClsPM1000Link();
					break;
				case InstrumentType.PA1000:
					this.PMxxxx = new ClsPA1000Link();
					break;
				case InstrumentType.PM300:
					this.PMxxxx = new ClsPM300Link();
					break;
				case InstrumentType.PM3000:
					this.PMxxxx = new ClsPM3000Link();
					break;
				case InstrumentType.PA4000:
					this.PMxxxx = new ClsPA4000Link();
					break;
				case InstrumentType.PM6000:
					this.PMxxxx = new ClsPM6000Link();
					break;
			}

		}

		public void CloseConnection()
		{
			if (PMxxxx != null) {
				PMxxxx.Disconnect();
			}
		}

		public void OpenConnection()
		{
			if (PMxxxx != null) {
				PMxxxx.Connect();
			}
		}

		/// <summary>
		/// Rebinds the frame and column map without clearing IsTablePrepared or touching the link,
		/// unlike SetMeasureFrame.
		/// </summary>
		public void ResetMeasureFrame(UcMeasureFrame measureFrame, Dictionary<int, int> xColIdxDict)
		{
			MF = measureFrame;
			CD = MF.worksheetPanel.CalcData;
			XColIdxDict = xColIdxDict;
		}

		public void SetMeasureFrame(UcMeasureFrame measureFrame, Dictionary<int, ClsUnits> instrUnitsDict, Dictionary<int, int> xColIdxDict)
		{
			IsTablePrepared = false;
			MF = measureFrame;
			CD = MF.worksheetPanel.CalcData;
			InstrUnitsDict = instrUnitsDict;
			XColIdxDict = xColIdxDict;
			if (PMxxxx == null) {
				switch (Instrument.InstrumentType) {
					case InstrumentType.PM1000:
						this.PMxxxx = new ClsPM1000Link();
						break;
					case InstrumentType.PA1000:
						this.PMxxxx = new ClsPA1000Link();
						break;
					case InstrumentType.PM300:
						this.PMxxxx = new ClsPM300Link();
						break;
					case InstrumentType.PM3000:
						this.PMxxxx = new ClsPM3000Link();
						break;
					case InstrumentType.PA4000:
						this.PMxxxx = new ClsPA4000Link();
						break;
					case InstrumentType.PM6000:
						this.PMxxxx = new ClsPM6000Link();
						break;
				}
			} else {
				// Only an already existing link has its Identity refreshed from the instrument
				// here.
				PMxxxx.Identity = Instrument.PMIdentity;
			}

			SetPMxxx();
		}

		/// <summary>
		/// Every call reconnects and rebuilds the group configuration: ClearGroups drops the
		/// previous groups before each non-empty physical group is sent again.
		/// </summary>
		public void SetPMxxx()
		{
			if (!PMEventsSubscibed) {
				PMxxxx.ConfigCompleteEvent += ConfigFinished;
				PMxxxx.NewDataAvailableEvent += MeasurementFinished;
				PMxxxx.CommErrorEvent += ErrorFound;
				PMEventsSubscibed = true;
			}

			PMxxxx.Connect();
			PMxxxx.GroupConfig.ClearGroups();

			try {
				foreach (KeyValuePair<int, ClsPhysicalGroup> pGrp in Instrument.PhysicalGroupDict) {

					// The group's dictionary key is the group index for every GroupConfig call
					// below.
					int xi = pGrp.Key;

					if (pGrp.Value.AttachedChannelList.Count > 0) {
						InstChNum grpChan = (InstChNum)pGrp.Value.FirstChannel;

						PMxxxx.GroupConfig.SetWiring(grpChan, pGrp.Value.Wiring, xi);

						// All group settings come from the group's first channel; settings on its
						// other channels are not sent.
						ClsChannelSetting cs = Instrument.PhysicalChannelDict[grpChan].ChannelSetting;
						ClsMeasureSetting ms = Instrument.PhysicalChannelDict[grpChan].MeasureSetting;

						PMxxxx.GroupConfig.SetSumResults(cs.SumResultsEnabled, xi);

						PMxxxx.GroupConfig.SetVoltageRange(cs.VoltRange, xi);
						PMxxxx.GroupConfig.SetCurrentRange(cs.AmpRange, xi);

						PMxxxx.GroupConfig.SetAmpAutoUp(cs.AmpsAutoUp, xi);

						PMxxxx.GroupConfig.SetShunt(cs.ShuntVal, xi);
						PMxxxx.GroupConfig.SetFilter(cs.Filter, xi);

						PMxxxx.GroupConfig.SetOperatingMode(cs.Mode, xi);

						PMxxxx.GroupConfig.SetFrequencySource(cs.FreqSource, xi);
						PMxxxx.GroupConfig.SetFrequencyRange(cs.FreqRange, xi);

						PMxxxx.GroupConfig.SetVoltageScaling(cs.VoltScaling, xi);
						PMxxxx.GroupConfig.SetCurrentScaling(cs.AmpScaling, xi);

						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Vrms, ms.Vrms, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Arms, ms.Arms, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Watts, ms.Watts, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.VA, ms.VA, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.VAr, ms.VAr, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Freq, ms.Freq, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.PF, ms.PF, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Vpkp, ms.Vpkp, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Vpkn, ms.Vpkn, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Apkp, ms.Apkp, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Apkn, ms.Apkn, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Vpk, ms.Vpk, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Apk, ms.Apk, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Vdc, ms.Vdc, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Adc, ms.Adc, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Vcf, ms.Vcf, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Acf, ms.Acf, xi);

						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Z, ms.Z, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.R, ms.R, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.X, ms.X, xi);

						// Distortion and THD settings are sent only when enabled; a disabled entry
						// sends nothing.
						if (ms.Vdf) {
							PMxxxx.GroupConfig.SetDistortionConfig(PowerLink.MeasurementType.Vdf, true, ms.DfRef, xi);
						}
						if (ms.Adf) {
							PMxxxx.GroupConfig.SetDistortionConfig(PowerLink.MeasurementType.Adf, true, ms.DfRef, xi);
						}

						if (ms.VThd) {
							PMxxxx.GroupConfig.SetThdConfig(PowerLink.MeasurementType.Vthd, true, ms.ThdRange, ms.ThdSeq, ms.ThdRef, ms.ThdDc, xi);
						}
						if (ms.AThd) {
							PMxxxx.GroupConfig.SetThdConfig(PowerLink.MeasurementType.Athd, true, ms.ThdRange, ms.ThdSeq, ms.ThdRef, ms.ThdDc, xi);
						}

						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Vrmn, ms.Vrmn, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Armn, ms.Armn, xi);

						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Vf, ms.Vf, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Af, ms.Af, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Wf, ms.Wf, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.VAf, ms.VAf, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.VArf, ms.VArf, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.PFf, ms.PFf, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Vrmnf, ms.Vrmnf, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Armnf, ms.Armnf, xi);

						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Hr, ms.Hr, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.WHr, ms.WHr, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.VAHr, ms.VAHr, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.VArHr, ms.VArHr, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.AHr, ms.AHr, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.Wav, ms.Wav, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.PFav, ms.PFav, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.CVAr, ms.CVAr, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.VAHf, ms.VAHf, xi);
						PMxxxx.GroupConfig.SetStdMeasurement(PowerLink.MeasurementType.VArHf, ms.VArHf, xi);

						// For PM3000 and PM300, the harmonic voltage and current ranges are forced
						// to the larger of the two and written back into the stored setting before
						// SetHarmConfig sends them. For example, VoltRange 50 and AmpRange 20 both
						// become 50.
						switch (Instrument.InstrumentType) {
							case InstrumentType.PM3000:
							case InstrumentType.PM300:
								int xRange = (ms.VoltRange > ms.AmpRange ? ms.VoltRange : ms.AmpRange);
								ms.VoltRange = ms.AmpRange = xRange;
								break;
						}

						PMxxxx.GroupConfig.SetBallastModFreq(cs.BallastModeFreq, xi);
						PMxxxx.GroupConfig.SetStandbyIntegPeriod(cs.StandbyIntegPeriod, xi);
						PMxxxx.GroupConfig.SetIntegTargetPF(cs.IntegTargetPF, xi);

						PMxxxx.GroupConfig.SetHarmConfig(PowerLink.MeasurementType.VHarm, ms.VoltHarm, ms.VoltRange, ms.VoltSeq, ms.VoltFormat, xi);
						PMxxxx.GroupConfig.SetHarmConfig(PowerLink.MeasurementType.AHarm, ms.AmpHarm, ms.AmpRange, ms.AmpSeq, ms.AmpFormat, xi);
						PMxxxx.GroupConfig.SetHarmConfig(PowerLink.MeasurementType.WHarm, ms.WattHarm, ms.WattRange, ms.WattSeq, ms.WattFormat, xi);
					}
				}

				// PostConfig gets false when the configuration was already uploaded on the start
				// button, true otherwise.
				PMxxxx.PostConfig(ClsGlobal.UploadedOnStartButton ? false : true);

				ResetZeroBlanking(ClsSettingData.MeasConfig.ZeroBlanking);
			}
			catch (Exception Xep) {
				// A failure while configuring, such as a channel missing from PhysicalChannelDict,
				// is logged and ends the method, so PostConfig and the zero-blanking reset are
				// skipped.
				ClsLogger.Error("ClsPMConnection", "Row missing in table ? ", Xep.Message, ClsLogger.Levels.WARN);
			}
		}

		private void ConfigFinished(Object sender, EventArgs e)
		{
			// Set once the link reports its configuration complete; nothing here clears it.
			ConfigOK = true;
		}

		public void MeasurementFinished(Object sender, EventArgs e)
		{
			// Invoke is synchronous, so all table writes happen on the frame's UI thread while the
			// link's event thread waits for them to end.
			MF.Dispatcher.Invoke(new Action(MeasurementFinishedInvoke));
		}

		public void MeasurementFinishedInvoke()
		{
			// Data arriving before a caller marks the table prepared is dropped.
			if (IsTablePrepared) {
				lock (_OutputLocker) {
					LastMeasStatus = PMxxxx.LastMeasStatus;

					ClsGlobal.OverRangeError();

					// Counts the sum columns already placed; each group with sum results enabled
					// shifts every later channel one column right. E.g. group A with channels 1
					// and 2 plus sums, then group B with channel 3, uses keys 1 and 2, then 3 for
					// A's sum, then 4 for channel 3.
					int XxSumOffset = 0;

					foreach (KeyValuePair<int, ClsPhysicalGroup> pGrp in Instrument.PhysicalGroupDict) {
						int xxi = pGrp.Key;
						ClsPhysicalGroup xpg = pGrp.Value;

						int xFirstChan = 0;
						foreach (int XxChan in pGrp.Value.AttachedChannelList) {
							InstChNum XpmChan = (InstChNum)XxChan;

							ClsChannelSetting cs = Instrument.PhysicalChannelDict[XpmChan].ChannelSetting;
							ClsMeasureSetting ms = Instrument.PhysicalChannelDict[XpmChan].MeasureSetting;

							// After the loop this holds the last attached channel, which the sum
							// column key is built from.
							xFirstChan = (int)XpmChan;

							double xt = 0.0;
							double xmn = 0.0;
							double xmx = 0.0;

							if (InstrUnitsDict.ContainsKey((int)XpmChan)) {
								try {
									MeasResult thisMR = new MeasResult();
									thisMR.VoltHarms = new VoltHarms();
									thisMR.AmpHarms = new AmpHarms();

									thisMR.Taken = DateTime.Now;

									foreach (KeyValuePair<string, ClsUnit> kvp in InstrUnitsDict[(int)XpmChan].UnitDict) {

										if (kvp.Value.IsUsed) {
											int IIdx = CD.Units.UnitDict[kvp.Value.Name].Idx;

											bool needsGlobalHfCalc = false;

											switch (kvp.Value.Meas) {
												case MeasurementType.VHarm:
													// A harmonic format above zero means the value is
													// shown as a percent of the fundamental.
													if (ms.VoltFormat > 0) {
														needsGlobalHfCalc = true;
													}
													break;
												case MeasurementType.AHarm:
													if (ms.AmpFormat > 0) {
														needsGlobalHfCalc = true;
													}
													break;
												case MeasurementType.WHarm:
													if (ms.WattFormat > 0) {
														needsGlobalHfCalc = true;
													}
													break;
											}

											// An nHarm of zero or more marks a harmonic unit; a
											// negative value means a standard measurement.
											if (kvp.Value.nHarm >= 0) {
												Dictionary<int, ClsHarmBaseResult> xharms = PMxxxx.GetHarmonicResult(kvp.Value.Meas, XpmChan);

												ClsHarmBaseResult xh;

												// At one end of the scale the instrument may report no harmonics, which
												// gives a null dictionary from GetHarmonicResult.

												if (xharms != null) {
													// Indexing by nHarm throws if that harmonic is
													// absent, and the catch below then skips the rest of
													// this channel.
													xh = xharms[kvp.Value.nHarm];
												} else {
													// Falls back to a ClsHarmBaseResult(0, 0) so the
													// unit is still written.
													xh = new ClsHarmBaseResult(0, 0);
												}

												// Phase units take the degree values and skip both
												// the percent conversion and storage in the results
												// database.
												if (kvp.Value.bPhase) {
													xt = xh.DegAvg;
													xmn = xh.DegMin;
													xmx = xh.DegMax;
												} else {
													// Watt harmonics use the real part; the other
													// harmonics use the magnitude.
													if (kvp.Value.Meas == MeasurementType.WHarm) {
														xt = xh.RealAvg;
														xmn = xh.RealMin;
														xmx = xh.RealMax;
													} else {
														xt = xh.MagAvg;
														xmn = xh.MagMin;
														xmx = xh.MagMax;
													}

													if (needsGlobalHfCalc) {
														// Changes the unit object itself, so the % label
														// stays for later measurements.
														kvp.Value.Units = "%";

														if (xharms != null) {
															// Each figure is divided by the matching figure of
															// harmonic 1: a third harmonic averaging 2 over a
															// fundamental averaging 40 gives 5.
															xt = xt / xharms[1].MagAvg * 100.0;
															xmn = xmn / xharms[1].MagMin * 100.0;
															xmx = xmx / xharms[1].MagMax * 100.0;
														}
													}

													// Only voltage and current harmonics are stored,
													// with their average value and average phase; watt
													// harmonics are shown but not stored.
													switch (kvp.Value.Meas) {
														case MeasurementType.VHarm:
															ClsResultsDatabase.StoreHarmResult(xt, xh.DegAvg, kvp.Value.nHarm, thisMR.VoltHarms.Harmonics);
															break;
														case MeasurementType.AHarm:
															ClsResultsDatabase.StoreHarmResult(xt, xh.DegAvg, kvp.Value.nHarm, thisMR.AmpHarms.Harmonics);
															break;
													}
												}

											} else {
												// Average, low and high are read separately, but
												// only the average is stored.
												xt = PMxxxx.GetStdResult(kvp.Value.Meas, XpmChan, ResType.Avg);
												xmn = PMxxxx.GetStdResult(kvp.Value.Meas, XpmChan, ResType.Low);
												xmx = PMxxxx.GetStdResult(kvp.Value.Meas, XpmChan, ResType.High);

												ClsResultsDatabase.StoreStdResult(xt, kvp.Value.Meas, thisMR.StdResults);
											}

											// The display tables get formatted strings from
											// UnitCheck, while RawDataArray keeps the unformatted
											// average for calculations.
											CD.VtTable.Rows[IIdx][XColIdxDict[(int)XpmChan + XxSumOffset]] = UnitCheck(xt, kvp.Value.Units);
											CD.MinTable.Rows[IIdx][XColIdxDict[(int)XpmChan + XxSumOffset]] = UnitCheck(xmn, kvp.Value.Units);
											CD.MaxTable.Rows[IIdx][XColIdxDict[(int)XpmChan + XxSumOffset]] = UnitCheck(xmx, kvp.Value.Units);
											CD.RawDataArray[IIdx, XColIdxDict[(int)XpmChan + XxSumOffset]] = xt;
											CD.SignalDataUpdate();
										}
									}

									// Formulae refresh after each channel, and then the channel's
									// collected MeasResult is committed under the instrument
									// serial.
									MF.worksheetPanel.RefreshFormulae();

									ClsResultsDatabase.CommitResult(thisMR, this.Instrument.Serial, XpmChan);
								}
								catch (Exception Xep) {
									// A failure ends this channel only: its commit is skipped, and
									// later channels and groups are still processed.
									ClsLogger.Error("ClsPMConnection", "MeasurementFinished ", Xep.Message, ClsLogger.Levels.WARN);
								}
							}
						}

						// Sum results are read per group by group index, use the group's
						// first-channel units, and are written one column after the group's last
						// channel.
						if (pGrp.Value.AttachedChannelList.Count > 0 && Instrument.PhysicalChannelDict[(InstChNum)xpg.FirstChannel].ChannelSetting.SumResultsEnabled) {
							XxSumOffset += 1;

							try {
								foreach (KeyValuePair<string, ClsUnit> kvp in InstrUnitsDict[xpg.FirstChannel].UnitDict) {
									if (kvp.Value.IsUsed) {
										int IIdx = CD.Units.UnitDict[kvp.Value.Name].Idx;

										double xt = PMxxxx.GetSumResult(kvp.Value.Meas, xxi, ResType.Avg);
										double xmn = PMxxxx.GetSumResult(kvp.Value.Meas, xxi, ResType.Low);
										double xmx = PMxxxx.GetSumResult(kvp.Value.Meas, xxi, ResType.High);

										CD.VtTable.Rows[IIdx][XColIdxDict[xFirstChan + XxSumOffset]] = UnitCheck(xt, kvp.Value.Units);
										CD.MinTable.Rows[IIdx][XColIdxDict[xFirstChan + XxSumOffset]] = UnitCheck(xmn, kvp.Value.Units);
										CD.MaxTable.Rows[IIdx][XColIdxDict[xFirstChan + XxSumOffset]] = UnitCheck(xmx, kvp.Value.Units);
										CD.RawDataArray[IIdx, XColIdxDict[xFirstChan + XxSumOffset]] = xt;
									}
								}

								MF.worksheetPanel.RefreshFormulae();
							}
							catch (Exception Xep) {
								ClsLogger.Error("ClsPMConnection", "MeasurementFinished - SUM results", Xep.Message, ClsLogger.Levels.WARN);
							}
						}
					}

					// Raised with a null sender and null args while the lock is still held.
					if (NewDataReady != null) {
						NewDataReady(null, null);
					}
				}
			}
		}

		/// <summary>
		/// Turns a value and unit into display text, with NaN becoming empty. Otherwise the unit is
		/// padded to three characters and gets an SI prefix chosen from val after EngNotation, or a
		/// trailing space when none applies, so the unit part is at least four characters. E.g.
		/// unit "V" with val in [0.001, 1) gives "mV  ". The last four characters of the
		/// EngNotation text are dropped before a space and the unit are appended.
		/// </summary>
		public static string UnitCheck(double val, string un)
		{
			if (Double.IsNaN(val)) {
				return "";
			} else {
				while (un.Length < 3) {
					un = un + " ";
				}
				string engStr = ClsNumeric.EngNotation(ref val);

				if (val == 0.0) {
					un = un + " ";
				} else if (Math.Abs(val) < 0.000001) {
					un = "n" + un;
				} else if (Math.Abs(val) < 0.001) {
					un = "μ" + un;
				} else if (Math.Abs(val) < 1.0) {
					un = "m" + un;
				} else if (Math.Abs(val) < 1000.0) {
					un = un + " ";
				} else if (Math.Abs(val) < 1000000.0) {
					un = "k" + un;
				} else if (Math.Abs(val) >= 1000000.0) {
					un = "M" + un;
				}

				engStr = engStr.Remove(engStr.Length - 4);
				engStr = engStr + " " + un;

				return engStr;
			}
		}

		public void ResetSampleSize(int n)
		{
			this.PMxxxx.ResetAveraging(n);
		}

		/// <summary>
		/// A null link is ignored and exceptions from the link are swallowed, so this call never
		/// throws.
		/// </summary>
		public void ResetZeroBlanking(bool zb)
		{
			try {
				if (PMxxxx != null) {
					this.PMxxxx.ResetZeroBlanking(zb);
				}
			}
			catch (Exception) {
			}
		}


		#region 'PM event distribution to PMConnAgent and TestManager

		/// <summary>
		/// Raised after each fully processed measurement.
		/// </summary>
		public event EventHandler NewDataReady;

		#endregion

		#region 'Error handling

		public void ErrorFound(Object sender, EventArgs e)
		{
			// The running flags are cleared on the link's thread before the error window is shown
			// on the UI thread.
			ClsGlobal.MeasurementsRunningFlag = false;
			ClsGlobal.TestsRunningFlag = false;
			MF.Dispatcher.Invoke(new Action(ShowError));
		}

		public void ShowError()
		{
			try {
				// Shows the link's last comm status with the instrument name; any exception while
				// showing it is swallowed.
				ClsGlobal.aCommsErrorWindow.DoMsg(PMxxxx.LastCommStatus, Instrument.Name);
				ClsGlobal.aCommsErrorWindow.Show();
			}
			catch (Exception) {
			}
		}
		#endregion
	}

}
