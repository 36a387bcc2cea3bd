/*
 * Drives a power-analyser instrument over a VISA message session, or simulates one when the
 * identity is virtual. It uploads a group configuration, polls for data, parses the
 * comma-separated reading string into per-channel results and derives harmonic power, THD,
 * distortion factors and group sums. Three BackgroundWorkers do the I/O: the config worker uploads
 * settings (or only restarts auto-up current ranging when nothing changed), the measurement worker
 * polls and reads, and the command worker drains a queue of one-off commands. The PortBusy mutex
 * stops them from using the session at the same time. The constructor assigns Identity first
 * because that builds the specification, GroupConfig and the per-channel ResultsDict that every
 * later step indexes, and PrepareResults rebuilds the result lists only after a configuration
 * completes without error.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using NationalInstruments.VisaNS;
using System.Globalization;

#endregion

namespace PowerLink
{
	/// <summary>
	/// The base class used to provide communication to a PM100 instrument
	/// </summary>
	public class ClsInstLink : System.ComponentModel.INotifyPropertyChanged,
        IPMLink
	{
        /// <summary>
        /// The VISA session used by every worker. It is null until Connect opens it, and null again
        /// after Disconnect or a failed flush; WriteCmdDirect and QueryString reconnect lazily when
        /// they find it null.
        /// </summary>
        internal MessageBasedSession ComLink;
        /// <summary>
        /// Rebuilt from the instrument type whenever Identity is set; GetStdUncertainty hands the
        /// uncertainty arithmetic to it.
        /// </summary>
        private Specifications.ClsInstrumentSpecification InstSpec;

        /// <summary>
        /// Running upload progress in percent, kept as a float so fractional per-command steps
        /// build up without integer rounding loss; WriteCmdDirect adds fProgressPerCommand after
        /// each sent command and clamps the total at 100.
        /// </summary>
        protected float fConfigProgress;
        /// <summary>
        /// Percent added per sent command, set by InitUploadProgressInfo to 100 divided by the
        /// expected command count; the constructor sets it to zero, so progress stays put until
        /// that method runs.
        /// </summary>
        protected float fProgressPerCommand;

		private int _ConfigPercentComplete;
		/// <summary>
		/// Gets or sets the Configuration percent complete (0..100)
		/// </summary>
		public int ConfigPercentComplete
		{
			get{return _ConfigPercentComplete;}
			set
			{					
				// Raises PropertyChanged on every assignment, even when the value is unchanged;
				// ConfigWorker_ProgressChanged compares first to avoid redundant notifications.
				_ConfigPercentComplete = value;				
				OnPropertyChanged(this, "ConfigPercentComplete");
			}
		}

		private bool _ConfigFinished;
		/// <summary>
		/// Gets or sets whether the instrument is configured
		/// </summary>
		public bool ConfigFinished
		{
			get{return _ConfigFinished;}
			set
			{			   
				// Unlike ConfigPercentComplete, this only notifies when the value actually
				// changes.
				if(_ConfigFinished != value)
				{					
					_ConfigFinished = value;				
					OnPropertyChanged(this, "ConfigFinished");
				}
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The sender argument becomes the event sender; every caller in this class passes this.
		/// </summary>
		private void OnPropertyChanged(object sender, string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(sender, new PropertyChangedEventArgs(propertyName)); 
		}
		#endregion

		private ClsPMIdentity _Identity;		
		/// <summary>
		/// The identity of the Instrument connected to this link.
		/// </summary>
		public ClsPMIdentity Identity
		{
			get{return _Identity;}
			set
			{
				_Identity = value;
                // Replacing the identity builds a new specification and a fresh GroupConfig for
                // the new instrument type, so group settings made before this assignment are
                // discarded.
                InstSpec = new Specifications.ClsInstrumentSpecification(_Identity.PMType);
                GroupConfig = new ClsGroupConfig(Identity.PMType);
                // The results table is rebuilt only when the identity lists fitted channels; with
                // none, ResultsDict keeps whatever channels it already held, which is none for a
                // new object.
                if (Identity.FittedChannels.Count > 0)
                {
                    ResultsDict.Clear();
                    foreach (InstChNum ch in Identity.FittedChannels.Keys)
                    {
                        // One result container per fitted channel; the sorted dictionary fixes the
                        // channel order that ExtractResults relies on when it walks the reading
                        // string.
                        ResultsDict.Add(ch, new ClsMeasResults());
                    }
                }
			}
		}

        /// <summary>
		/// Triggered if the ranging was changed
		/// </summary>
		public event EventHandler AmpsRangeChangedEvent;

        /// <summary>
        /// Counts consecutive failed queries in QueryString and is reset to zero by any successful
        /// query.
        /// </summary>
        private int QueryRetries = 0;
        /// <summary>
        /// Poll's iteration counter; the virtual branch of QueryString also reads it to decide when
        /// the simulated instrument reports data ready.
        /// </summary>
        protected int PollRetries = 0;


		/// <summary>
		/// Commands queued by WriteCommand for CommandWorker to send in arrival order; a concurrent
		/// queue because callers enqueue from any thread while the worker dequeues.
		/// </summary>
		private ConcurrentQueue<ClsInstCommand> WriteQueue = new ConcurrentQueue<ClsInstCommand>();	
		/// <summary>
		/// Serialises use of ComLink across the command, config and measurement workers and the
		/// range-up step in MeasurementWorker_RunWorkerCompleted. A Mutex must be released on the
		/// thread that acquired it, so each user waits and releases within the same method.
		/// </summary>
		private Mutex PortBusy = new Mutex();		

		/// <summary>
		/// Triggered when a new result is available.
		/// </summary>
		public event EventHandler NewDataAvailableEvent;
		/// <summary>
		/// Triggered when configuration is changed on the instrument.
		/// </summary>
		public event EventHandler ConfigCompleteEvent;
		/// <summary>
		/// Triggered when a communication error has occured.
		/// </summary>
		public event EventHandler CommErrorEvent;

		/// <summary>
		/// The last reported communication error status.
		/// </summary>
		public CommStatus LastCommStatus { get; private set; }
        /// <summary>
        /// The last reported measurement error status.
        /// </summary>
        public MeasStatus LastMeasStatus { get; protected internal set; }

        /// <summary>
        /// Sample averaging value.
        /// A measurement is the average of AverageSampleSize samples.
        /// </summary>
        public int AverageSampleSize { get; set; }

        /// <summary>
        /// Per-channel results, iterated in ascending channel order. ProcessResults and
        /// PrepareResults index it directly by channel number, so every channel a group names must
        /// have an entry here or those methods throw.
        /// </summary>
        internal SortedDictionary<InstChNum, ClsMeasResults> ResultsDict 
            = new SortedDictionary<InstChNum,ClsMeasResults>();

        /// <summary>
        /// Per-group sum results keyed by group number; PrepareResults clears it and ProcessResults
        /// adds entries on demand for groups with sums enabled.
        /// </summary>
        internal SortedDictionary<int, ClsMeasResults> SumResultsDict
            = new SortedDictionary<int, ClsMeasResults>();

        /// <summary>
        /// When true, WriteCmdDirect sends each command with Query so a reply is read back and
        /// discarded; Connect sets it only for a PA4000 on TCP/IP and clears it on every other
        /// connection.
        /// </summary>
        protected bool ReadAfterWrite;
		/// <summary>
		/// Session timeout in milliseconds, the unit VISA's Timeout uses; GetReadings multiplies it
		/// by the channel count on multi-channel serial links.
		/// </summary>
		private int _ComTimout=4000;
		/// <summary>
		/// The communications timeout value.
		/// </summary>
		internal int ComTimout { get{return _ComTimout;} set{_ComTimout = value;}}
		/// <summary>
		/// Milliseconds slept after each command in WriteCmdDirect when the caller passes no delay
		/// of its own.
		/// </summary>
		private int _CommandDelay = 600;
		/// <summary>
		/// The Delay between sending individual commands.
		/// </summary>
		internal int  CommandDelay { get{return _CommandDelay;} set{_CommandDelay = value;}}

		/// <summary>
		/// The current measurement string received from the instrument
		/// </summary>
		public string MeasResults { get; protected internal set; }		
		/// <summary>
		/// The GroupConfig to be applied on instrument configuration.
		/// </summary>
		public ClsGroupConfig GroupConfig;
		/// <summary>
		/// Copy of the last configuration uploaded without error; null before the first upload and
		/// after a forced PostConfig.
		/// </summary>
		private ClsGroupConfig LastGroupConfig;

		/// <summary>
		/// The fraction of the range peak below which results are blanked.
		/// </summary>
		internal double ResultBlankingFraction { get; set; }


		/// <summary>
		/// ConfigWorker_DoWork uploads only when this is true. Equals is called on GroupConfig, so
		/// GroupConfig must be non-null whenever this is read.
		/// </summary>
		public bool UploadNeeded
		{
			get
			{
				return ! GroupConfig.Equals(LastGroupConfig);
			}
		}


        /// <summary>
        /// Sets up the next highest current range.
        /// </summary>
        /// <returns>true if a higher range was available</returns>
        protected virtual bool CurrentRangeUp(int GrpNum)
        {
            // The upper bound is the last index of the current table for the group's shunt; with
            // four entries, a CurrentRange of 3 returns false and nothing is sent.
            ClsGroup Group = GroupConfig.GroupDict[GrpNum];
            if (Group.CurrentRange >= AmpRanges[(int)Group.ShuntType].Count() - 1 )
            {
                return false;
            }
            // On a virtual instrument the index is left unchanged yet true is still returned, so
            // callers treat the step as taken.
            if (!Identity.IsVirtual)
            {
                Group.CurrentRange += 1;
                // The index is bumped before the command is built, so the FIX command carries the
                // RangeNo of the new table entry rather than the index itself.
                WriteCmdDirect(string.Format(":RNG:AMP:FIX {0}", CurrentAmpsRangeNo(Group)));
            }
            return true;
        }

		/// <summary>
		/// The Voltage range table available.
		/// </summary>
		public ClsRange[] VoltRanges;

        /// <summary>
        /// Scaled peak of a voltage range. A range argument of 0 means use the group's own
        /// VoltageRange; any other value indexes the table directly. For example, a table peak of
        /// 100 with VoltageScaling 10 gives 1000.
        /// </summary>
        protected double VoltsRangePeak(ClsGroup Group, int range = 0)
        {
            if (range == 0)
            {
                return (VoltRanges[Group.VoltageRange].PeakValue * Group.VoltageScaling);
            }
            else
            {
                return (VoltRanges[range].PeakValue * Group.VoltageScaling);
            }
        }
        /// <summary>
        /// Same rule for current: 0 means the group's CurrentRange, and the row comes from the
        /// group's shunt type, so the result depends on both shunt and scaling.
        /// </summary>
        protected double AmpsRangePeak(ClsGroup Group, int range = 0)
        {
            if (range == 0)
            {
                return (AmpRanges[(int)Group.ShuntType][Group.CurrentRange].PeakValue * Group.CurrentScaling);
            }
            else
            {
                return (AmpRanges[(int)Group.ShuntType][range].PeakValue * Group.CurrentScaling);
            }
        }

        /// <summary>
        /// Threshold handed to PrepareResults for zero blanking. Under auto ranging the limit
        /// follows range index 1 instead of the range in use; a range-1 peak of 10 V, scaling 1 and
        /// the default fraction 0.05 give 0.5 V.
        /// </summary>
        protected double VoltsBlankingLimit(ClsGroup Group)
        {
            double Value;
            if (Group.VoltsRangeIsAuto) Value = VoltsRangePeak(Group, 1) * ResultBlankingFraction;
            else Value = VoltsRangePeak(Group, 0) * ResultBlankingFraction;

            return Value;
        }
        /// <summary>
        /// Current counterpart of VoltsBlankingLimit, using the shunt row; a fixed range with a 5 A
        /// peak and scaling 2 gives 10 × 0.05 = 0.5 A.
        /// </summary>
        protected double AmpsBlankingLimit(ClsGroup Group)
        {
            double Value;
            if (Group.AmpsRangeIsAuto) Value = AmpsRangePeak(Group, 1) * ResultBlankingFraction;
            else Value = AmpsRangePeak(Group, 0) * ResultBlankingFraction;

            return Value;
        }
        /// <summary>
        /// The current range table for various shunts (including external and no shunt)  as follows:
        /// 0 - 20Arms shunt
        /// 1 - 1Arms shunt
        /// 2 - 5Arms shunt
        /// 3 - External Shunt
        /// 4 - None (external sensor)
        /// 5 - PA4K external shunt
        /// NOTE: Not all PM models will contain all ranges in the table.
        /// </summary>
		public ClsRange[][] AmpRanges;        
        /// <summary>
        /// The shunt parameters available
        /// Model spec dependant
        /// </summary>
        public ClsParam<Shunt>[] Shunts;
        /// <summary>
        /// The Instrument Operating modes available
        /// Model spec dependant
        /// </summary>
        public ClsParam<Mode>[] Modes;
        /// <summary>
        /// The Frequency Sources available
        /// Model spec dependant
        /// </summary>
        public ClsParam<FreqSource>[] FreqSources;
        /// <summary>
        /// The Frequency measurement ranges available
        /// Model spec dependant
        /// </summary>
        public ClsParam<FreqRange>[] FreqRanges;
        /// <summary>
        /// The filter types available
        /// Model spec dependant
        /// </summary>
        public ClsParam<Filter>[] Filters;
        /// <summary>
        /// The Instrument Wiring options available
        /// Model spec dependant
        /// </summary>
        public ClsParam<Wiring>[] WiringOptions;
		
		/// <summary>
		/// Disposes of the Visa Communications Session and cleans up its resources.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing) 
		{ 			
			// Only the managed path closes the session; a false argument does nothing here.
			if (disposing) 
				Disconnect();
		}

		/// <summary>
		/// Initialises the Instrument Link and sets up the Background Workers.
		/// </summary>
		/// <param name="ident">Idenity info of the type to be measured</param>
		public ClsInstLink(ClsPMIdentity ident)
		{
            // Invariant culture makes numbers formatted into commands, such as the scaling values,
            // and parsed from replies use a period as the decimal separator. It only affects the
            // constructing thread, which is why each DoWork handler sets it again on its own
            // thread.
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		    
            // Assigned before anything else because its setter builds InstSpec, GroupConfig and
            // ResultsDict, which the rest of the class indexes.
            Identity = ident;

			MeasurementWorker = new BackgroundWorker();
			ConfigWorker = new BackgroundWorker();
            CommandWorker = new BackgroundWorker();
            
            // Only the measurement and config workers get completion handlers; CommandWorker
            // reports its own outcome through ReportCommError at the end of its DoWork.
            CommandWorker.DoWork +=
                new System.ComponentModel.DoWorkEventHandler(CommandWorker_DoWork);
            ConfigWorker.DoWork +=
                new System.ComponentModel.DoWorkEventHandler(ConfigWorker_DoWork);
			MeasurementWorker.DoWork +=
				new System.ComponentModel.DoWorkEventHandler(MeasurementWorker_DoWork);
			
			ConfigWorker.ProgressChanged +=
                new ProgressChangedEventHandler(ConfigWorker_ProgressChanged);
			
			ConfigWorker.RunWorkerCompleted +=
				new System.ComponentModel.RunWorkerCompletedEventHandler(ConfigWorker_RunWorkerCompleted);				
			MeasurementWorker.RunWorkerCompleted +=
				new System.ComponentModel.RunWorkerCompletedEventHandler(MeasurementWorker_RunWorkerCompleted);				

			// WorkerSupportsCancellation must be true for the CancelAsync call in
			// CancelConfiguration to be accepted; CommandWorker sets neither flag.
			MeasurementWorker.WorkerReportsProgress = true;
			MeasurementWorker.WorkerSupportsCancellation = true;
			ConfigWorker.WorkerReportsProgress = true;
			ConfigWorker.WorkerSupportsCancellation = true;						
			
			LastCommStatus = CommStatus.OK;			
			LastMeasStatus = MeasStatus.OK;
			// Results below 5% of the relevant range peak are blanked by default; see
			// VoltsBlankingLimit and AmpsBlankingLimit for how the peak is chosen.
			ResultBlankingFraction = 0.05;

			fConfigProgress = fProgressPerCommand = 0;
		}
		

		/// <summary>
		/// Gets one of the measured standard results.
		/// </summary>
		/// <param name="measType">The measurement that is required</param>
		/// <param name="channel">the Instrument Channel to measure from</param>
		/// <param name="type">The calculation type requited mean or minimum</param>
		/// <returns>The measurement</returns>
		public virtual double GetStdResult(MeasurementType measType, InstChNum channel, ResType type = ResType.NOMINAL)
		{
            // A missing channel and a NaN result both come back as 0, so callers cannot tell an
            // absent reading from a true zero; GetSumResult returns NaN instead.
            double result = 0;
            if (ResultsDict.ContainsKey(channel))
            {
                result = ResultsDict[channel].GetStdResult(measType, type);
                if (double.IsNaN(result)) result = 0;
            }
			return result;
		}

        /// <summary>
        /// Gets one of the measured standard Uncertainty values based on the results.
        /// </summary>
        /// <param name="measType">The result required</param>
        /// <param name="channel">The instrument Channel to measure from</param>
        /// <param name="type">The calculation type required</param>
        /// <returns>The uncertainty value</returns>
        public virtual double GetStdUncertainty(MeasurementType measType, InstChNum channel, ResType type = ResType.NOMINAL)
        {
            ClsResult Result = null;
            // Both the channel and the measurement must be present; otherwise the uncertainty is
            // reported as 0 before any range lookup happens.
            if (ResultsDict.ContainsKey(channel) && ResultsDict[channel].MeasResultsDict.ContainsKey(measType))
            {
                Result = ResultsDict[channel].MeasResultsDict[measType];
            }
            if (Result == null)
            {
                return 0;
            }
            ClsGroup group = GroupConfig.GetGroupWithChannel(channel);
            double vrms = ResultsDict[channel].GetStdResult(MeasurementType.Vrms, type);
            double arms = ResultsDict[channel].GetStdResult(MeasurementType.Arms, type);
            double val = ResultsDict[channel].GetStdResult(measType, type);
            // Frequency and power factor are read without passing the type argument, so they use
            // ClsMeasResults' default and not the caller's type.
            double freq = ResultsDict[channel].GetStdResult(MeasurementType.Freq);
            double pf = ResultsDict[channel].GetStdResult(MeasurementType.PF);
            bool ablank = Result.MeasInfo.IsAmpsBlanked;
            bool vblank = Result.MeasInfo.IsVoltsBlanked;
            // The range peaks given to the specification follow the live range. The current range
            // comes from the group (or from the simulated peak when virtual). The voltage range is
            // searched from the measured Vrms: 230 V against table peaks 100 and 300 with scaling
            // 1 picks the 300 entry.
            double ar = AmpsRangePeak(group, CurrentAmpsRange(group));
            double vr = VoltsRangePeak(group, CurrentVoltageRange(group, vrms));
            return InstSpec.GetMeasUncertainty(measType, val, vrms, arms, group, pf, freq, vr, ar);
        }

        /// <summary>
        /// Gets one of the measured standard SUM results.
        /// </summary>
        /// <param name="measType">The measurement that is required</param>
        /// <param name="group">the Instrument group to measure from</param>
        /// <param name="type">The calculation type required mean or minimum</param>
        /// <returns></returns>
        public virtual double GetSumResult(MeasurementType measType, int nGroup, ResType type = ResType.NOMINAL)
        {
            // NaN means the group has no sum entry, either because sums are off for it or because
            // no ProcessResults has run since PrepareResults cleared the table.
            double result = double.NaN;
            if (SumResultsDict.ContainsKey(nGroup))
            {
                result = SumResultsDict[nGroup].GetStdResult(measType, type);
            }
            return result;
        }
		/// <summary>
		/// Gets the measured harmonics result as a key/value pair representing the samples
		/// </summary>
		/// <param name="measType">The measurement to get the harmonic for</param>
		/// <param name="channel">The instrument channel to get results from</param>
		/// <returns>The Harmonics result dictionary</returns>
        public Dictionary<int, ClsHarmBaseResult> GetHarmonicResult(MeasurementType measType, InstChNum channel)
		{
            Dictionary<int, ClsHarmBaseResult> result = null;
            if (ResultsDict.ContainsKey(channel))
            {
                result = ResultsDict[channel].GetHarmResults(measType);
                // An empty harmonic dictionary is turned into null, so callers need only one check
                // for no harmonics.
                if (result != null && result.Count == 0) result = null;
            }
			return result;
		}

        /// <summary>
        /// Returns the Harmonic waveform composed of measured values.
        /// </summary>
        /// <param name="measType"></param>
        /// <param name="dc">The DC component</param>
        /// <param name="channel"></param>
        /// <returns></returns>
        public float[] GetHarmonicWaveform(MeasurementType measType, double dc, InstChNum channel)
        {
            // Null when the channel is not in ResultsDict; otherwise the channel builds the
            // waveform from its stored harmonics and the given DC level.
            float[] result = null;
            if (ResultsDict.ContainsKey(channel))
            {
                result = ResultsDict[channel].GetHarmonicWaveform(measType, dc);
            }
            return result;
        }
        /// <summary>
        /// Polls the instrument until the data ready flag is set or the max number of poll retries
        /// is reached.  Potential statuses from the poll results are also determined here.
        /// </summary>
        /// <param name="nMaxPollTries">The max number of poll retries</param>
        /// <returns>The Status found from the instrument</returns>
        protected virtual MeasStatus Poll(int nMaxPollTries)
        {
            string response = "";
            int STATUS = 0;
            MeasStatus result = MeasStatus.OK;
            PollRetries = 0;
            // Loops until the status word has the DVL or NDV bit set, or the retry budget runs
            // out. Because of the post-increment, PollRetries ends at nMaxPollTries + 1 only when
            // the budget is exhausted: with 30 tries and no ready bit, the 31st check fails at 31,
            // which the test after the loop turns into POLL_TIMEOUT.
            while (((STATUS & (int)(PM1DataStatus.DVL | PM1DataStatus.NDV)) == 0) && (PollRetries++ < nMaxPollTries))
            {
                try
                {
                    // 50 ms between status queries, so the 30 tries used by GetReadings wait at
                    // least about 1.5 s in total before timing out.
                    Thread.Sleep(50);
                    response = QueryString(":DSR?");
                    // int.TryParse writes 0 when it fails, so a null or non-numeric reply leaves
                    // STATUS at 0 and the loop keeps waiting.
                    STATUS = 0;
                    int.TryParse(response, out STATUS);
                    // Overrange is taken from each reply, and a later overrange overwrites an
                    // earlier one; a reply with no overrange bits does not clear a status already
                    // set.
                    if ((STATUS & (int)PM1DataStatus.OVA) > 0)
                    {
                        if ((STATUS & (int)PM1DataStatus.OVV) > 0)
                        {
                            result = MeasStatus.VOLTANDAMP_OVR;
                        }
                        else
                        {
                            result = MeasStatus.CURRENT_OVR;
                        }
                    }
                    else if ((STATUS & (int)PM1DataStatus.OVV) > 0)
                    {
                        result = MeasStatus.VOLTAGE_OVR;
                    }
                }
                catch (Exception ex)
                {
                    Logger.ClsLogger.Error("Poll Error", "1", ex.Message,
                        Logger.ClsLogger.Levels.DEBUG);

                    result = MeasStatus.COM_ERROR;
                    ReportCommError(CommStatus.POLL_ERROR);
                    // Any query exception stops polling at once with COM_ERROR, and CommErrorEvent
                    // is raised on the polling worker thread.
                    break;
                }
            }
            if (PollRetries > nMaxPollTries) result = MeasStatus.POLL_TIMEOUT;
            return result;
        }

        /// <summary>
        /// Cancels the configuration of the instrument.
        /// </summary>
        public void CancelConfiguration()
        {
            // CancelAsync only raises CancellationPending. WriteCmdDirect checks that flag and
            // stops sending, and ConfigWorker_DoWork then marks the run cancelled. IsCancelled is
            // set even when no configuration is running, so the next PostConfig does nothing.
            if (ConfigWorker.IsBusy) ConfigWorker.CancelAsync();
            IsCancelled = true;
        }

        /// <summary>
        /// Consumed and cleared by the next PostConfig call, which then returns without
        /// configuring.
        /// </summary>
        public bool IsCancelled;

		/// <summary>
		/// Created and wired in the constructor; their completion handlers run on the
		/// synchronisation context that was current when RunWorkerAsync was called.
		/// </summary>
		protected internal BackgroundWorker MeasurementWorker;
        protected internal BackgroundWorker ConfigWorker;
        protected internal BackgroundWorker CommandWorker;

        protected internal virtual void MeasurementWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                // Holds PortBusy for the whole poll-and-read, so a configuration upload or queued
                // command cannot interleave with the query sequence.
                PortBusy.WaitOne();
                
                // The returned CommStatus is passed to RunWorkerCompleted, which also acts on
                // LastMeasStatus.
                e.Result = GetReadings();
            }
            catch (Exception ex)
            {
                 // Exceptions are logged and not rethrown, so e.Error stays null and e.Result
                 // keeps its default value.
                 Logger.ClsLogger.Error("MeasurementWorker_DoWork", "2", ex.Message, 
                    Logger.ClsLogger.Levels.DEBUG);
            }
            // Released outside the try so the mutex is freed after both a successful read and a
            // logged failure.
            PortBusy.ReleaseMutex();

        }

        /// <summary>
        /// Derives quantities the instrument does not send: per-harmonic power, THD and distortion
        /// factors for each channel, then group sums. It runs after every parse in ExtractResults,
        /// real or virtual, and any exception is logged and rethrown to that caller.
        /// </summary>
        protected void ProcessResults()
        {
            try
            {
                ClsMeasResults SumResults;
                double SumVrms, SumVf, SumWatts, SumWf, SumVarf;
                double varhar, varharf;

                foreach (var Groups in GroupConfig.GroupDict)
                {
                    int nGroup = Groups.Key;
                    ClsGroup Group = Groups.Value;

                    ClsMeasResults MeasResults = null;
                    // Channel numbers are walked as a contiguous range from the group's first to
                    // its last channel, and each one must be present in ResultsDict.
                    for (InstChNum ch = Group.FirstChanNumInGroup; ch <= Group.LastChanNumInGroup; ch++)
                    {
                        MeasResults = ResultsDict[ch];

                        bool WHarm = MeasResults.ResultEnabled(MeasurementType.WHarm);
                        bool VHarm = MeasResults.ResultEnabled(MeasurementType.VHarm);
                        bool AHarm = MeasResults.ResultEnabled(MeasurementType.AHarm);
                        
                        // Harmonic power is rebuilt only when watts, volts and amps harmonics are
                        // all enabled. Each order's magnitude is the amps magnitude times the
                        // volts magnitude, and its angle is the amps phase minus the volts phase:
                        // 2 A at 30° and 230 V at 10° give 460 at 20°.
                        if (WHarm && VHarm && AHarm)
                        {
                            ClsHarmRes PHarmonics = MeasResults.GetHarmResult(MeasurementType.WHarm);
                            ClsHarmRes VHarmonics = MeasResults.GetHarmResult(MeasurementType.VHarm);
                            ClsHarmRes AHarmonics = MeasResults.GetHarmResult(MeasurementType.AHarm);

                            // continue skips the rest of this channel's work, including THD and
                            // distortion factors, not just the power harmonics.
                            if (PHarmonics == null || VHarmonics == null || AHarmonics == null) continue;

                            var VConfig = (ClsHarmMeasurement)(Group.MeasConfig[MeasurementType.AHarm]);
                            var AConfig = (ClsHarmMeasurement)(Group.MeasConfig[MeasurementType.VHarm]);
                            var PConfig = (ClsHarmMeasurement)(Group.MeasConfig[MeasurementType.WHarm]);
                            int Step = 1;
                            // Any positive sequence setting steps through orders 1, 3, 5 and so
                            // on; zero steps through every order up to Range.
                            if (PConfig.Seq > 0) Step = 2;
                            int Range = PConfig.Range;
                            try
                            {
                                for (int i = 1; i <= Range; i += Step)
                                {
                                    double Mag = AHarmonics.GetMag(i) * VHarmonics.GetMag(i);
                                    double Angle = AHarmonics.GetDeg(i) - VHarmonics.GetDeg(i);
                                    PHarmonics.Update(i, Mag, Angle);
                                }
                            }
                            catch (Exception) { }
                        }
                        bool Vthd = MeasResults.ResultEnabled(MeasurementType.Vthd);
                        bool Athd = MeasResults.ResultEnabled(MeasurementType.Athd);
                        bool Vrms = MeasResults.ResultEnabled(MeasurementType.Vrms);
                        bool Arms = MeasResults.ResultEnabled(MeasurementType.Arms);
                        bool Vdc = MeasResults.ResultEnabled(MeasurementType.Vdc);
                        bool Adc = MeasResults.ResultEnabled(MeasurementType.Adc);
                        double RMS_Ref;

                        // THD is the root-sum-square of the orders above the fundamental, plus the
                        // DC term when DCIncluded is set and Vdc is enabled, divided by the
                        // reference (the fundamental when Ref is 0, otherwise Vrms), in percent.
                        // For example: odd orders only, Range 5, a 100 V fundamental, a 10 V 3rd,
                        // a 5 V 5th and no DC give sqrt(100 + 25) = 11.18, so 11.18%.
                        if (Vthd && VHarm)
                        {
                            ClsTHDMeasurement VConfig = (ClsTHDMeasurement)(Group.MeasConfig[MeasurementType.Vthd]);
                            int Step = 1;
                            if (VConfig.Seq > 0) Step = 2;
                            bool UseDC = VConfig.DCIncluded > 0;
                            int Range = VConfig.Range;
                            int Ref = VConfig.Ref;                                        
                            double DC = 0;
                
                            if (UseDC && Vdc)
                            {                      
                                double DCComponent = MeasResults.GetStdResult(MeasurementType.Vdc);
                                DC += DCComponent * DCComponent;
                            }
                            
                            ClsHarmRes Harmonics = MeasResults.GetHarmResult(MeasurementType.VHarm);                                        
                            // Starts at 1 + Step so the fundamental is never in the numerator: at
                            // order 2 when every order is used, and at order 3 when only odd
                            // orders are used.
                            for (int i = 1 + Step; i <= Range; i += Step)
                            {
                                double Mag = Harmonics.GetMag(i);
                                DC += Mag * Mag;                            
                            }
                            if (Ref == 0)
                            {                            
                                RMS_Ref = Harmonics.GetMag(1);
                            }
                            else
                            {
                                RMS_Ref = MeasResults.GetStdResult(MeasurementType.Vrms);
                            }                                   
                            // Floating-point division, so a zero reference yields an infinite or
                            // NaN THD rather than an exception.
                            double THD = (Math.Sqrt(DC) / RMS_Ref) * 100;                        
                            MeasResults.StoreStdResult(MeasurementType.Vthd, THD);                    
                        }

                        // Current THD mirrors the voltage calculation, using Adc, AHarm and Arms.
                        if (Athd && AHarm)
                        {
                            ClsTHDMeasurement AConfig = (ClsTHDMeasurement)(Group.MeasConfig[MeasurementType.Athd]);
                            int Step = 1;
                            if (AConfig.Seq > 0) Step = 2;
                            bool UseDC = AConfig.DCIncluded > 0;
                            int Range = AConfig.Range;
                            int Ref = AConfig.Ref;                                        
                            double DC = 0;
                            
                            if (UseDC && Adc)
                            {                           
                                double DCComponent = MeasResults.GetStdResult(MeasurementType.Adc);
                                DC += DCComponent * DCComponent;
                            }
                            
                            ClsHarmRes Harmonics = MeasResults.GetHarmResult(MeasurementType.AHarm);                                        
                            for (int i = 1 + Step; i <= Range; i += Step)
                            {
                                double Mag = Harmonics.GetMag(i);
                                DC += Mag * Mag;                            
                            }
                            
                            if (Ref == 0)
                            {                            
                                RMS_Ref = Harmonics.GetMag(1);
                            }
                            else
                            {
                                RMS_Ref = MeasResults.GetStdResult(MeasurementType.Arms);
                            }
                           
                            double THD = (Math.Sqrt(DC) / RMS_Ref) * 100;                            
                            MeasResults.StoreStdResult(MeasurementType.Athd, THD);
                        }

                        bool Vdf = MeasResults.ResultEnabled(MeasurementType.Vdf);
                        bool Adf = MeasResults.ResultEnabled(MeasurementType.Adf);

                        // Distortion factor is sqrt(|total² − fundamental²|) divided by the chosen
                        // reference, in percent. With Arms 101 A, a 100 A fundamental and Ref 0,
                        // this gives sqrt(201) = 14.18, so 14.18%.
                        if (Adf && AHarm)
                        {
                            ClsDisMeasurement AConfig = (ClsDisMeasurement)(Group.MeasConfig[MeasurementType.Adf]);
                            ClsHarmRes Harmonics = MeasResults.GetHarmResult(MeasurementType.AHarm);
                            double ArmsAll = MeasResults.GetStdResult(MeasurementType.Arms);
                            double Arms1st = Harmonics.GetMag(1);
                            int Ref = AConfig.Ref;
                            double ADFFactor;
                            if (Ref == 0)
                            {
                                ADFFactor = Arms1st;
                            }
                            else
                            {
                                ADFFactor = ArmsAll;
                            }

                            // Abs keeps a fundamental slightly larger than the total RMS from
                            // producing the square root of a negative number.
                            double ADF = (Math.Sqrt(Math.Abs((ArmsAll * ArmsAll) - (Arms1st * Arms1st))) / ADFFactor * 100);

                            MeasResults.StoreStdResult(MeasurementType.Adf, ADF);
                        }

                        // Voltage distortion factor mirrors the current one, using Vrms and the
                        // VHarm fundamental.
                        if (Vdf && VHarm)
                        {
                            ClsDisMeasurement VConfig = (ClsDisMeasurement)(Group.MeasConfig[MeasurementType.Vdf]);
                            ClsHarmRes Harmonics = MeasResults.GetHarmResult(MeasurementType.VHarm);
                            double VrmsAll = MeasResults.GetStdResult(MeasurementType.Vrms);
                            double Vrms1st = Harmonics.GetMag(1);
                            int Ref = VConfig.Ref;
                            double VDFFactor;
                            if (Ref == 0)
                            {
                                VDFFactor = Vrms1st;
                            }
                            else
                            {
                                VDFFactor = VrmsAll;
                            }

                            double VDF = (Math.Sqrt(Math.Abs((VrmsAll * VrmsAll) - (Vrms1st * Vrms1st))) / VDFFactor * 100);

                            MeasResults.StoreStdResult(MeasurementType.Vdf, VDF);
                        }

                    }

                    // Only groups flagged with SumResultsEnabled go on to the sum calculation; for
                    // the others, the rest of the loop body is skipped.
                    if (!Group.SumResultsEnabled) continue;

                    // The group's sum container is created on first use after PrepareResults has
                    // cleared the dictionary.
                    if (!SumResultsDict.ContainsKey(nGroup))
                    {
                        SumResultsDict.Add(nGroup, new ClsMeasResults());
                    }
                    
                    SumResults = SumResultsDict[nGroup];

                    SumVrms = SumVf = SumWatts = SumWf = SumVarf = 0;
                    // Plain arithmetic sums over every channel in the group, counted from the
                    // group's first channel number.
                    for (int nChan = 0; nChan < Group.NumChansInGroup; nChan++)
                    {
                        SumVrms += ResultsDict[Group.FirstChanNumInGroup + nChan].GetStdResult(MeasurementType.Vrms);
                        SumVf += ResultsDict[Group.FirstChanNumInGroup + nChan].GetStdResult(MeasurementType.Vf);
                        SumWatts += ResultsDict[Group.FirstChanNumInGroup + nChan].GetStdResult(MeasurementType.Watts);
                        SumWf += ResultsDict[Group.FirstChanNumInGroup + nChan].GetStdResult(MeasurementType.Wf);
                        SumVarf += ResultsDict[Group.FirstChanNumInGroup + nChan].GetStdResult(MeasurementType.VArf);
                    }
                    // temp and additionalVar are the vector magnitudes sqrt(VAr² + VArf²) of the
                    // group's first and second channels. These reads require the group's first
                    // channel plus one to exist in ResultsDict.
                    var HVAR1 = ResultsDict[Group.FirstChanNumInGroup].GetStdResult(MeasurementType.VAr);
                    var HVARF1 = ResultsDict[Group.FirstChanNumInGroup].GetStdResult(MeasurementType.VArf);

                    var temp = Math.Sqrt((HVAR1 * HVAR1) + (HVARF1 * HVARF1));
                    HVAR1 = ResultsDict[Group.FirstChanNumInGroup + 1].GetStdResult(MeasurementType.VAr);
                    HVARF1 = ResultsDict[Group.FirstChanNumInGroup + 1].GetStdResult(MeasurementType.VArf);
                    var additionalVar = Math.Sqrt((HVAR1 * HVAR1) + (HVARF1 * HVARF1));

                    varhar = 0;
                    var phaseToPhaseFactor = 1.0;
                    var additionalVolts = 1.0;
                    var phaseToNeutralFactor = 1.0;
                    // Wiring picks the factors. 3P3W halves the summed voltage, multiplies the
                    // squared reactive term by sqrt(1.5) ≈ 1.2247 and uses 0.57735… for current.
                    // 3P4W uses 0.57735… for both voltage and current and adds the third channel's
                    // reactive magnitude. Any other wiring leaves every factor at 1 and varhar at
                    // 0.
                    switch (Group.WiringType)
                    {
                        case Wiring._3P3W:
                            phaseToPhaseFactor = 0.5;
                            additionalVolts = Math.Sqrt(1.5);
                            phaseToNeutralFactor = 0.5773502050459253;
                            break;
                        case Wiring._3P4W:
                            phaseToPhaseFactor = 0.5773502050459253;
                            phaseToNeutralFactor = 0.5773502050459253;
                            HVAR1 = ResultsDict[Group.FirstChanNumInGroup + 2].GetStdResult(MeasurementType.VAr);
                            HVARF1 = ResultsDict[Group.FirstChanNumInGroup + 2].GetStdResult(MeasurementType.VArf);
                            varhar = Math.Sqrt((HVAR1 * HVAR1) + (HVARF1 * HVARF1));
                            break;
                        default:
                            break;

                    }
                    // varharf = sqrt(SumVarf² + additionalVolts × (temp + additionalVar +
                    // varhar)²), and VA = sqrt(SumWatts² + varharf²). With all factors 1, SumWatts
                    // 300, SumVarf 0 and channel magnitudes 40 and 0, varharf is 40 and VA =
                    // sqrt(90000 + 1600) ≈ 302.65.
                    var sqrdMsum = (temp + additionalVar + varhar) * (temp + additionalVar + varhar);
                    varharf = Math.Sqrt((SumVarf * SumVarf) + (additionalVolts * sqrdMsum));
                    var VA = Math.Sqrt((SumWatts * SumWatts) + (varharf * varharf));
                    // The fundamental apparent power uses only the summed fundamental active and
                    // reactive power, with no wiring factor.
                    var VAf = Math.Sqrt((SumWf * SumWf) + (SumVarf * SumVarf));
                    // The template is the result list of the group's last channel, because
                    // MeasResults is left over from the channel loop. A sum entry is therefore
                    // made only for types that are enabled, not computed, and summable on that
                    // channel.
                    foreach (var pair in MeasResults.MeasResultsDict)
                    {
                        if (pair.Value.MeasInfo.IsEnabled == false
                         || pair.Value.MeasInfo.IsComputed
                         || SumMeasType(pair.Key) == false)
                            continue;

                        // New sum entries are built from the channel's MeasInfo, and the new entry
                        // then has its amps and volts blanking flags cleared.
                        if (SumResults.MeasResultsDict.ContainsKey(pair.Key) == false)
                        {
                            ClsResult countResult = new ClsResult(pair.Value.MeasInfo);
                            countResult.MeasInfo.BlanksAmps = false;
                            countResult.MeasInfo.BlanksVolts = false;
                            SumResults.MeasResultsDict.Add(pair.Key, countResult);
                        }

                        ClsResult result = SumResults.MeasResultsDict[pair.Key];
                        switch (pair.Key)
                        {
                            // Summed voltages are scaled by phaseToPhaseFactor; for 3P4W, 690 V
                            // summed becomes 690 × 0.57735 ≈ 398.4 V.
                            case MeasurementType.Vrms: result.Value = SumVrms  * phaseToPhaseFactor; break;
                            case MeasurementType.Vf: result.Value = SumVf  * phaseToPhaseFactor; break;
                            case MeasurementType.Watts: result.Value = SumWatts; break;
                            case MeasurementType.Wf: result.Value = SumWf; break;
                            case MeasurementType.VArf: result.Value = SumVarf; break; 

                            // Sum current is VA divided by the scaled voltage, times
                            // phaseToNeutralFactor; a zero voltage sum yields 0 instead of a
                            // division.
                            case MeasurementType.Arms:
                                if (SumVrms == 0)
                                    result.Value = 0;
                                else
                                result.Value = VA / (SumVrms * phaseToPhaseFactor) * phaseToNeutralFactor;
                                break;
							
                            case MeasurementType.Af: 
                                if (SumVf == 0)
                                    result.Value = 0;
                                else
                                    result.Value = VAf / (SumVf * phaseToPhaseFactor) * phaseToNeutralFactor; 
                                break;


                            case MeasurementType.VA: result.Value = VA; break;
                            case MeasurementType.VAf: result.Value = VAf; break;
                            case MeasurementType.VAr: result.Value = varharf; break;

                            // PF and PFf report 0 for zero apparent power. With SumWatts 300 and
                            // VA 302.65, PF ≈ 0.991.
                            case MeasurementType.PF: 
                                if (VA == 0)
                                    result.Value = 0;
                                else
                                    result.Value = SumWatts / VA; 
                                break;
                            case MeasurementType.PFf: 
                                if (VAf == 0)
                                    result.Value = 0;
                                else
                                    result.Value = SumWf / VAf; 
                                break;

                            case MeasurementType.Freq: break;

                            default: result.Value = double.NaN; break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ClsLogger.Error("ProcessResults", "1", ex.Message, Logger.ClsLogger.Levels.DEBUG);
                throw;
            }
        }
        /// <summary>
        /// Lists the twelve types that ProcessResults writes into group sums; every other type is
        /// skipped when sum entries are built.
        /// </summary>
        private bool SumMeasType(MeasurementType Meas)
        {
            bool is_ok = false;
            switch (Meas)
            {
                case MeasurementType.Vrms:
                case MeasurementType.Arms:
                case MeasurementType.Watts:
                case MeasurementType.VA:
                case MeasurementType.VAr:
                case MeasurementType.PF:
                case MeasurementType.Vf:
                case MeasurementType.Af:
                case MeasurementType.Wf:
                case MeasurementType.VAf:
                case MeasurementType.VArf:
                case MeasurementType.PFf:
                    is_ok = true; break;
                default: break;
            }

            return is_ok;
        }

		/// <summary>
		/// Parses the reading reply by position. Fields are consumed in ResultsDict channel order
		/// and, within each channel, in MeasResultsDict order, skipping disabled and computed
		/// entries, so that order must match the order in which the instrument emits fields.
		/// Virtual instruments ignore the string and simulate instead; both paths then run
		/// ProcessResults.
		/// </summary>
		protected virtual void ExtractResults(string ResultsString)
		{					
			string[] Res = null;	
			int nPos = 0;
            ClsResult dummy = null;

            try
            {
                if (Identity.IsVirtual)
                {
                    ExtractVirtualResults();
                }
                else
                {

                    // Only commas separate fields; if the string runs short, ExtractStdResult
                    // stores zeros for the remaining results.
                    Res = ResultsString.Split(',');

                    foreach (KeyValuePair<InstChNum, ClsMeasResults> Channel in ResultsDict)
                    {
                        foreach (var Meas in Channel.Value.MeasResultsDict)
                        {
                            switch (Meas.Key)
                            {
                                case MeasurementType.VHarm:
                                case MeasurementType.AHarm:
                                    // Harmonic entries take two fields per order (see
                                    // ExtractHarmResult); every other result takes one field.
                                    dummy = (ClsHarmRes)Meas.Value;
                                    if (dummy.MeasInfo.IsEnabled && !dummy.MeasInfo.IsComputed)
                                    {
                                        ExtractHarmResult(Channel.Value, Meas.Key, ref nPos, Res);
                                    }
                                    break;
                                default:

                                    dummy = Meas.Value;
                                    if (dummy.MeasInfo.IsEnabled && !dummy.MeasInfo.IsComputed)
                                    {
                                        ExtractStdResult(Channel.Value, Meas.Key, ref nPos, Res);
                                    }
                                    break;
                            }
                        }
                    }
                }
                ProcessResults();
            }
            catch (Exception ex)
            {
                // On failure, the raw string, its length, the field count and the position reached
                // are logged before rethrowing, which helps locate a misaligned field.
                Logger.ClsLogger.Error("ExtractResults", string.Format("ResultsString: |{0}| length {1} Count {2} Pos {3}", 
                    ResultsString, ResultsString.Length, Res.Count(), nPos),
                    ex.Message,
                    Logger.ClsLogger.Levels.DEBUG);
                throw;
            }
		}

        /// <summary>
        /// Each channel fills itself from its own simulation; no reply string is read.
        /// </summary>
        protected void ExtractVirtualResults()
        {
            foreach (KeyValuePair<InstChNum, ClsMeasResults> Channel in ResultsDict)
            {
                Channel.Value.ComputeVirtualResults();
            }
        }

        protected virtual void ExtractStdResult(ClsMeasResults Results, MeasurementType Meas, ref int nPos, string[] sResults)
        {
            // Consumes one field and advances nPos. Once the array is exhausted nothing is
            // consumed and "0.0" is parsed, so later results all read 0.
            string val = "0.0";
            if (sResults.Length > nPos)
            {
                val = sResults[nPos++];
            }			
			double value = 0;
            double.TryParse(val, out value);
            // Values that fail to parse, or whose magnitude exceeds 10e9 (that is, 1e10), are
            // stored as 0; "2E10" becomes 0 while "9E9" is kept.
            if (Math.Abs(value) > 10e9) value = 0;

            Results.StoreStdResult(Meas, value);
        }
		

		/// <summary>
		/// Reads two fields per harmonic order from 1 to Range; Seq 1 reads odd orders only. Range
		/// 7 with Seq 1 reads orders 1, 3, 5 and 7 and consumes 8 fields.
		/// </summary>
		protected virtual void ExtractHarmResult(ClsMeasResults Results, MeasurementType Meas, ref int nPos, string[] sResults)
		{
            var HResult = (ClsHarmRes)Results.MeasResultsDict[Meas];
            int Seq = ((ClsHarmMeasurement)HResult.MeasInfo).Seq;
            int Range = ((ClsHarmMeasurement)HResult.MeasInfo).Range;
            int Step = 1;
            if (Seq == 1) Step = 2;
            for (int i = 1; i <= Range; i += Step)
            {
                try
                {
                    HResult.Update(i, sResults[nPos], sResults[nPos + 1]);
                }
                catch (Exception) { HResult.Update(i, 0, 0); }
                nPos += 2;
            }              
		}

        #region SetUps

        void CommandWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            CommStatus status = CommStatus.OK;
            // Holds PortBusy while draining, so all queued commands go out back-to-back with no
            // poll in between. Each command uses its own delay, or CommandDelay when that delay is
            // 0.
            PortBusy.WaitOne();
            try
            {
                while (WriteQueue.Count > 0)
                {
                    ClsInstCommand ic;
                    if (WriteQueue.TryDequeue(out ic))
                    {
                        WriteCmdDirect(ic.Command, ic.Delay);
                    }
                }
                // Discards anything left in the receive buffer after the batch; only serial and
                // TCP/IP sessions actually flush.
                FlushRxBuffer();
            }
            catch (Exception ex)
            {
                Logger.ClsLogger.Error("WriteCommand", "", ex.Message,
                    Logger.ClsLogger.Levels.DEBUG);
                // A failure abandons the rest of the batch; commands not yet dequeued stay in the
                // queue until the worker next runs.
                status = CommStatus.WRITE_ERROR;
            }
            PortBusy.ReleaseMutex();
            // Reported after PortBusy is released; an OK status only updates LastCommStatus.
            ReportCommError(status);
        }

        private void ConfigWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Avoids repeated PropertyChanged notifications, because the ConfigPercentComplete
            // setter raises one on every assignment.
            if (ConfigPercentComplete != e.ProgressPercentage)
                ConfigPercentComplete = e.ProgressPercentage;
        }

        private void ConfigWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            CommStatus status = CommStatus.OK;
            // ConfigFinished is cleared only on the upload path; the completion handler sets it
            // back to true.
            if (UploadNeeded)
            {
                ConfigFinished = false;
                PortBusy.WaitOne();
                status = WriteConfig();
                PortBusy.ReleaseMutex();
            }
            else
            {
                ClsGroup group;
                int nGroup;
                foreach (var groupKVP in GroupConfig.GroupDict)
                {
                    group = groupKVP.Value;
                    nGroup = groupKVP.Key;
                    // Without an upload, auto-up groups restart their ranging: the index is reset
                    // to 0 and then stepped once, so a real instrument is sent the fixed range at
                    // index 1. On a virtual instrument the index stays 0.
                    if (group.AmpsRangeIsAutoUp)
                    {
                        group.CurrentRange = 0;
                        PortBusy.WaitOne();
                        try
                        {
                            CurrentRangeUp(nGroup);
                        }
                        finally
                        {
                            PortBusy.ReleaseMutex();
                        }
                    }
                }
            }
            // Checked after the work is done, so a cancelled run skips the 100% report, the stored
            // copy and the error report; the completion handler then sees e.Cancelled.
            if (ConfigWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            ConfigPercentComplete = 100;
            // This copy is what UploadNeeded compares against next time. It includes any enables
            // that WriteConfig forced on. A failed upload keeps the old copy, so the next
            // PostConfig uploads again.
            if (status == CommStatus.OK) LastGroupConfig = GroupConfig.DeepCopy();
            ReportCommError(status);
        }

        /// <summary>
        /// Records every status, OK included, in LastCommStatus. CommErrorEvent is raised for any
        /// other status with null event arguments, on whichever thread made the call.
        /// </summary>
        internal void ReportCommError(CommStatus status)
		{
			LastCommStatus = status;
			switch(status)
			{
				case CommStatus.OK:
					//don't announce success
					break;
				case CommStatus.WRITE_ERROR:
				case CommStatus.READ_ERROR:
				case CommStatus.POLL_ERROR:
				case CommStatus.VISA_ERROR:
				default:
					if (CommErrorEvent!= null ) CommErrorEvent(this, null);
					break;

			}
		}

        /// <summary>
        /// Fire-and-forget: the command is queued and the command worker is started if idle.
        /// Failures surface later, only through CommErrorEvent and LastCommStatus.
        /// </summary>
        protected void WriteCommand(string sCmd, int delay = 0)
        {
            ClsInstCommand ic = new ClsInstCommand(sCmd, delay);
            WriteQueue.Enqueue(ic);
            if (!CommandWorker.IsBusy) CommandWorker.RunWorkerAsync();
        }

        protected internal void WriteCmdDirect(string str, int aDelay = 0)
		{
            // Silently does nothing for virtual instruments and while a configuration cancellation
            // is pending; this is how CancelConfiguration stops an upload part-way.
            if (Identity.IsVirtual) return;
            if (ConfigWorker.CancellationPending) return;
			// A zero delay means use CommandDelay, so a caller cannot ask for no delay at all.
			int delay = aDelay == 0 ? _CommandDelay : aDelay;

            string cmdstr = "";
            // A slash splits one string into several commands, each sent with the identity's
            // terminator and followed by its own delay; "A/B" with the default delay means two
            // writes and 1.2 s of sleeping.
            string[] cmds = str.Split('/');
            try
            {
                // Opens the session on demand. If Connect throws, the failure is logged here with
                // an empty command text and rethrown.
                if (ComLink == null) Connect();
                for (int i = 0; i < cmds.Length; i++)
                {
                    cmdstr = cmds[i];
                    if (ReadAfterWrite)
                    {
                        ComLink.Query(cmds[i] + Identity.Terminator);
                    }
                    else
                    {
                        ComLink.Write(cmds[i] + Identity.Terminator);
                    }
                    // Progress advances once per sent fragment and is clamped at 100; with 32
                    // expected commands, each one adds 3.125%.
                    fConfigProgress = (fConfigProgress +
                        fProgressPerCommand) > 100 ? 100 : fConfigProgress + fProgressPerCommand;
                    ConfigPercentComplete = (int)fConfigProgress;

                    Thread.Sleep(delay);
                }
            }
            catch (Exception ex)
            {
                Logger.ClsLogger.Error("WriteCmdDirect", "", ex.Message + ":" + cmdstr,
                    Logger.ClsLogger.Levels.DEBUG);
                // Rethrown so WriteConfig can turn it into WRITE_ERROR and CommandWorker into its
                // own error status.
                throw;
            }
		}

		#endregion SetUp

        #region Background Worker Done

        #region Measurement Background Work Done

        private void MeasurementWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled) return;
            if (e.Error != null)
            {
                ReportCommError(CommStatus.READ_ERROR);
                return;
            }
            // A failing CommStatus from GetReadings is reported and the reading is not published.
            if (e.Result is CommStatus && (CommStatus)e.Result != CommStatus.OK)
            {
                ReportCommError((CommStatus)e.Result);
                return;
            }

            // On an overrange that involves current, the first auto-up group that can still step
            // up gets one step, the measurement restarts, and NewDataAvailableEvent is held back
            // for this reading. Only one group steps per completion, so several such groups climb
            // over successive readings; when none can step, the reading is published as usual.
            if (LastMeasStatus == MeasStatus.CURRENT_OVR
             || LastMeasStatus == MeasStatus.VOLTANDAMP_OVR
             || LastMeasStatus == MeasStatus.VOLTORAMP_OVR)
            {
                ClsGroup group;
                int nGroup;
                bool range_up;
                foreach (var groupKVP in GroupConfig.GroupDict)
                {
                    group = groupKVP.Value;
                    nGroup = groupKVP.Key;
                    if (group.AmpsRangeIsAutoUp)
                    {
                        // This handler runs outside the workers, so it takes PortBusy itself
                        // before CurrentRangeUp sends the new FIX command.
                        PortBusy.WaitOne();
                        try
                        {
                            range_up = CurrentRangeUp(nGroup);
                        }
                        finally
                        {
                            PortBusy.ReleaseMutex();
                        }
                        if(range_up)
                        {
                            if (AmpsRangeChangedEvent != null) AmpsRangeChangedEvent(sender, e);
                            // RunWorkerAsync is allowed here because a BackgroundWorker is no
                            // longer busy by the time its completion handler runs.
                            MeasurementWorker.RunWorkerAsync();
                            return;
                        }                        
                    }
                }
            }
            if (NewDataAvailableEvent != null) NewDataAvailableEvent(sender, e);

        }
        #endregion

        #region Config Background Work Done

        void ConfigWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled run returns early and leaves ConfigFinished false if the upload path had
            // cleared it.
            if (e.Cancelled) return;
            if (e.Error != null) ReportCommError(CommStatus.WRITE_ERROR);
            else
            {
                // Result lists are rebuilt only after a configuration that raised no error, so
                // later readings parse against the newly enabled measurements. ConfigFinished is
                // set for success and error alike.
                PrepareResults();
                if (ConfigCompleteEvent != null) ConfigCompleteEvent(sender, e);
            }
            ConfigFinished = true;
        }

        #endregion
		#endregion

		#region INITIAL CONNECTION DETAILS
        
		/// <summary>
		/// Connects via visa to the Instrument;
		/// </summary>
        public void Connect()
		{
            // Reset on every connect, so only a PA4000 over TCP/IP ends up with read-after-write;
            // virtual identities return without opening a session.
            ReadAfterWrite = false;
            if (Identity.IsVirtual) return;
			try
			{			
				var HW = default(HardwareInterfaceType);
				short BoardNumber = 0;
                short Retries = 0;
                string ResourceName = "";

                var Rm = NationalInstruments.VisaNS.ResourceManager.GetLocalManager();

                // ParseResource supplies the interface type that selects the per-bus settings in
                // the switch below.
                Rm.ParseResource(Identity.CommsResource, out HW, out BoardNumber, out ResourceName);

                // Opening is tried up to three times; the third failure propagates to the outer
                // catch, which disconnects and rethrows.
                while (ComLink == null)
                {
                    try
                    {
                        ComLink = (MessageBasedSession)Rm.Open(Identity.CommsResource);
                    }
                    catch (Exception)
                    {
                        if (++Retries == 3) throw; 
                    }
                }

                ComLink.DefaultBufferSize = 200000;
                ComLink.IOProtocol = IOProtocol.Normal;
                ComLink.SynchronizeCallbacks = true;
                // Reads end at character code 10 (line feed), except for a PM300 on serial, which
                // switches to 13 (carriage return).
                ComLink.TerminationCharacter = 10;
                ComLink.TerminationCharacterEnabled = true;
                ComLink.Timeout = ComTimout;
				
				switch(HW)
				{
					// PM300 and PM3000 on GPIB do not assert END with the last byte of a write.
					case HardwareInterfaceType.Gpib:					
                        if (Identity.PMType == InstrumentType.PM300 ||
                            Identity.PMType == InstrumentType.PM3000)
                            ComLink.SendEndEnabled = false;

						break;
					case HardwareInterfaceType.Serial:
                        if (Identity.PMType == InstrumentType.PM300) ComLink.TerminationCharacter = 13;
                        ((NationalInstruments.VisaNS.SerialSession)ComLink).BaudRate = 19200;
						((NationalInstruments.VisaNS.SerialSession)ComLink).DataBits = 8;
						((NationalInstruments.VisaNS.SerialSession)ComLink).Parity = NationalInstruments.VisaNS.Parity.None;
						((NationalInstruments.VisaNS.SerialSession)ComLink).StopBits = NationalInstruments.VisaNS.StopBitType.One;
                        ((NationalInstruments.VisaNS.SerialSession)ComLink).FlowControl
                            = NationalInstruments.VisaNS.FlowControlTypes.RtsCts;
                        ((NationalInstruments.VisaNS.SerialSession)ComLink).ReadTermination
                            = NationalInstruments.VisaNS.SerialTerminationMethod.TerminationCharacter;
						break;		
                    case HardwareInterfaceType.Tcpip:
                        // PA4000 over TCP/IP has each command sent as a query, so WriteCmdDirect
                        // also reads a reply.
                        if (Identity.PMType == InstrumentType.PA4000) ReadAfterWrite = true;   
						break;		
                    case HardwareInterfaceType.Usb:
                        break;
				}

			}
			catch(Exception ex)
			{
                Logger.ClsLogger.Error("Connect", "", ex.Message, 
                    Logger.ClsLogger.Levels.DEBUG);
				// Any setup failure closes a partly opened session, so the next WriteCmdDirect or
				// QueryString starts over with Connect.
				Disconnect();
				throw;

			}
            
		}
        /// <summary>
        /// Closes and disposes of the comms link.
        /// </summary>
        public void Disconnect()
		{
			// With no session open this does nothing; the next WriteCmdDirect or QueryString
			// reopens the link.
			if(ComLink != null)
			{
				ComLink.Dispose();
                ComLink = null;
			}
        }

        /// <summary>
        /// Resets the instrument
        /// </summary>
        public void ResetInstrument()
        {
            // Sent directly instead of through the queue, with a 2000 ms pause after the command;
            // it does not take PortBusy itself.
            WriteCmdDirect("*RST",2000);
        }
        /// <summary>
        /// Sets up the instrument measurement results averaging.
        /// </summary>
        /// <param name="n">
        /// Set to 0 for automatic averaging or
        /// a positive integer &lt; 128 for fixed level averaging.</param>
        public void ResetAveraging(int n)
        {
            // ClsMeasUtils is used through its type name, so these settings are static and change
            // averaging for every link in the process. Automatic mode starts from a sample size of
            // 8, and each channel's running average is then reset.
            if (n == 0)
            {
                ClsMeasUtils.AutoAveraging = true;
                ClsMeasUtils.SampleSize = 8;
            }
            else
            {
                ClsMeasUtils.AutoAveraging = false;
                ClsMeasUtils.SampleSize = n;
            }

            foreach (var ch in ResultsDict)
            {
                ch.Value.ResetAveraging();
            }
        }

        /// <summary>
        /// Enables/Disables zero blanking
        /// </summary>
        /// <param name="zeroBlanking"></param>
        public void ResetZeroBlanking(bool zeroBlanking)
        {
            // Static as well, so the change applies to every link.
            ClsMeasUtils.ZeroBlankingEnabled = zeroBlanking;
        }

        /// <summary>
        /// Ensures that the the sums channel enables power power factor and apparent power
        /// and dependent variables are made up of the individual channel quantities.
        /// </summary>
        /// <param name="ForceUpload"></param>
        public void PostConfig(bool ForceUpload = false)
        {
            try
            {
                // A pending CancelConfiguration cancels this call instead: the flag is cleared and
                // no configuration runs.
                if (IsCancelled)
                {
                    IsCancelled = false;
                    return;
                }

                // Group pairing and the forced enables below apply to PM6000 only; other types go
                // straight to the worker.
                if (Identity.PMType == InstrumentType.PM6000)
                {
                    /*ensure that power, phase & apparent power are correct
                     when a SUM is selected by making up PF and VA from dependents
                     and enables them on independents if they are not.
                     Also ensure that whole group is enabled if one of the
                     channels is enabled*/
                    /*if a Sum is selected on a double channel group, ensure that the other group is sumable*/
                    ClsGroup GrpCh1, GrpCh2;
                    bool Enabled;
                    foreach (var Groups in GroupConfig.GroupDict)
                    {
                        GrpCh2 = Groups.Value;
                        int Key = Groups.Key;
                        // Each group is paired with the next group number, and the
                        // highest-numbered group pairs with itself; with three groups, 1 pairs
                        // with 2, 2 with 3, and 3 with itself.
                        if (Key < GroupConfig.GroupCount())
                        {
                            GrpCh1 = GroupConfig.GroupDict[Key + 1];
                        }
                        else
                        {
                            GrpCh1 = GrpCh2;
                        }


                        // Chained assignment: if either group of the pair has sums on, both end up
                        // with sums on.
                        Enabled = GrpCh2.SumResultsEnabled = GrpCh1.SumResultsEnabled
                            = GrpCh2.SumResultsEnabled || GrpCh1.SumResultsEnabled;
                        if (Enabled)
                        {

                            GrpCh2.SetStdMeasConfig(MeasurementType.Watts, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.Vrms, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.Vf, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.Wf, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.VAr, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.VArf, true);
                        }


                        // Enabling any one of these results on a group pulls in the full related
                        // set on that group.
                        if (GrpCh2.GetStdMeasConfig(MeasurementType.Wf)
                        || GrpCh2.GetStdMeasConfig(MeasurementType.VAf)
                        || GrpCh2.GetStdMeasConfig(MeasurementType.VArf)
                        || GrpCh2.GetStdMeasConfig(MeasurementType.Vf)
                        || GrpCh2.GetStdMeasConfig(MeasurementType.Af)
                        || GrpCh2.GetStdMeasConfig(MeasurementType.PFf)
                        || GrpCh2.GetStdMeasConfig(MeasurementType.Vrmnf)
                        || GrpCh2.GetStdMeasConfig(MeasurementType.Armnf)
                        || GrpCh2.GetStdMeasConfig(MeasurementType.R)
                        || GrpCh2.GetStdMeasConfig(MeasurementType.X))
                        {
                            GrpCh2.SetStdMeasConfig(MeasurementType.Wf, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.Watts, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.VAf, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.VA, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.VArf, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.VAr, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.Vf, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.Vrms, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.Af, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.Arms, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.PFf, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.PF, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.Armnf, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.Vrmnf, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.Armn, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.Vrmn, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.R, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.Z, true);
                            GrpCh2.SetStdMeasConfig(MeasurementType.X, true);
                        }

                        // Two passes make the pair match. Enables on this group are first added to
                        // the partner, then the partner's state is copied back, so both end with
                        // the union of their enables. The loops index each other's MeasConfig by
                        // key, so both groups must hold the same measurement keys.
                        if (Key < GroupConfig.GroupCount())
                        {
                            foreach (var pair in GrpCh2.MeasConfig)
                            {
                                if (pair.Value.IsEnabled)
                                    GrpCh1.MeasConfig[pair.Key].IsEnabled = true;
                            }
                            foreach (var pair in GrpCh1.MeasConfig)
                            {
                                GrpCh2.MeasConfig[pair.Key].IsEnabled = pair.Value.IsEnabled;
                            }
                        }
                    }

                }
                // ForceUpload discards the stored copy, so the worker's UploadNeeded comparison no
                // longer matches the previous upload.
                if (ForceUpload) LastGroupConfig = null;
                // RunWorkerAsync throws while the config worker is still busy; that exception is
                // logged and rethrown to the caller.
                ConfigWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                Logger.ClsLogger.Error("PostConfig", "", ex.Message, 
                    Logger.ClsLogger.Levels.DEBUG);
                throw;
            }            
        }

        #region WRITE CONFIGURATION METHODS

        /// <summary>
        /// Sets the wiring configuration
        /// </summary>
        protected void WriteWiring(Wiring WiringType)
        {
            switch (WiringType)
            {
                case Wiring._1P2W: WriteCmdDirect(":WRG:1P2"); break;
                case Wiring._1P3W: WriteCmdDirect(":WRG:1P3"); break;
                case Wiring._3P3W: WriteCmdDirect(":WRG:3P3"); break;		
                case Wiring._3P4W: WriteCmdDirect(":WRG:3P4"); break;		
                // Wiring types without a matching command send nothing.
                default: return;
	        }
        }


        protected void WriteRanging(int group)
        {
            // Index 0 in either range selects auto ranging; any other index sends the table
            // entry's RangeNo, which need not equal the index.
            if (GroupConfig.GroupDict[group].VoltageRange == 0)
                WriteCmdDirect(":RNG:VLT:AUT");
            else
                WriteCmdDirect(string.Format(":RNG:VLT:FIX {0}",
                    CurrentVoltageRangeNo(GroupConfig.GroupDict[group])));
            if (GroupConfig.GroupDict[group].CurrentRange == 0)
                WriteCmdDirect(":RNG:AMP:AUT");
            else
                WriteCmdDirect(string.Format(":RNG:AMP:FIX {0}",
                    CurrentAmpsRangeNo(GroupConfig.GroupDict[group])));
        }

		#endregion

		#region Integrator methods
        /// <summary>
        /// Starts Integration on the Instrument (if an energy meter)
        /// </summary>
        public virtual void IntegratorStart()
        {
            // Real instruments get the command through the queue, so it runs asynchronously on
            // CommandWorker; virtual channels update their simulated integrators at once. Nothing
            // happens when no group has an integrator.
            if (GroupConfig.AnyIntegratorAvailable)
            {
                if (Identity.IsVirtual == false)
                {
                    WriteCommand(":MOD:INT:RUN");
                }
                else
                {
                    foreach (var ch in ResultsDict)
                    {
                        ch.Value.StartVirtualIntegrator();
                    }
                }
            }
		}

        /// <summary>
        /// Stops Integration on the Instrument (if an energy meter)
        /// </summary>
        public virtual void IntegratorStop()
		{
            // Same routing as IntegratorStart: queued for a real instrument, applied to each
            // channel's simulation when virtual.
            if (GroupConfig.AnyIntegratorAvailable)
            {
                if (Identity.IsVirtual == false)
                {
                    WriteCommand(":MOD:INT:STOP");
                }
	        	else
                {
                    foreach (var ch in ResultsDict)
                    {
                        ch.Value.StopVirtualIntegrator();
                    }
                }
            }
        }

        /// <summary>
        /// Resets Integration on the Instrument (if an energy meter)
        /// </summary>
        public virtual void IntegratorReset()
		{
            // Same routing again; a queued reset is sent in order after any start or stop already
            // waiting in the queue.
            if (GroupConfig.AnyIntegratorAvailable)
            {
                if (Identity.IsVirtual == false)
                {
                    WriteCommand(":MOD:INT:RESET");
                }
	        	else
                {
                   foreach (var ch in ResultsDict)
                    {
                        ch.Value.ResetVirtualIntegrator();
                    }
               }
            }
		}

        protected virtual void InitUploadProgressInfo(int StartNumber)
		{
            int CommandCount = 0;
            foreach (var Groups in GroupConfig.GroupDict)
            {
                // Each group adds StartNumber fixed commands plus one per enabled measurement. Two
                // groups with StartNumber 10 and 5 and 7 enables give 32 commands, or 3.125% each.
                // A count of 0 makes the step infinite, which WriteCmdDirect's clamp turns into
                // 100 on the first command.
                CommandCount += StartNumber;
                CommandCount += Groups.Value.MeasConfig.NumEnabledMeas;
            }

			fConfigProgress = 0;
			ConfigPercentComplete = 0;
            fProgressPerCommand = 100.0F / CommandCount;
        }
        
        /// <summary>
        /// Uploads one group's settings and returns WRITE_ERROR on any failure instead of throwing.
        /// It also edits the group's measurement enables, so GroupConfig after the call can differ
        /// from what the caller set.
        /// </summary>
        public virtual CommStatus WriteConfig(int group = 0)
        {		
            CommStatus result = CommStatus.OK;
			try
			{
                
                ClsGroup G;
                // A positive group number selects that group first (with a 1000 ms pause after the
                // clear) and uses the group-suffixed scaling commands. 0 falls back to group 1
                // with the global clear and scaling commands, and without wiring.
                if (group > 0)
                {
                    G = GroupConfig.GroupDict[group];
                    WriteCmdDirect(string.Format(":SEL:CLR:GRP{0}",group), 1000);
                    WriteCmdDirect(string.Format(":INST:NSEL {0}",group));
                    WriteWiring(G.WiringType);
                    WriteCmdDirect(string.Format(":SCL:VLT:GRP {0}",G.VoltageScaling));
                    // A PA4External shunt takes its scaling through the external-scaling command;
                    // every other shunt uses the amps command.
                    if (G.ShuntType == Shunt.PA4External)
                    {
                        WriteCmdDirect(string.Format(":SCL:EXT:GRP {0}", G.CurrentScaling));
                    }
                    else
                    {
                        WriteCmdDirect(string.Format(":SCL:AMP:GRP {0}", G.CurrentScaling));
                    }
                }
                else
                {
                    group = 1;
                    G = GroupConfig.GroupDict[group];
                    WriteCmdDirect(":SEL:CLR");
                    WriteCmdDirect(string.Format(":SCL:VLT {0}",G.VoltageScaling));
                    WriteCmdDirect(string.Format(":SCL:AMP {0}",G.CurrentScaling));
                }
                // Blanking is disabled on the instrument on every upload, before mode and ranging
                // are sent.
                WriteCmdDirect(":BLK:DIS");                
                                
				#region Mode
				switch(G.OperatingMode)
				{
					case Mode.NORMAL:
					default:
						WriteCmdDirect(":MOD:NOR");
						break;
					case Mode.AM:
						WriteCmdDirect(":MOD:BAL");
						break;
					case Mode.PWM:
						WriteCmdDirect(":MOD:PWM");
						break;
					case Mode.INRUSH:
						WriteCmdDirect(":MOD:INR");
						break;
					case Mode.SBY:
						WriteCmdDirect(":MOD:SBY");
						WriteCmdDirect(string.Format(":MOD:SBY:PER {0}", G.StandbyIntegTime));
						break;
					case Mode.INT:
						WriteCmdDirect(":MOD:INT");
						break;
					// LPCOMPL is uploaded as normal mode.
					case Mode.LPCOMPL:
						WriteCmdDirect(":MOD:NOR");
						break;
				}

                WriteRanging(group);                
				
				switch(G.FrequencySource)
				{
					case FreqSource.VOLTAGE:		
						WriteCmdDirect(":FSR:VLT");
						break;
					case FreqSource.CURRENT:		
						WriteCmdDirect(":FSR:AMP");
						break;
					case FreqSource.EXT1:		
						WriteCmdDirect(":FSR:EXT1");
						break;
					case FreqSource.EXT2:		
						WriteCmdDirect(":FSR:EXT2");
						break;
					default:		
						WriteCmdDirect(":FSR:VLT");
						break;

				}
				// Frequency range produces no command; every branch falls through to break.
				switch(G.FrequencyRange)
				{
					case FreqRange.LOW:					
					case FreqRange.FULL:
					default:
						break;
				}
							
				// AUTO sends LPAS 0, while FIXED and any unlisted value send LPAS 1; HIGH and LOW
				// send the :BDW command instead of a filter command.
				switch(G.FilterType)
				{
					case Filter.AUTO:
						WriteCmdDirect(":INP:FILT:LPAS 0");
						break;
					case Filter.HIGH:
						WriteCmdDirect(":BDW 0");
						break;
					case Filter.LOW:
						WriteCmdDirect(":BDW 1");
						break;
					case Filter.FIXED:
					default:
						WriteCmdDirect(":INP:FILT:LPAS 1");
						break;			
				}
                #endregion

                // Sums need per-channel watts, volts and reactive values, so these are forced on
                // before the enable commands are written.
                if (G.SumResultsEnabled)
                {
                    G.SetStdMeasConfig(MeasurementType.Watts, true);
                    G.SetStdMeasConfig(MeasurementType.Vrms, true);
                    G.SetStdMeasConfig(MeasurementType.Vf, true);
                    G.SetStdMeasConfig(MeasurementType.Wf, true);
                    G.SetStdMeasConfig(MeasurementType.VAr, true);
                    G.SetStdMeasConfig(MeasurementType.VArf, true);
                }

                int VthdRange = 0;
                int AthdRange = 0;
                int VthdSeq = 1;
                int AthdSeq = 1;


                // A distortion factor on its own needs only the fundamental, so it asks for
                // harmonic range 1; an enabled THD replaces that with its own range and sequence.
                if (G.GetStdMeasConfig(MeasurementType.Vdf)) VthdRange = 1;
                if (G.GetStdMeasConfig(MeasurementType.Adf)) AthdRange = 1;

                if (G.GetStdMeasConfig(MeasurementType.Vthd))
                {
                    VthdRange = G.GetThdRange(MeasurementType.Vthd);
                    VthdSeq = G.GetThdSequence(MeasurementType.Vthd);
                }
                if (G.GetStdMeasConfig(MeasurementType.Athd))
                {
                    AthdRange = G.GetThdRange(MeasurementType.Athd);
                    AthdSeq = G.GetThdSequence(MeasurementType.Athd);
                }


                // When harmonics are already enabled, the larger range and the smaller sequence
                // value win. THD range 21 with sequence 1, plus harmonics at range 50 with
                // sequence 0, uploads range 50 with sequence 0. Vrms and Vdc are forced on because
                // the THD reference and DC term read them.
                if (VthdRange > 0)
                {
                    var V_HARM_RANGE = G.GetHarmRange(MeasurementType.VHarm);
                    if (G.GetStdMeasConfig(MeasurementType.VHarm))
                        VthdRange = VthdRange > V_HARM_RANGE ? VthdRange : V_HARM_RANGE;
                    var V_HARM_SEQ = G.GetHarmSequence(MeasurementType.VHarm);
                    if (G.GetStdMeasConfig(MeasurementType.VHarm))
                        VthdSeq = VthdSeq < V_HARM_SEQ ? VthdSeq : V_HARM_SEQ;

                    G.SetStdMeasConfig(MeasurementType.Vrms, true);
                    G.SetStdMeasConfig(MeasurementType.Vdc, true);
                    G.SetHarmConfig(MeasurementType.VHarm, true, VthdRange, VthdSeq, G.GetHarmFormat(MeasurementType.VHarm));
                }
                // Current counterpart: Arms and Adc are forced on, and AHarm is widened in the
                // same way.
                if (AthdRange > 0)
                {
                    var A_HARM_RANGE = G.GetHarmRange(MeasurementType.AHarm);
                    if (G.GetStdMeasConfig(MeasurementType.AHarm))
                        AthdRange = AthdRange > A_HARM_RANGE ? AthdRange : A_HARM_RANGE;
                    var A_HARM_SEQ = G.GetHarmSequence(MeasurementType.AHarm);
                    if (G.GetStdMeasConfig(MeasurementType.AHarm))
                        AthdSeq = AthdSeq < A_HARM_SEQ ? AthdSeq : A_HARM_SEQ;

                    G.SetStdMeasConfig(MeasurementType.Arms, true);
                    G.SetStdMeasConfig(MeasurementType.Adc, true);
                    G.SetHarmConfig(MeasurementType.AHarm, true, AthdRange, AthdSeq, G.GetHarmFormat(MeasurementType.AHarm));
                }

                #region WRITE ENABLED MEASUREMENTS
				// Dependent results have an empty command and are skipped; the enumeration order
				// of MeasConfig is the order in which the enable commands go out.
				foreach (var item in G.MeasConfig)
				{
					if (item.Value.IsEnabled && 
                        item.Value.CommCmd != "") /* Dependents have empty commcmds*/
					{					
						WriteCmdDirect(item.Value.CommCmd);
						
					}
				}
                #endregion
                WriteCmdDirect(":DSE 27"); /*mask/enable errors*/

                // Discards any replies left from the upload before readings start; only serial and
                // TCP/IP sessions are affected.
                FlushRxBuffer();
			}
            catch (Exception ex)
            {
                Logger.ClsLogger.Error("WriteConfig", "", ex.Message,
                    Logger.ClsLogger.Levels.DEBUG);
                // Not rethrown, so the config worker finishes without e.Error and passes
                // WRITE_ERROR on through its status.
                result = CommStatus.WRITE_ERROR;
            }
            return result;
        }

        /// <summary>
        /// Sets up Locations for results to be placed.
        /// </summary>
        protected void PrepareResults()
        {
            // Sum results are dropped, then each channel's result list is rebuilt from its group's
            // measurement config, the two blanking limits and a new ClsSimulatedResults for the
            // group.
            SumResultsDict.Clear();
            ClsGroup group;
            foreach (var groupKVP in GroupConfig.GroupDict)
            {
                group = groupKVP.Value;
                for (InstChNum ch = group.FirstChanNumInGroup; ch <= group.LastChanNumInGroup; ch++)
                {
                    ResultsDict[ch].PrepareResultsList(group.MeasConfig, 
                        VoltsBlankingLimit(group),
                        AmpsBlankingLimit(group),
                        new ClsSimulatedResults(group,0));
                }
            }
        }
        /// <summary>
        /// Flushes the serial receive buffer.  Specific to serial connected instruments
        /// </summary>
        protected void FlushRxBuffer()
        {

            // Only serial and TCP/IP sessions are flushed; GPIB, USB and VXI do nothing. Any flush
            // error disconnects, so the next command or query reconnects.
            if (ComLink != null)
            {
                try
                {
                    switch (ComLink.HardwareInterfaceType)
                    {
                        case HardwareInterfaceType.Serial:
                            ((NationalInstruments.VisaNS.SerialSession)ComLink).Flush(
                                BufferTypes.InBuffer, true);
                            break;
                        case HardwareInterfaceType.Tcpip:
                            ((NationalInstruments.VisaNS.TcpipSocket)ComLink).Flush(
                                BufferTypes.InBuffer, true);
                            break;
                        case HardwareInterfaceType.Gpib:
                            break;
                        case HardwareInterfaceType.Usb:
                            break;
                        case HardwareInterfaceType.Vxi:
                            break;
                    }
                }
                catch
                {
                    this.Disconnect();
                }
            }
        }
		#endregion
		#endregion
		#region Measurements
		/// <summary>
		/// Asks the Instrument to take measurements
		/// </summary>
		public void TakeReadings()
		{
			
			try
			{				
				// A request made while a reading is in progress is dropped, not queued; results
				// arrive through NewDataAvailableEvent.
				if(!MeasurementWorker.IsBusy)
					MeasurementWorker.RunWorkerAsync();
			}			
			catch(Exception ex)			
			{
                Logger.ClsLogger.Error("TakeReadings", "", ex.Message, 
                    Logger.ClsLogger.Levels.DEBUG);
			}			
		}

		/// <summary>
		/// Gets readings that were taken.
		/// </summary>
		/// <returns>The Communications status</returns>
		public virtual CommStatus GetReadings()
		{
            try
            {
                // Up to 30 polls. Only an OK status goes on to read data, so overrange, timeout
                // and poll errors still return CommStatus.OK with no new results, leaving the
                // status in LastMeasStatus for the completion handler.
                LastMeasStatus = Poll(30);
                if (LastMeasStatus == MeasStatus.OK)
                {
                    if (Identity.IsSerial && Identity.FittedChannels.Count > 1)
                    {
                        
                        int chan_count = 0;
                        foreach (var Groups in GroupConfig.GroupDict)
                        {
                            chan_count += Groups.Value.NumChansInGroup;
                        }
                        int timeout = ComTimout;
                        // Multi-channel serial reads get a timeout that grows with the total
                        // channel count: 3 channels at the default 4000 ms give 12000 ms. The
                        // larger value stays on the session afterwards.
                        if (chan_count > 1 ) timeout = ComTimout * chan_count;
                        if (timeout != ComLink.Timeout)
                        {
                            ComLink.Timeout = timeout;
                        }
                    }

                    MeasResults = QueryString(":FRD?");
                    // A null reply, which QueryString returns on a tolerated failure, skips
                    // parsing and keeps MeasResults null until the next reading.
                    if (MeasResults != null) ExtractResults(MeasResults);
                }
            }
            catch (Exception ex)
            {
                Logger.ClsLogger.Error("GetReadings", "2", ex.Message,
                    Logger.ClsLogger.Levels.DEBUG);
                return CommStatus.READ_ERROR;
            }
						
			return CommStatus.OK;
		}

        /// <summary>
        /// Issues an instrument query to get a string response 
        /// </summary>
        /// <param name="cmd">The query command to send</param>
        /// <returns>The measurt string received</returns>
        public string QueryString(string cmd)
        {
            string result = null;
            if (Identity.IsVirtual)
            {
                switch (cmd)
                {
                    case ":DSR?":
                    case ":BSR?":
                        // The simulated instrument reports "0" (not ready) while PollRetries is
                        // below 10 and "3" (DVL and NDV set) afterwards, so a virtual poll makes
                        // about ten queries, roughly 0.5 s, before data is ready.
                        result = PollRetries < 10 ? "0" : "3";
                        break;
                    default:
                        result = "VIRTUAL";
                        break;
                }
                return result;
            }

            // Reopens the session on demand after a Disconnect or a failed flush.
            if (ComLink == null) Connect();

            try
            {
                result = ComLink.Query(cmd + Identity.Terminator);
                QueryRetries = 0;
            }
            catch (Exception)
            {
                // The first two consecutive failures return null; the third rethrows. Because the
                // counter is only reset by a success, every further failure keeps throwing.
                if (QueryRetries++ > 1) throw;
            }
            return result;
        }
        
        #endregion		

        #region MISC METHODS

        /// <summary>
		/// Use this method to get a list of the current ranges
		/// </summary>
		/// <returns>The list of ranges</returns>
        public List<String> ListAmpRanges(Shunt shunt)
        {
            var AmpRangeList = new List<String>();
            // Indexed by the shunt's enum value, so the shunt must have a row in AmpRanges.
            for (var i = 0; i < AmpRanges[(int)shunt].Count(); i++)
            {
                AmpRangeList.Add(AmpRanges[(int)shunt][i].PeakString);				
            }
            return AmpRangeList;
        }
        /// <summary>
        /// Use this method to get a list of the current ranges peak values
        /// </summary>
        /// <returns>The list of ranges</returns>
        public List<double> ListAmpValueRanges(Shunt shunt)
        {
            var AmpRangeList = new List<double>();
            
            for (var i = 0; i < AmpRanges[(int)shunt].Count(); i++)
            {
                AmpRangeList.Add(AmpRanges[(int)shunt][i].PeakValue);
            }
            return AmpRangeList;
        }

		/// <summary>
		/// Use this method to get a list of the voltage ranges
		/// </summary>
		/// <returns>The list of ranges</returns>
		public List<String> ListVoltageRanges()
		{			
			var VoltRangeList = new List<String>();

			// Lists every voltage table entry, index 0 included, so list positions match the
			// indices used in VoltageRange.
			for (var i = 0; i < VoltRanges.Count(); i++)
			{
				VoltRangeList.Add(VoltRanges[i].PeakString);				
			}
			return VoltRangeList;				
		}

        /// <summary>
        /// Gets the Full Scale range of voltage for the chanel.
        /// </summary>
        /// <param name="group">the channel config</param>
        /// <param name="peak">The peak voltage (V) that should be used to compute the range
        /// if not using the Voltage stored in the group.</param>
        /// <returns>The range index</returns>
		public int CurrentVoltageRange(ClsGroup group, double peak = double.NaN)
		{
            var FSRVint = 0;

            // A virtual instrument with no peak given uses the simulated Vpk of the group's first
            // channel.
            if (Identity.IsVirtual && double.IsNaN(peak))
            {
                peak = ResultsDict[group.FirstChanNumInGroup].SimuResults.GetMeasurement(MeasurementType.Vpk, 1).Real;
            }

            if (double.IsNaN(peak))
            {
                FSRVint = group.VoltageRange;
            }
            else
            {
                // Searches from index 1 for the first entry whose scaled peak exceeds the given
                // peak; peaks 100, 300 and 1000 with scaling 1 and a peak of 250 give index 2. If
                // no entry is large enough, the table length is returned.
                FSRVint = 1;
                for (; FSRVint < VoltRanges.Count(); FSRVint++)
                {
                    if (VoltRanges[FSRVint].PeakValue * group.VoltageScaling > peak)
                        break;
                }
            }
            return FSRVint;					
		}
		
        /// <summary>
        /// Gets the voltage Full Scale range number.
        /// </summary>
        /// <param name="group">The group to get range from</param>
        /// <returns>The range number</returns>
		protected int CurrentVoltageRangeNo(ClsGroup group)
		{
			int FSRV = 0;
				
			// Converts the group's table index into the instrument's range number used by the FIX
			// command.
			FSRV = VoltRanges[group.VoltageRange].RangeNo;							
				
			return FSRV;					
		}

        /// <summary>
        /// Gets the Full Scale range number of current for the channel.
        /// </summary>
        /// <param name="group">The channel config</param>
        /// <returns>The range number</returns>
		protected int CurrentAmpsRangeNo(ClsGroup group)
		{
			int FSRA = 0;
            

            // Row by shunt type, column by the group's CurrentRange; the result is the number sent
            // in the FIX command, not the index.
            FSRA = AmpRanges[(int)group.ShuntType][group.CurrentRange].RangeNo;

			return FSRA;					
		}

        /// <summary>
        /// Gets the Full Scale range of current for the channel.
        /// </summary>
        /// <param name="group">The channel config</param>
        /// <param name="peak">The peak current (A) that should be used to compute the range
        /// if not using the current value stored in the group.</param>
        /// <returns>The range index</returns>
        public int CurrentAmpsRange(ClsGroup group, double peak = double.NaN)
		{
			int FSRAint = 0;
			
			// A virtual instrument with no peak given uses the simulated Apk of the group's first
			// channel.
			if (Identity.IsVirtual && double.IsNaN(peak))
			{
                peak = ResultsDict[group.FirstChanNumInGroup].SimuResults.GetMeasurement(MeasurementType.Apk, 1).Real;
			}

			if (double.IsNaN(peak))
			{
				FSRAint = group.CurrentRange;
			}
			else
			{
				// Same search as the voltage case, within the shunt's row: peaks 1, 5 and 20 with
				// scaling 1 and a peak of 3 give index 2.
				FSRAint = 1;
				for (; FSRAint < AmpRanges[(int)group.ShuntType].Count(); FSRAint++)
				{
                    if ((AmpRanges[(int)group.ShuntType][FSRAint].PeakValue) * group.CurrentScaling > peak)
						break;
				}
			}

			return FSRAint;					
		}
       
		    
        /// <summary>
        /// Gets a list of the parameter names available
        /// </summary>
        /// <returns>The parameter list</returns>
        public List<string> ListParamNames<T>(ref ClsParam<T>[] Params)
        {
            // Params is passed by ref but is never reassigned.
            var Res = new List<string>();
            for (int i = 0; i < Params.Count(); i++)
            {
                Res.Add(Params[i].Name);
            }
            return Res;
        }
	

		/// <summary>
		/// Use this method to get a list of the voltage ranges
		/// </summary>
		/// <returns>The list of ranges</returns>
		public List<double> ListVoltageValueRanges()
		{			
			var VoltRangeList = new List<double>();
			
			for(var i = 0; i < VoltRanges.Count(); i++)
			{
				VoltRangeList.Add(VoltRanges[i].PeakValue);				
			}
			return VoltRangeList;				
		}

        
        /// <summary>
        /// Gets the index of the parameter if it is in the parameters list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Params">The parameter list</param>
        /// <param name="Param">The parameter required</param>
        /// <returns>The index</returns>
		public int FindFirstIndexOf<T>(ClsParam<T>[] Params, T Param) 
		{
			// Returns 0 both for a match in the first slot and for no match at all, so callers
			// cannot tell the two apart.
			var i = 0;
			foreach (var pm in Params)
			{
				if(pm.Type.Equals(Param))
				{
					return i;
				}
				i++;
			}
			return 0;
		}

		#endregion

		#region Visa handler methods
		private void RegisterVisaHandlers()
		{
            string sectionTag="";
			// Nothing is registered without an open session.
			if (ComLink==null) 
				return;
			
			try
			{
				
                // Builds the delegates first; the handler fields are null until this runs.
                InitialiseDelegates();
                // Reflection lists every event the concrete session type exposes. Each event whose
                // handler type matches one of the listed VISA delegate types gets the matching
                // logging delegate, and other events are ignored.
                var EventCol = ComLink.GetType().GetEvents();
 
				foreach (var Event in EventCol)
				{
                    // sectionTag names the handler being attached, so a failure log shows which
                    // registration failed; a failure also stops the remaining registrations.
                    sectionTag = Identity.SerialNum + ": ";
					var Type = Event.EventHandlerType;

					if(Type==typeof(GpibInterfaceControllerInChargeEventHandler))
					{
						sectionTag = sectionTag+"GpibInterfaceControllerInChargeEventHandler";
                        Event.AddEventHandler(ComLink, this.GpibCICEventHandler);
					}

					else if(Type==typeof(VxiSessionSignalProcessorEventHandler))
					{

						sectionTag = sectionTag+"VxiSessionSignalProcessorEventHandler";
                        Event.AddEventHandler(ComLink, this.SignalProcessorEventHandler);
					}

					else if(Type==typeof(GpibInterfaceTriggerEventHandler))
					{
						sectionTag = sectionTag+"GpibInterfaceTriggerEventHandler";
						Event.AddEventHandler(ComLink, this.GITriggerEventHandler);

					}

					else if(Type==typeof(VxiBackplaneTriggerEventHandler))
					{

						sectionTag = sectionTag+"VxiBackplaneTriggerEventHandler";
                        Event.AddEventHandler(ComLink, this.VBTriggerEventHandler);

					}
					
					else if(Type==typeof(VxiSessionTriggerEventHandler))
					{

						sectionTag = sectionTag+"VxiSessionTriggerEventHandler";
                        Event.AddEventHandler(ComLink, this.VSTriggerEventHandler);

					}

					else if(Type==typeof(VisaEventHandler))
					{

						sectionTag = sectionTag+"VisaEventHandler";
                        Event.AddEventHandler(ComLink, this.VisaEHandler);

					}

					else if(Type==typeof(GpibInterfaceEventHandler))
					{

						sectionTag = sectionTag+"GpibInterfaceEventHandler";
						Event.AddEventHandler(ComLink, this.GIEventHandler);

					}

					else if(Type==typeof(VxiBackplaneEventHandler))
					{

						sectionTag = sectionTag+"VxiBackplaneEventHandler";
                        Event.AddEventHandler(ComLink, this.VBEventHandler);

					}

					else if(Type==typeof(MessageBasedSessionEventHandler))
					{

						sectionTag = sectionTag+"MessageBasedSessionEventHandler";
                        Event.AddEventHandler(ComLink, this.MbsEventHandler);

					}

					else if(Type==typeof(SerialSessionEventHandler))
					{

						sectionTag = sectionTag+"SerialSessionEventHandler";
                        Event.AddEventHandler(ComLink, this.SSEventHandler);

					}

					else if(Type==typeof(VxiSessionEventHandler))
					{

						sectionTag = sectionTag+"VxiSessionEventHandler";
                        Event.AddEventHandler(ComLink, this.VSEventHandler);

					}

					else if(Type==typeof(PxiSessionEventHandler))
					{

						sectionTag = sectionTag+"PxiSessionEventHandler";
						Event.AddEventHandler(ComLink, this.PSEventHandler);

					}

					else if(Type==typeof(VxiSessionVxiVmeInterruptEventHandler))
					{

                        sectionTag = sectionTag + "VxiSessionVxiVmeInterruptEventHandler";
                        Event.AddEventHandler(ComLink, this.VxiVmeInterruptEventHandler);
					}

					else if(Type==typeof(UsbRawEventHandler))
					{

						sectionTag = sectionTag+"UsbRawEventHandler";
                        Event.AddEventHandler(ComLink, this.UsbREventHandler);

					}
					else if(Type==typeof(UsbRawInterruptEventHandler))
					{

						sectionTag = sectionTag+"UsbRawInterruptEventHandler";
                        Event.AddEventHandler(ComLink, this.UsbRIEventHandler);

					}
					
					else if(Type==typeof(UsbSessionEventHandler))
					{

						sectionTag = sectionTag+"UsbSessionEventHandler";
                        Event.AddEventHandler(ComLink, this.UsbSEventHandler);

					}
					
					else if(Type==typeof(UsbSessionInterruptEventHandler))
					{

						sectionTag = sectionTag+"UsbSessionInterruptEventHandler";
                        Event.AddEventHandler(ComLink, this.UsbSIEventHandler);

					}			
				}

			}
            catch (Exception ex)
			{
                Logger.ClsLogger.Error("RegisterVisaHandlers", sectionTag, ex.Message,
                    Logger.ClsLogger.Levels.DEBUG);
			}

		}

		/*************** HANDLERS **************/
		private void OnCICEventHandler(object sender, GpibInterfaceControllerInChargeEventArgs e)
		{
            // Each handler below only writes the event to the log at DEBUG level with the
            // instrument serial number; none of them changes state.
            Logger.ClsLogger.Event("ControllerInChargeEventHandler", Identity.SerialNum, e + "", 
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnVxiSignalProcessorEventHandler(object sender, VxiSessionSignalProcessorEventArgs e)
		{
            Logger.ClsLogger.Event("VxiSignalProcessorEventHandler", Identity.SerialNum, e + "", 
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnGpibInterfaceTriggerEventHandler(object sender, GpibInterfaceTriggerEventArgs e)
		{
            Logger.ClsLogger.Event("GpibInterfaceTriggerEventHandler", Identity.SerialNum, e + "", 
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnVxiBackplaneTriggerEventHandler(object sender, VxiBackplaneTriggerEventArgs e)
		{
            Logger.ClsLogger.Event("VxiBackplaneTriggerEventHandler", Identity.SerialNum, e + "", 
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnVxiSessionTriggerEventHandler(object sender, VxiSessionTriggerEventArgs e)
		{
            Logger.ClsLogger.Event("VxiSessionTriggerEventHandler", Identity.SerialNum, e + "", 
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnVisaEventHandler(object sender, VisaEventArgs e)
		{
            Logger.ClsLogger.Event("VisaEventHandler", Identity.SerialNum, e + "", 
                Logger.ClsLogger.Levels.DEBUG);
		}

		public void OnGIEventHandler(object sender, GpibInterfaceEventArgs e)
		{
            Logger.ClsLogger.Event("GpibInterfaceEventHandler", Identity.SerialNum, e + "", 
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnVBEventHandler(object sender, VxiBackplaneEventArgs e)
		{
            Logger.ClsLogger.Event("VxiBackplaneEventHandler", Identity.SerialNum, e + "", 
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnMbsEventHandler(object sender, MessageBasedSessionEventArgs e)
		{
            Logger.ClsLogger.Event("MessageBasedSessionEventHandler", Identity.SerialNum, e + "",
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnSSEventHandler(object sender, SerialSessionEventArgs e)
		{
            Logger.ClsLogger.Event("SerialSessionEventHandler", Identity.SerialNum, e + "", 
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnVSEventHandler(object sender, VxiSessionEventArgs e)
		{
            Logger.ClsLogger.Event("VxiSessionEventHandler", Identity.SerialNum, e + "",
                Logger.ClsLogger.Levels.DEBUG);

		}

		private void OnPSEventHandler(object sender, PxiSessionEventArgs e)
		{
            Logger.ClsLogger.Event("PxiSessionEventHandler", Identity.SerialNum, e + "",
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnVxiVmeInterruptEventHandler(object sender, VxiSessionVxiVmeInterruptEventArgs e)
		{
            Logger.ClsLogger.Event("VmeInterruptEventHandler", Identity.SerialNum, e + "",
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnUsbREventHandler(object sender, UsbRawEventArgs e)
		{
            Logger.ClsLogger.Event("UsbRawEventHandler", Identity.SerialNum, e + "",
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnUsbRIEventHandler(object sender, UsbRawInterruptEventArgs e)
		{
            Logger.ClsLogger.Event("UsbRawInterruptEventHandler", Identity.SerialNum, e + "",
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnUsbSEventHandler(object sender, UsbSessionEventArgs e)
		{
            Logger.ClsLogger.Event("UsbSessionEventHandler", Identity.SerialNum, e + "",
                Logger.ClsLogger.Levels.DEBUG);
		}

		private void OnUsbSIEventHandler(object sender, UsbSessionInterruptEventArgs e)
		{
            Logger.ClsLogger.Event("UsbSessionInterruptEventHandler", Identity.SerialNum, e + "",
                Logger.ClsLogger.Levels.DEBUG);
		}

		/// <summary>
		/// Delegate instances kept in fields so the same objects are passed to AddEventHandler;
		/// InitialiseDelegates fills them.
		/// </summary>
		private VisaEventHandler VisaEHandler;
		private GpibInterfaceEventHandler GIEventHandler;
		private VxiBackplaneEventHandler VBEventHandler;
		private MessageBasedSessionEventHandler MbsEventHandler;		
		private SerialSessionEventHandler SSEventHandler;
		private VxiSessionEventHandler VSEventHandler;
		private PxiSessionEventHandler PSEventHandler;
		private VxiSessionVxiVmeInterruptEventHandler VxiVmeInterruptEventHandler;
		private UsbRawEventHandler UsbREventHandler;
		private UsbRawInterruptEventHandler UsbRIEventHandler;
		private UsbSessionEventHandler UsbSEventHandler;
		private UsbSessionInterruptEventHandler UsbSIEventHandler;
		private GpibInterfaceControllerInChargeEventHandler GpibCICEventHandler;
		private VxiSessionSignalProcessorEventHandler SignalProcessorEventHandler;
		private GpibInterfaceTriggerEventHandler GITriggerEventHandler;
		private VxiBackplaneTriggerEventHandler VBTriggerEventHandler;
		private VxiSessionTriggerEventHandler	VSTriggerEventHandler;
        /// <summary>
        /// Bit flags tested against the :DSR? status word. Poll tests only DVL and NDV, which end
        /// polling, and OVA and OVV, which map to the overrange statuses.
        /// </summary>
        internal enum PM1DataStatus
        {
            DVL = 0x1,
            NDV = 0x2,
            AVF = 0x4,
            OVA = 0x8,
            OVV = 0x10,
            END = 0x11,
        }


        /// <summary>
        /// Each call creates new delegate instances and replaces any earlier ones in the fields.
        /// </summary>
        private void InitialiseDelegates()

        {
            this.GpibCICEventHandler = new GpibInterfaceControllerInChargeEventHandler(this.OnCICEventHandler);
            this.SignalProcessorEventHandler = new VxiSessionSignalProcessorEventHandler(this.OnVxiSignalProcessorEventHandler);
            this.GITriggerEventHandler = new GpibInterfaceTriggerEventHandler(this.OnGpibInterfaceTriggerEventHandler);
            this.VBTriggerEventHandler = new VxiBackplaneTriggerEventHandler(this.OnVxiBackplaneTriggerEventHandler);
            this.VSTriggerEventHandler = new VxiSessionTriggerEventHandler(this.OnVxiSessionTriggerEventHandler);
            this.VisaEHandler = new VisaEventHandler(this.OnVisaEventHandler);
            this.GIEventHandler = new GpibInterfaceEventHandler(this.OnGIEventHandler);
            this.VBEventHandler = new VxiBackplaneEventHandler(this.OnVBEventHandler);
            this.MbsEventHandler = new MessageBasedSessionEventHandler(this.OnMbsEventHandler);
            this.SSEventHandler = new SerialSessionEventHandler(this.OnSSEventHandler);
            this.VSEventHandler = new VxiSessionEventHandler(this.OnVSEventHandler);
            this.PSEventHandler = new PxiSessionEventHandler(this.OnPSEventHandler);
            this.VxiVmeInterruptEventHandler = new VxiSessionVxiVmeInterruptEventHandler(this.OnVxiVmeInterruptEventHandler);
            this.UsbREventHandler = new UsbRawEventHandler(this.OnUsbREventHandler);
            this.UsbRIEventHandler = new UsbRawInterruptEventHandler(this.OnUsbRIEventHandler);
            this.UsbSEventHandler = new UsbSessionEventHandler(this.OnUsbSEventHandler);
            this.UsbSIEventHandler = new UsbSessionInterruptEventHandler(this.OnUsbSIEventHandler);
        }
		#endregion
	}
}
