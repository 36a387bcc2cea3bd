/*
 * Static application-wide state and helpers: ReadConfig fills file paths, log level and
 * recent-file names from application settings, WriteFilesConfig saves the recent list back, and
 * RegMainWindow stores the main window and its status-bar controls. WriteTitle, FlashingError and
 * the status helpers write through those stored references, so RegMainWindow has to run before any
 * of them or they fail with a NullReferenceException. OverRangeError reads each instrument's last
 * measurement status together with ProgramMode and the running flags and picks one status-bar
 * message. The show and hide status helpers move themselves onto the UI thread when called from
 * another thread.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Collections.Generic;


using PowerStudio.UserData;
using PowerLink;
using System.Windows.Threading;


namespace PowerStudio
{
    public static class ClsGlobal
    {
        //declared at main window load
        public static PowerStudio.Error.CommsErrorWindow aCommsErrorWindow;
        public static PowerStudio.Error.ErrorWindow aErrorWindow;
        //global pointer to main window
        public static MainWindow MainWnd;
        //Main window objects to be updated
        public static TextBlock ReadyTextBlock;
        public static ProgressBar StatusProgessBar;
        public static Button ProgressCancelButton;
        public static SolidColorBrush FlashBrush;
        #region delegates
        private static BackgroundWorker StatusWorker = new BackgroundWorker();
        /// <summary>
        /// Each delegate matches the signature of a helper that re-invokes itself through the main
        /// window's Dispatcher: showing progress, hiding progress and showing a message.
        /// </summary>
        public delegate void updateProgressCallBack(object Context, string property);
        public delegate void hideProgressCallBack();
        public delegate void updateMessageCallBack(string msg);
        #endregion
        //information used throughout the program
        public static string LogFile;
        public static string ProgDataFile;
        public static string SettingsFile;
        public static int LogLevel;
        /// <summary>
        /// Filled by ReadConfig from the comma-joined setting; entries keep the double quotes that
        /// WriteFilesConfig writes, so stored text "\"a.xml\",\"b.xml\"" gives two entries that are
        /// still quoted, and an empty setting gives one empty entry.
        /// </summary>
        public static string[] RecentFiles;
        public static List<string> ChartList = new List<string>();

        public enum ChartTypeEnum
        {
            None = 0,
            Harmonics = 1,
            Waveform = 2
        }

        public enum ConnectionsEnum
        {
            RS232 = 0,
            USB = 1,
            GPIB = 2,
            Ethernet = 3
        }

        #region ReadXMLConfig
        /// <summary>
        /// Sets up global variables from captured FormHost and Config files 
        /// </summary>
        public static void ReadConfig()
        {
            // Every step sits in one try block, so the first failure stops the rest: a LogLevel
            // text that is not a number throws in Convert.ToInt32 and leaves RecentFiles unset,
            // while the paths assigned before it keep their values.
            try
            {
                string AppData = App.GetAndCreateUserAppDataPath();

                // The app-data path and the file name are joined by plain string concatenation, so
                // any separator between them has to come from the returned path; Trim strips only
                // leading and trailing double quotes.
                LogFile = AppData + Properties.Settings.Default.LogFile.Trim(new char[] { '\"' });
                SettingsFile = AppData + Properties.Settings.Default.SettingsFile.Trim(new char[] { '\"' });
                // ProgDataFile gets no app-data prefix and is used as the setting gives it.
                ProgDataFile = Properties.Settings.Default.ProgDataFile.Trim(new char[] { '\"' });
                // With the default setting "5" this yields 5.
                LogLevel = Convert.ToInt32(Properties.Settings.Default.LogLevel.Trim(new char[] { '\"' }));
                RecentFiles = Properties.Settings.Default.RecentFiles.Split(new char[] { ',' });
            }
            catch (Exception)
            {
                //If exception occurs, we should continue
            }
        }
        /// <summary>
        /// Stores each recent entry's LongFileName in double quotes, comma-separated, in the
        /// user-scoped RecentFiles setting and saves it; an empty collection stores an empty
        /// string.
        /// </summary>
        public static void WriteFilesConfig(PowerStudio.UserData.ClsRecents Recents)
        {
            StringBuilder sb = new StringBuilder();
            int count = Recents.RecentOC.Count;
            foreach (UserData.ClsRecent recent in Recents.RecentOC)
            {
                sb.AppendFormat("\"{0}\"", recent.LongFileName);
                // The countdown puts a comma only between items: with recents A and B, count goes
                // 2 to 1 (comma added) then 1 to 0 (none), giving "\"A\",\"B\"".
                count--;
                if (count > 0) sb.Append(",");
            }

            Properties.Settings.Default.RecentFiles = sb.ToString();
            Properties.Settings.Default.Save();
        }

        #endregion
        #region Changing Main Window

        /// <summary>
        /// Call back from main window loaded, provides all necessary internal references for scope
        /// </summary>
        /// <param name="wnd"></param>
        /// <param name="readyTextBlock"></param>
        /// <param name="statProgBar"></param>
        /// <param name="cancel"></param>
        /// <param name="scb"></param>
        public static void RegMainWindow(MainWindow wnd, TextBlock readyTextBlock, ProgressBar statProgBar, Button cancel, SolidColorBrush scb)
        {
            // These references are what WriteTitle, FlashingError and the status helpers use;
            // until this runs they are null.
            MainWnd = wnd;
            ReadyTextBlock = readyTextBlock;
            StatusProgessBar = statProgBar;
            ProgressCancelButton = cancel;
            FlashBrush = scb;
        }
        #endregion

        #region Main Window Titles
        /// <summary>
        /// To ensure consistency with display title, always use this method
        /// </summary>
        /// <param name="fn"></param>
        public static void WriteTitle(string fn)
        {

            // TitleSuffix is stored before the title is built, so InProject turns true as soon as
            // a non-empty suffix is written and false again after WriteTitle(""); a null fn fails
            // at Length.
            TitleSuffix = fn;
            string title = Properties.Resources.ProgPublisher + " " + Properties.Resources.ProgName;
            if (TitleSuffix.Length > 0) MainWnd.Title = (title + " - " + TitleSuffix);
            else MainWnd.Title = title;
        }

        public static string TitleSuffix = "";

        public static bool InProject
        {
            // Depends only on the title suffix, so any non-empty text passed to WriteTitle counts
            // as being in a project.
            get { return TitleSuffix != ""; }
        }
        #region XML
        public static void ProcessTitle(string filename)
        {
            // A filename ending in Demo.xml becomes "Project: Demo", so the window title ends with
            // " - Project: Demo".
            string title = "Project: " + System.IO.Path.GetFileNameWithoutExtension(filename);

            WriteTitle(title);
        }
        #endregion

        #endregion

        #region Status Messages Displays

        public enum ProgramModesEnum
        {
            Setup = 0,
            Measure = 1,
            Test = 2,
            Results = 3
        }
        public static ProgramModesEnum ProgramMode = ProgramModesEnum.Setup;

        public static bool ShouldSave = false;
        /// <summary>
        /// Call this after measurements in any display: updates OVER status when measurements are running
        /// 
        /// </summary>
        public static bool MeasurementsRunningFlag = false;
        /// <summary>
        /// Call this after tests in any display: updates OVER status when measurements are running
        /// </summary>
        public static bool TestsRunningFlag = false;

        public static void OverRangeError()
        {

            // Nothing is shown or changed while MeasurementsRunningFlag is false.
            if (MeasurementsRunningFlag)
            {
                bool V = false;
                bool A = false;
                bool O = false;
                bool VA = false;
                bool over = false;
                foreach (UserData.ClsInstrument i in UserData.ClsSettingData.Instruments)
                {
                    // Instruments without a connection are skipped; each over-range status sets
                    // its own flag plus over, so flags from different instruments add up over the
                    // loop, and each continue moves on to the next instrument.
                    if (i.PMConnection != null)
                        switch (i.PMConnection.LastMeasStatus)
                        {
                            case MeasStatus.StatusNormal: continue;
                            case MeasStatus.StatusDisabled: continue; ;
                            case MeasStatus.StatusConnectionError: continue;
                            case MeasStatus.StatusProcessing: continue;
                            case MeasStatus.StatusVoltOver: V = true; over = true; continue;
                            case MeasStatus.StatusCurrOver: A = true; over = true; continue;
                            case MeasStatus.StatusVAOver: O = true; over = true; continue;
                            case MeasStatus.StatusVoltCurrOver: VA = true; over = true; continue;
                            default: continue;
                        }
                }
                // Voltage over on one instrument and current over on another are merged into O,
                // the same flag StatusVAOver sets; instrument 1 at StatusVoltOver and instrument 2
                // at StatusCurrOver in Measure mode flash "Voltage and Current Over Range".
                if (V == true)
                    if (A == true) O = true;
                // Flashing happens only in Measure or Test mode, checking O first, then VA, then
                // V, then A, and the return keeps the running message from overwriting it; in
                // Setup mode an over-range falls through to the running message.
                if (ClsGlobal.ProgramMode == ProgramModesEnum.Measure || ClsGlobal.ProgramMode == ProgramModesEnum.Test)
                    if (over == true)
                    {
                        if (O) FlashingError("Voltage and Current Over Range");
                        else if (VA) FlashingError("Voltage or Current Over Range");
                        else if (V) FlashingError("Voltage Over Range");
                        else if (A) FlashingError("Current Over Range");
                        return;
                    }
                // Reached when nothing is over range or the mode is Setup; Results mode returns
                // without touching the status bar, and TestsRunningFlag only chooses the wording.
                switch (ClsGlobal.ProgramMode)
                {
                    case ProgramModesEnum.Setup:
                        if (TestsRunningFlag) ClsGlobal.ShowStatusMessage("A test is running: press stop to edit");
                        else ClsGlobal.ShowStatusMessage("Measurements are running: press stop to edit");
                        break;
                    case ProgramModesEnum.Measure:
                        if (TestsRunningFlag) ClsGlobal.ShowStatusMessage("Test running");
                        else ClsGlobal.ShowStatusMessage("Measurements running");
                        break;
                    case ProgramModesEnum.Test:
                        ClsGlobal.ShowStatusMessage("Test running");
                        break;
                    default:
                        return;
                }
            }
        }
        /// <summary>
        /// Starts the main window's message timer, colours the status text with FlashBrush and
        /// replaces the "xStatus" resource with msg; it has no dispatcher check, so it must be
        /// called on the UI thread.
        /// </summary>
        public static void FlashingError(string msg)
        {
            MainWnd.MessageTimer.StartMsgTimer();
            ReadyTextBlock.Foreground = FlashBrush;
            // Removing first matters because adding a key already present in the resource
            // dictionary throws, while removing a missing key does nothing.
            MainWnd.Window.Resources.Remove("xStatus");
            MainWnd.Window.Resources.Add("xStatus", msg);
        }

        public static void ShowStatusProgressBar(Object Context, string property)
        {
            //thread safe code for accessing the ui
            if (!StatusProgessBar.Dispatcher.CheckAccess())
            {
                // From another thread the method re-runs itself through the main window's
                // Dispatcher with the same arguments, blocking the caller until it finishes, then
                // returns.
                MainWnd.Dispatcher.Invoke(new updateProgressCallBack(ShowStatusProgressBar), new object[] { Context, property });
                return;
            }
            StatusProgessBar.DataContext = Context;
            // Value is bound to the property path on Context, so the bar follows that property as
            // long as Context raises change notifications; the cancel button is shown alongside.
            StatusProgessBar.SetBinding(ProgressBar.ValueProperty, property);
            StatusProgessBar.Visibility = Visibility.Visible;
            ProgressCancelButton.Visibility = Visibility.Visible;
        }

        public static void HideStatusProgressBar()
        {
            //thread safe code for accessing ui
            if (!StatusProgessBar.Dispatcher.CheckAccess())
            {
                MainWnd.Dispatcher.Invoke(new hideProgressCallBack(HideStatusProgressBar), new object[] { });
                return;
            }

            // Collapsed also frees the layout space the bar and the button took.
            StatusProgessBar.Visibility = Visibility.Collapsed;
            ProgressCancelButton.Visibility = Visibility.Collapsed;
        }
        public static void ShowStatusMessage(string msg)
        {
            //thread safe code for accessing ui
            if (!ReadyTextBlock.Dispatcher.CheckAccess())
            {
                MainWnd.Dispatcher.Invoke(new updateMessageCallBack(ShowStatusMessage), new object[] { msg });
                return;
            }

            // Resets the colour to the normal system text brush, so a flashing or red message is
            // replaced in both text and colour by the next plain message.
            ReadyTextBlock.Foreground = SystemColors.ControlTextBrush;
            MainWnd.Window.Resources.Remove("xStatus");
            MainWnd.Window.Resources.Add("xStatus", msg);
        }

        public static void ShowRedStatusMessage(string msg)
        {
            //thread safe code for accessing ui
            if (!ReadyTextBlock.Dispatcher.CheckAccess())
            {
                MainWnd.Dispatcher.Invoke(new updateMessageCallBack(ShowRedStatusMessage), new object[] { msg });
                return;
            }
            
            ReadyTextBlock.Foreground = Brushes.Red;
            MainWnd.Window.Resources.Remove("xStatus");
            MainWnd.Window.Resources.Add("xStatus", msg);
        }
        #endregion

        public static bool UploadedOnStartButton = false;

        public static double ImageOpacity = 0.5;
    }
}
