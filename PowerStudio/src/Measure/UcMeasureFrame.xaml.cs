/*
 * Runs live measurement and instrument detection for the measurement view. A 100 ms timer updates
 * the xTimeNow resource on mainGrid and, while measurements run, asks each configured connection
 * to take readings. Detection runs on a background worker. FindPM starts it, and DoWork matches
 * configured instruments to detected ones by type and serial number, checks channel counts and
 * PM6000 shunts, then builds the connection list through PrepareMeasurementsAndConnectionList.
 * RunWorkerCompleted either shows the error window for the returned code or displays the tables
 * and restarts charts. MeasureFrameUpload fixes the order of these steps: stop and close links
 * first, then search.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Timers;
using PowerStudio.UserData;
using PowerStudio.Worksheet;
using PowerLink;
using PowerStudio.Chart2D;
using System.ComponentModel;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls.Ribbon;
using PowerStudio.Logger;
using PowerStudio.Error;

namespace PowerStudio.Measure
{
    /// <summary>
    /// Interaction logic for UcMeasureFrame.xaml
    /// </summary>
    public partial class UcMeasureFrame : UserControl
    {
        #region Fields

        /// <summary>
        /// Tick period in milliseconds: ten ticks a second, so readings are requested at that rate
        /// while measurements run.
        /// </summary>
        private const double CLOCKINTERVAL = 100; // in milliseconds

        /// <summary>
        /// Guards SetupTimer, which both the constructor and the Loaded handler call, so that only
        /// one timer is ever created.
        /// </summary>
        private bool FirstRun = true;
        /// <summary>
        /// Set by FindPM just before the worker starts, and read by DoWork to decide whether
        /// InstManager must be rebuilt.
        /// </summary>
        private bool Refresh;

        /// <summary>
        /// Created once in SetupTimer; its Elapsed event is raised on a thread-pool thread, not the
        /// UI thread.
        /// </summary>
        private System.Timers.Timer UpdateClock = null;

        /// <summary>
        /// Supplied by InitChartingRibbonGroup; until then tab changes leave the ribbon untouched.
        /// </summary>
        RibbonGroup ChartingRibbonGroup;
        RibbonGroup DisplayRibbonGroup;

        /// <summary>
        /// Kept between searches, so FindPM(false) reuses detected identities instead of searching
        /// again.
        /// </summary>
        ClsInstManager InstManager = null;
        /// <summary>
        /// Replaced for each measured instrument and handed to that instrument's SetMeasureFrame,
        /// so after a loop it holds the units of the last measured instrument only.
        /// </summary>
        Dictionary<int, ClsUnits> InstrUnitsDict = new Dictionary<int, ClsUnits>();
        /// <summary>
        /// Only one search runs at a time; FindPM ignores calls while this worker is busy.
        /// </summary>
        BackgroundWorker FindPMWorker = new BackgroundWorker();

        #endregion //Fields

        #region Constructors

        public UcMeasureFrame()
        {
            InitializeComponent();

            FindPMWorker.DoWork += new DoWorkEventHandler(FindPMWorker_DoWork);
            FindPMWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(FindPMWorker_RunWorkerCompleted);

            // The designer gets no timer, so no readings or resource updates happen at design
            // time.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                SetupTimer();
            }
        }

        #endregion //Constructors

        #region Events

        /// <summary>
        /// Must be called before tab selection changes for the Charts/Display ribbon toggle to take
        /// effect.
        /// </summary>
        public void InitChartingRibbonGroup(RibbonGroup chartingRibbonGroup, RibbonGroup displayRibbonGroup)
        {
            ChartingRibbonGroup = chartingRibbonGroup;
            DisplayRibbonGroup = displayRibbonGroup;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                SetupTimer();
            }
        }

        #endregion //Events

        #region Timers

        public void SetupTimer()
        {
            if (FirstRun)
            {
                FirstRun = false;
                // SetTimeResource is called right after starting, so xTimeNow exists before the
                // first tick arrives.
                UpdateClock = new System.Timers.Timer(CLOCKINTERVAL);
                UpdateClock.Elapsed += new ElapsedEventHandler(UpdateClock_Elapsed);
                UpdateClock.Start();
                SetTimeResource();
            }
        }

        // this is start of automatic test when measurement is ON
        private void UpdateClock_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Invoke runs SetTimeResource synchronously on the dispatcher thread, because
            // mainGrid.Resources belongs to the UI thread and the timer thread may not touch it.
            this.Dispatcher.Invoke(new Action(delegate { SetTimeResource(); }));
        }

        private void SetTimeResource()
        {
            // Removing and re-adding replaces the entry so lookups of xTimeNow pick up the new
            // value; "T" is the current culture's long time pattern, e.g. 14:05:09.
            mainGrid.Resources.Remove("xTimeNow");
            mainGrid.Resources.Add("xTimeNow", DateTime.Now.ToString("T"));
            // Readings are requested only when the list exists, the running flag is set and the
            // connection has ConfigOK; Stop clears the last two.
            if (ClsSettingData.Instruments.PMConnectionList != null)
            {
                if (ClsGlobal.MeasurementsRunningFlag)
                {
                    foreach (ClsPMConnection pmConnection in ClsSettingData.Instruments.PMConnectionList)
                    {
                        if (pmConnection.ConfigOK)
                        {
                            pmConnection.PMxxxx.TakeReadings();
                        }
                    }
                }
            }
        }

        #endregion //Timers

        #region Functions

        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////    M E A S U R E M E N T   F U N C T I O N S    ////////////////////////
        public void MeasureFrameUpload()
        {
            // Stop(false) clears flags and closes links without showing "Ready", then FindPM runs
            // with its default refresh of true, which forces a new InstManager.
            ClsSettingData.ReadColumnWidths();
            Stop(false);
            FindPM();
        }

        /// <summary>
        /// Clears both running flags so the timer stops requesting readings, marks every connection
        /// unconfigured and closes all links; IsReady only controls the status message.
        /// </summary>
        public void Stop(bool IsReady)
        {
            ClsGlobal.MeasurementsRunningFlag = false;
            ClsGlobal.TestsRunningFlag = false;
            foreach (ClsPMConnection pmConnection in ClsSettingData.Instruments.PMConnectionList)
            {
                pmConnection.ConfigOK = false;
            }
            ClsSettingData.Instruments.CloseAllComLinks();

            if (IsReady)
            {
                ClsGlobal.ShowStatusMessage("Ready");
            }
        }

        /// <summary>
        /// When the worker is already busy the call starts nothing new; the outcome arrives later
        /// through RunWorkerCompleted, not through a return value.
        /// </summary>
        public void FindPM(bool refresh = true)
        {
            Refresh = refresh;
            if (!FindPMWorker.IsBusy)
            {
                FindPMWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on a worker thread and reports its outcome only as a StudioErrorEnum in e.Result,
        /// which RunWorkerCompleted reads.
        /// </summary>
        private void FindPMWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Any formatting or parsing done on this worker thread then uses the invariant
            // culture, whatever the user's locale.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            ClsError.StudioErrorEnum errorCode = ClsError.StudioErrorEnum.OK;

            // The manager is rebuilt when none exists or a refresh was asked for, and FindPMs runs
            // only when it knows no identities yet.
            if (InstManager == null || Refresh)
            {
                InstManager = new ClsInstManager(true);
            }
            if (InstManager.Identities.Count == 0)
            {
                InstManager.FindPMs(true);
            }

            int missingPMCnt = 0;
            bool missingChannels = false;
            bool invalidShunt = false;

            try
            {
                foreach (ClsInstrument setInstr in ClsSettingData.Instruments)
                {
                    // Highlight calls go through the Dispatcher because they change UI elements
                    // owned by the UI thread.
                    this.Dispatcher.Invoke(new Action(setInstr.RemoveAllHighlighting));

                    ClsPMIdentity setId = setInstr.PMIdentity;
                    ClsPMIdentity pmId = null; //matching

                    setInstr.IsMeasured = false;
                    foreach (ClsPMIdentity id in InstManager.Identities)
                    {
                        // An instrument matches on type and serial number; the first match wins
                        // and supplies its resource, connection name and terminator.
                        if (setId.PMType == id.PMType && setId.SerialNum == id.SerialNum)
                        {
                            setInstr.IsMeasured = true;
                            pmId = id;
                            setInstr.PMIdentity.CommsResource = id.CommsResource;
                            setInstr.PMIdentity.ConnectionName = id.ConnectionName;
                            setInstr.PMIdentity.Terminator = id.Terminator;
                            break;
                        }
                    }

                    // An unmatched instrument is counted and highlighted, and the loop goes on so
                    // that every problem is flagged in one pass.
                    if (!setInstr.IsMeasured)
                    {
                        missingPMCnt++;
                        this.Dispatcher.Invoke(new Action(setInstr.Highlight));
                    }
                    else //Test instr. channel support and shunt compatibility
                    {
                        foreach (KeyValuePair<int, ClsPhysicalGroup> pair in setInstr.PhysicalGroupDict)
                        {
                            ClsPhysicalGroup group = pair.Value;
                            // A group is rejected when it ends beyond the fitted channels or has
                            // LastChannel 0; e.g. a group ending at channel 4 on an instrument
                            // with 3 fitted channels is flagged.
                            if (group.LastChannel > pmId.FittedChannels.Count || group.LastChannel == 0)
                            {
                                missingChannels = true;
                                this.Dispatcher.Invoke(new Action<int>(setInstr.HighlightMissingChannels), pmId.FittedChannels.Count);
                            }
                            else if (setId.PMType == InstrumentType.PM6000)
                            {
                                // The shunt chosen on the group's first channel must equal the
                                // fitted shunt accessory on every attached channel; each mismatch
                                // highlights the group by its key.
                                Shunt ST = setInstr.PhysicalChannelDict[(InstChNum)group.FirstChannel].ChannelSetting.ShuntVal;
                                foreach (int attachedCh in group.AttachedChannelList)
                                {
                                    if (pmId.FittedChannels[attachedCh].ShuntAccessory.ShuntType != ST)
                                    {
                                        invalidShunt = true;
                                        this.Dispatcher.Invoke(new Action<int>(setInstr.HighlightInvalidShuntSelection), pair.Key);
                                    }
                                }
                            }
                        }
                    }
                }

                // check if the connected instruments are the same as the configured ones, just in case!
                if (missingPMCnt == 0 && !missingChannels && !invalidShunt)
                {
                    // The second pass runs only when nothing was flagged, and replaces each
                    // configured identity with the detected identity object itself.
                    foreach (ClsInstrument setInstr in ClsSettingData.Instruments)
                    {
                        ClsPMIdentity setId = setInstr.PMIdentity;
                        foreach (ClsPMIdentity id in InstManager.Identities)
                        {
                            if (setId.PMType == id.PMType && setId.SerialNum == id.SerialNum)
                            {
                                setInstr.PMIdentity = id;
                                setInstr.ConnectionName = id.ConnectionName;
                                break;
                            }
                        }
                    }

                    // The list is cleared before rebuilding so connections are not added twice; an
                    // empty list afterwards is reported as CONFIG_DIFFERENT.
                    ClsSettingData.Instruments.PMConnectionList.Clear();
                    PrepareMeasurementsAndConnectionList();

                    if (ClsSettingData.Instruments.PMConnectionList.Count == 0)
                    {
                        ClsLogger.Error("FindPM_Done", "FindPMWorker_DoWork", "Failed to prepare Measurements and Connections List", ClsLogger.Levels.WARN);
                        errorCode = ClsError.StudioErrorEnum.CONFIG_DIFFERENT;
                    }
                }
            }
            catch (Exception ex) 
            {
                // Exceptions, including those rethrown by PrepareMeasurementsAndConnectionList,
                // end the search as UNKNOWN_ERROR.
                ClsLogger.Error("FindPM_Done", "FindPMWorker_DoWork exception", ex.Message, ClsLogger.Levels.WARN);
                errorCode = ClsError.StudioErrorEnum.UNKNOWN_ERROR;
            }
            finally
            {
                // Unless an exception occurred, the flags overwrite the code in turn, so the last
                // one wins; e.g. a missing instrument plus a wrong shunt reports NO_INSTRUMENT.
                if (errorCode != ClsError.StudioErrorEnum.UNKNOWN_ERROR)
                {
                    if (invalidShunt)
                    {
                        ClsLogger.Error("FindPM_Done", "FindPMWorker_DoWork", "At least one PM6000 group is configured to use a type of shunt different than the one attached", ClsLogger.Levels.WARN);
                        errorCode = ClsError.StudioErrorEnum.WRONG_SHUNT;
                    }
                    if (missingChannels)
                    {
                        ClsLogger.Error("FindPM_Done", "FindPMWorker_DoWork", "At least one instrument does not have enough channels fitted", ClsLogger.Levels.WARN);
                        errorCode = ClsError.StudioErrorEnum.NOT_ENOUGH_CHANNELS;
                    }
                    if (missingPMCnt > 0)
                    {
                        ClsLogger.Error("FindPM_Done", "FindPMWorker_DoWork", "At least one instrument from the current configuration cannot be detected", ClsLogger.Levels.WARN);
                        errorCode = ClsError.StudioErrorEnum.NO_INSTRUMENT;
                    }
                }
                //worker returns the errorcode!
                e.Result = errorCode;
            }
        }

        /// <summary>
        /// measurement frame (pm8000, pm6000), attached communication link, and chanel_no of each channel on the instrument
        /// </summary>
        public void PrepareMeasurementsAndConnectionList(bool bReset = false)
        {
        
            // Maps each measured instrument's channels to worksheet rows and units, then sets the
            // frame and adds the connection to the list, or with bReset only resets the frame.
            // Errors are logged and rethrown to the caller.
            try
            {
                // Units are reset first because SetRowsToDisplay below adds up the settings of
                // every measured channel.
                worksheetPanel.CalcData.Units.Reset();
                if (ClsSettingData.Instruments.Count > 0)
                {
                    // The row counter runs on across instruments; e.g. instruments with 3 and 2
                    // channels get rows 2–4 and 5–6.
                    int MeasureRowIndex = 2;
                    foreach (ClsInstrument inst in ClsSettingData.Instruments)
                    {
                        if (inst.IsMeasured)
                        {
                            ClsInstrument thisInstr = inst;
                            Dictionary<int, int> frameDict = new Dictionary<int, int>();
                            InstrUnitsDict = new Dictionary<int, ClsUnits>();
                            //add for sum results, for a pm6036 with 6 phases would have 6 rows of results, alternitive
                            //would have been to also add channel lists for summations and pass both dictionaries into the 
                            //pmeasframe method but prefered option was a max 1 row extra for pm6000's... not ideal, 
                            //wouldve needed those lists for the shunt correction function.
                            int sumAdd = 0;
                            // Trace: channels 1–3 with sums give keys 1–3 on rows 2–4 and a sum
                            // key 4 on row 5; a next group of channels 4–5 then uses keys 5–6.
                            foreach (KeyValuePair<int, ClsPhysicalGroup> pair in thisInstr.PhysicalGroupDict)
                            {
                                int finalPhysChannel = 0;
                                if (pair.Value.AttachedChannelList.Count > 0)
                                {
                                    // The settings of the group's first channel apply to every
                                    // channel attached to the group.
                                    InstChNum groupSettingCh = (InstChNum)pair.Value.FirstChannel;
                                    foreach (int physChannel in pair.Value.AttachedChannelList)
                                    {
                                        finalPhysChannel = physChannel; //needed for sum.
                                        frameDict.Add((physChannel + sumAdd), MeasureRowIndex++);
                                        // Add throws if a physical channel appears twice for one
                                        // instrument; the catch below logs the error and rethrows
                                        // it.
                                        InstrUnitsDict.Add(physChannel, new ClsUnits());
                                        InstrUnitsDict[physChannel].SetRowsToDisplay(thisInstr.PhysicalChannelDict[groupSettingCh].MeasureSetting);
                                        worksheetPanel.CalcData.Units.SetRowsToDisplay(thisInstr.PhysicalChannelDict[groupSettingCh].MeasureSetting);
                                    }
                                    if (thisInstr.PhysicalChannelDict[(InstChNum)pair.Value.FirstChannel].ChannelSetting.SumResultsEnabled)
                                    {
                                        sumAdd++;
                                        frameDict.Add((finalPhysChannel + sumAdd), MeasureRowIndex++);
                                    }
                                }
                            }

                            // A reset only rewrites the frame and adds nothing, while the normal
                            // path appends to PMConnectionList, which the caller must clear first.
                            if (bReset)
                            {
                                thisInstr.PMConnection.ResetMeasureFrame(this, frameDict);
                            }
                            else
                            {
                                thisInstr.PMConnection.SetMeasureFrame(this, InstrUnitsDict, frameDict);
                                ClsSettingData.Instruments.PMConnectionList.Add(thisInstr.PMConnection);
                            }
                        }
                    }

                    // after a new session created, if session one existed, the previous session 
                    // is finished (i.e. LogEndTimestamp is added)
                    if (ClsResultsDatabase.ResultsLogEnabled)
                    {
                        ClsResultsDatabase.StartSession(true);
                    }
                }
            }
            catch (Exception ex)
            {
                ClsLogger.Error("UcMeasureFrame", "PrepareMeasurementsAndConnectionList", ex.Message, ClsLogger.Levels.WARN);
                throw;
            }
        }

        private void FindPMWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An error is checked before Result is read, because reading Result throws when the
            // worker ended in an exception.
            ClsError.StudioErrorEnum errorCode = e.Error != null ? ClsError.StudioErrorEnum.UNKNOWN_ERROR : (ClsError.StudioErrorEnum)e.Result;
            if (errorCode != ClsError.StudioErrorEnum.OK)
            {
                ClsGlobal.aErrorWindow.DoMsg(errorCode);
                ClsGlobal.aErrorWindow.Show();
            }
            else
            {
                try
                {
                    // Display failures here are only logged; the error window is reserved for
                    // codes returned by the search.
                    worksheetPanel.CalcData.DisplayMeasurementsAndFormula(true);
                    ClsChartController.RestartCharts(this);
                    foreach (ClsPMConnection conn in ClsSettingData.Instruments.PMConnectionList)
                    {
                        conn.IsTablePrepared = true;
                        // Shows on each instrument's setup frame the connection name copied from
                        // the detected identity during the search.
                        conn.Instrument.SetUpFrame.applicationBar.connTextBlock.Text = conn.Instrument.ConnectionName;
                    }
                }
                catch (Exception ex)
                {
                    ClsLogger.Error("UcMeasureframe", "FindPMWorker_RunWorkerCompleted", ex.Message, ClsLogger.Levels.WARN);
                }
            }

            // The cursor override is cleared on every path, whether the search succeeded or
            // failed.
            Mouse.OverrideCursor = null;
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////    D I S P L A Y   F U N C T I O N S    ////////////////////////////////
        // Notes:   DataGrid value of "model.Rms" is empty if the inputs are all turned OFF.
        //          DataGrid does not update itself until the table is sorted or refreshed.
        public void SetDisplayRows()
        {
            // Rebuilds display rows just as PrepareMeasurementsAndConnectionList does, but leaves
            // Units, row maps and connections alone; errors are logged at DEBUG and swallowed.
            try
            {
                if (ClsSettingData.Instruments.Count > 0)
                {
                    // set DisplayRow value for all the Measurement objects
                    foreach (ClsInstrument inst in ClsSettingData.Instruments)
                    {
                        if (inst.IsMeasured)
                        {
                            ClsInstrument thisInstr = inst;
                            InstrUnitsDict = new Dictionary<int, ClsUnits>();
                           
                            foreach (KeyValuePair<int, ClsPhysicalGroup> pair in thisInstr.PhysicalGroupDict)
                            {
                                if (pair.Value.AttachedChannelList.Count > 0)
                                {
                                    InstChNum groupSettingCh = (InstChNum)pair.Value.FirstChannel;
                                    foreach (int physChannel in pair.Value.AttachedChannelList)
                                    {
                                        InstrUnitsDict.Add(physChannel, new ClsUnits());
                                        InstrUnitsDict[physChannel].SetRowsToDisplay(thisInstr.PhysicalChannelDict[groupSettingCh].MeasureSetting);
                                        worksheetPanel.CalcData.Units.SetRowsToDisplay(thisInstr.PhysicalChannelDict[groupSettingCh].MeasureSetting);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ClsLogger.Error("UcMeasureframe", "SetDisplayRows", ex.Message, ClsLogger.Levels.DEBUG);
            }
        }

        /// <summary>
        /// Refreshes the grid from current settings without any instrument communication.
        /// </summary>
        public void DisplayDataGridWithoutRunning(bool doCheckForShift)
        {
            SetDisplayRows();
            worksheetPanel.CalcData.DisplayMeasurementsAndFormula(doCheckForShift);
        }

        private void measurementTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A tab whose header reads "Charts" shows the charting group and hides the display
            // group; any other tab does the reverse.
            TabItem tab = measurementTabControl.SelectedItem as TabItem;
            if (tab != null && ChartingRibbonGroup != null)
            {
                if (tab.Header.ToString() == "Charts")
                {
                    ChartingRibbonGroup.Visibility = Visibility.Visible;
                    DisplayRibbonGroup.Visibility = Visibility.Collapsed;                
                }
                else
                {
                    ChartingRibbonGroup.Visibility = Visibility.Collapsed;
                    DisplayRibbonGroup.Visibility = Visibility.Visible;
                }
            }
        }

        #endregion //Functions
    }
}
