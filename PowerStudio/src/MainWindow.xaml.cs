/*
 * Main ribbon window that ties the program's modes together: the Setup, Measure, Test and Results
 * ribbon tabs each put a different frame into mainGrid through DisplayApplicationContext. Project
 * files (.vpm) and the application settings file are read and written through ClsSettingData.
 * SaveCheck asks the user before unsaved work is replaced, and a ten-slot recent-files gallery is
 * kept in step. Start calls Upload, which pushes the on-screen settings to every instrument and
 * tracks their progress in ConfigProgressChanged; when all finish, the global running flags are
 * set, while Stop cancels configuration, closes the links and re-enables editing. Most shared
 * state lives in static ClsGlobal and ClsSettingData members.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using PowerStudio.About;
using PowerStudio.Chart2D;
using PowerStudio.Dialogs;
using PowerStudio.Test;
using PowerStudio.Error;
using PowerStudio.Logger;
using PowerStudio.Measure;
using PowerStudio.ProgramData;
using PowerStudio.Reports;
using PowerStudio.Setup;
using PowerStudio.Setup.PresentationFrame;
using PowerStudio.Help;
using System.Windows.Controls.Primitives;
using PowerStudio.Util;
using PowerStudio.Setup.Panels;
using PowerStudio.Properties;
using PowerStudio.UserData;
using System.Windows.Controls.Ribbon;

namespace PowerStudio
{
	public partial class MainWindow : System.Windows.Controls.Ribbon.RibbonWindow, INotifyPropertyChanged
	{

        #region Events

        /// <summary>
        /// Static, so subscribers hear every reload of setting data from any MainWindow; it is
        /// raised after ClsSettingData.ReadXML in both LoadSettings and Open.
        /// </summary>
        public static event EventHandler SettingDataLoaded;
        #endregion
        
        #region initialization    
	    /// <summary>
	    /// Builds the window and its global error pop-ups. Settings, logging and instruments are
	    /// not touched here; that work waits for the first Loaded event in Window_Loaded.
	    /// </summary>
	    public MainWindow()
		{
            // force . in floating point 
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			// The culture is set before InitializeComponent so values parsed or formatted while
			// the XAML loads already use the invariant culture, with '.' as the decimal mark.
			this.InitializeComponent();

            // Must follow InitializeComponent because RegisterName needs the window's name scope;
            // the flashing brush is later handed to ClsGlobal.RegMainWindow.
            InitAnimation();

            // One error window of each kind is created for the window's whole life and kept in
            // ClsGlobal; Window_Closing calls AllowClose on each before Close.
            ClsGlobal.aCommsErrorWindow = new CommsErrorWindow();
            // A comms error ends in CommsErrorHandler, which either uploads again or stops,
            // depending on the button the user chose.
            ClsGlobal.aCommsErrorWindow.ErrorEvent += new EventHandler(CommsErrorHandler);

            // General errors go to GeneralErrorHandler, which always stops measuring.
            ClsGlobal.aErrorWindow = new ErrorWindow();
            ClsGlobal.aErrorWindow.ErrorEvent += new EventHandler(GeneralErrorHandler);

            // The charting group stays hidden until MeasureFrame.InitChartingRibbonGroup takes it
            // over during the first load.
            chartingRibbonGroup.Visibility = System.Windows.Visibility.Collapsed;
            // setup message timer
            MessageTimer.InitTimer(this);

            // The tooltip and help file name both come from the resource strings, so the product
            // name is not fixed in code.
            HelpButton.ToolTipDescription = "Show " + Properties.Resources.ProgName + " Help";
            // Registers the help file against this window so HelpButton_Click can open it.
            Help.Help.SetFilename(this, Properties.Resources.ProgHelpFile);
		}

        /// <summary>
        /// Field initialisers run before the constructor body, so MessageTimer already exists when
        /// InitTimer is called.
        /// </summary>
        public ClsMessageTimer MessageTimer = new ClsMessageTimer();
        
        /// <summary>
        /// Guards the one-time startup work in Window_Loaded; later Loaded events only reset the
        /// window to a new project.
        /// </summary>
        private bool _FirstRun = true;
        /// <summary>
        /// Path of the open project; empty means no file yet, which makes Save fall through to
        /// SaveAs.
        /// </summary>
        private string _FileName = "";
        /// <summary>
        /// Set false by Save and true by UserSave only after the XML write returns, so Save can
        /// tell whether a file was really written.
        /// </summary>
        private bool _SaveSucceeded = false;
        /// <summary>
        /// Recent-files list; its RecentOC collection feeds the ten gallery slots in
        /// RecentsToRibbon.
        /// </summary>
        private ClsRecents Recents = new ClsRecents();
        /// <summary>
        /// Created once and reused: it is put back into mainGrid each time Setup mode is shown, and
        /// its tab items are cleared and rebuilt on open, new and remove.
        /// </summary>
        private UcSetupTabControlFrame SetupTabControlFrame = new UcSetupTabControlFrame();

        /// <summary>
        /// The single measure frame, shown in Measure mode and also used for charts, the worksheet
        /// grid and CSV snapshots.
        /// </summary>
        public UcMeasureFrame MeasureFrame = new UcMeasureFrame();

        /// <summary>
        /// Starts as a ClsLPSTest; DisplayApplicationContext and the report code cast it back to
        /// ClsLPSTest.
        /// </summary>
        private ClsTestBase _TestObject = new ClsLPSTest();
        /// <summary>
        /// Test object driven by the Test ribbon tab: its instrument and channel come from the test
        /// galleries, and Start, Stop and the config progress handler check TestIsRunning.
        /// </summary>
        public ClsTestBase TestObject
        {
            get
            {
                return _TestObject;
            }
            set
            {
                _TestObject = value;
            }
        }
        /// <summary>
        /// Stays null until something assigns it; the Results tab code checks for null before
        /// showing its frames.
        /// </summary>
        private ClsTestBase _ResultsObject;
        public ClsTestBase ResultsObject
        {
            get => _ResultsObject;
            set => _ResultsObject = value;
        }
        private string _RecentFile = "";
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is the same, so any binding to
        /// RecentFile refreshes.
        /// </summary>
        public string RecentFile
        {
            get
            {
                return _RecentFile;
            }
            set
            {
                _RecentFile = value;
                onPropertyChanged(this, "RecentFile");
            }
        }

        /// <summary>
        /// Static brush shared by every window instance; its colour is animated by FlashStoryboard.
        /// </summary>
        public static SolidColorBrush FlashBrush = new SolidColorBrush();
        public static ColorAnimation FlashColorAnimation = new ColorAnimation();
        public static Storyboard FlashStoryboard = new Storyboard();
        /// <summary>
        /// Animates FlashBrush from white to red and back, 500 ms each way, forever, from the
        /// moment the window is built.
        /// </summary>
        public void InitAnimation()
        {
            // Registering the brush by name lets the storyboard find it through SetTargetName,
            // since a brush is not part of the element tree.
            RegisterName("FlashBrush", FlashBrush);
            FlashColorAnimation.From = System.Windows.Media.Colors.White;
            FlashColorAnimation.To = System.Windows.Media.Colors.Red;
            FlashColorAnimation.RepeatBehavior = RepeatBehavior.Forever;
            FlashColorAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            FlashColorAnimation.AutoReverse = true;

            Storyboard.SetTargetName(FlashColorAnimation, "FlashBrush");
            Storyboard.SetTargetProperty(FlashColorAnimation,
            new PropertyPath(SolidColorBrush.ColorProperty));
            FlashStoryboard.Children.Add(FlashColorAnimation);
            // Beginning with this window as the container makes the name lookup use this window's
            // name scope.
            FlashStoryboard.Begin(this);
        }

        /// <summary>
        /// Startup order matters: configuration first, then logging, which needs the log file and
        /// level from it, then error tables, ribbon galleries and recent files, then settings and
        /// instruments, and only then registration of the status controls with ClsGlobal.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can fire more than once for a window, so the one-time setup is fenced off
                // here.
                if (_FirstRun)
                {
                    _FirstRun = false;

                    // read config files first    
                    ClsGlobal.ReadConfig();

                    // start log
                    ClsLogger.Init(Properties.Resources.ProgName, ClsGlobal.LogFile, ClsGlobal.LogLevel);
                    // The instrument library gets its own logger with the same name, file and
                    // level as the program log.
                    PowerLink.ClsInstManager.InitLogger(Properties.Resources.ProgName, ClsGlobal.LogFile, ClsGlobal.LogLevel);

                    ClsError.Init();
                    ClsCommsError.Init();
                    // The galleries must hold their items before SetRibbonConfigs tries to select
                    // values in them.
                    InitCombo();
                    InitRecentFiles();

                    ClsProgData.Init();

                    // this will read settings and create the instruments 
                    LoadSettings();

                    // now that the program files are set we can register them and start file operations  
                    ClsGlobal.RegMainWindow(this, readyTextBlock, statusProgressBar, cancelButton, FlashBrush);

                    // An empty title argument; Open and newMenuItem_Click later pass a file name
                    // or "New Project".
                    ClsGlobal.WriteTitle("");
                    MeasureFrame.InitChartingRibbonGroup(chartingRibbonGroup, displayRibbonGroup);
                    // Runs after LoadSettings so the galleries and the zero-blanking box show the
                    // loaded MeasConfig values.
                    SetRibbonConfigs();

                    ClsGlobal.ShowStatusMessage("Ready");
                }
                // Runs on every Loaded event: Setup mode, tabs built from the current instruments,
                // and the worksheet grid filled from the setting data without starting
                // measurements.
                SetMainWindowAsNew();
                MeasureFrame.worksheetPanel.InitFromSettingData();
                MeasureFrame.DisplayDataGridWithoutRunning(false);
            } catch(Exception x)
            {
                // Any startup failure is only logged, at FATAL level; the window still opens,
                // possibly partly set up.
                ClsLogger.Error("MainWindow", "Window_Loaded", x.Message, ClsLogger.Levels.FATAL);
            }
        }

        /// <summary>
        /// Reloads the application settings file, not the project file, then tells subscribers of
        /// SettingDataLoaded. Used at startup and by Revert.
        /// </summary>
        public void LoadSettings()
        {
            ClsSettingData.ReadXML(this, ClsGlobal.SettingsFile);
            // The null check skips the raise when nobody has subscribed.
            if (SettingDataLoaded != null)
                SettingDataLoaded(this, new EventArgs());
        }

        /// <summary>
        /// Shows the integrator ribbon group when any instrument reports an active integrator, and
        /// hides it otherwise; with no instruments it stays hidden. Called from Upload after the
        /// screen settings are read.
        /// </summary>
        private void ControlIntegratorButtons()
        {
            bool bIntegratorActive = false;
            foreach (ClsInstrument instrument in ClsSettingData.Instruments)
            {
                if (instrument.IsIntegratorActive())
                {
                    bIntegratorActive = true;
                    // One active instrument is enough, so the scan stops early.
                    break;
                }
            }
            if (bIntegratorActive)
                integratorRibbonGroup.Visibility = System.Windows.Visibility.Visible;
            else
                integratorRibbonGroup.Visibility = System.Windows.Visibility.Collapsed;

        }

        /// <summary>
        /// Pushes MeasConfig into the ribbon controls. Averaging value 0 is shown as "Auto", the
        /// reverse of the mapping in averagingRibbonGallery_SelectionChanged; for example a stored
        /// 16 selects the "16" item.
        /// </summary>
        private void SetRibbonConfigs()
        {
            // Averaging 
            if (ClsSettingData.MeasConfig.AveragingValue == 0)
                averagingRibbonGallery.SelectedValue = "Auto";
            else
                averagingRibbonGallery.SelectedValue = ClsSettingData.MeasConfig.AveragingValue.ToString();
               

            // Only the significant-figure selection is guarded: a failure is logged and the other
            // controls are still set.
            try
            {
                sigFigRibbonGallery.SelectedValue = ClsSettingData.MeasConfig.SigFig.ToString();
            }
            catch (Exception x)
            {
                ClsLogger.Error("MainWindow", "Window_Loaded dec plc", x.Message, ClsLogger.Levels.FATAL);
            }

            // ZeroBlanking
            ZeroBlankingRibbonCheckBox.IsChecked = ClsSettingData.MeasConfig.ZeroBlanking;
        }

        /// <summary>
        /// Fills the galleries once: significant figures "3" to "7", and averaging "Auto" followed
        /// by "1" to "64". The averaging gallery therefore holds 65 items, and a stored averaging
        /// of 0 maps to "Auto".
        /// </summary>
        private void InitCombo()
        {
            // Sigfig numbers 3-7
            for (int i = 3; i <= 7; i++)
            {
                // add item to  list-gallery
                RibbonGalleryItem rgi = new RibbonGalleryItem();
                rgi.Content = i.ToString();
                sigFigRibbonGalleryCategory.Items.Add(rgi);
            }

            // averaging numbers
            RibbonGalleryItem irgi = new RibbonGalleryItem();
            irgi.Content = "Auto";
            averagingRibbonGalleryCategory.Items.Add(irgi);
            for (int i = 1; i <= 64; i++)
            {
                // add item to  list-gallery
                RibbonGalleryItem rgi = new RibbonGalleryItem();
                rgi.Content = i.ToString();
                {
                    averagingRibbonGalleryCategory.Items.Add(rgi);
                }
            }
        }

        /// <summary>
        /// Rebuilds the recent-file objects from ClsGlobal.RecentFiles, which ClsGlobal.ReadConfig
        /// loads before this runs.
        /// </summary>
        private void InitRecentFiles()
        {
            // Load recent file list OC as objects
            Recents.RecentOC.Clear();
            string fileName;
            string shortFileName;
            foreach (string s in ClsGlobal.RecentFiles)
            {
                // Blank entries are skipped, so they take no gallery slot.
                if (s.Length == 0)
                    continue; 
                // Trim removes double quotes only at the two ends, so "\"C:\\a b.vpm\"" becomes
                // C:\a b.vpm, with the short name a b.vpm.
                fileName = s.Trim(new char[] { '"' });
                shortFileName = System.IO.Path.GetFileName(fileName);
                Recents.RecentOC.Add(new ClsRecent(fileName, shortFileName));
            }

            // Ties the gallery slots to the freshly built list.
            RecentsToRibbon(); 
        }
        #endregion
      
        #region "File Commands (app and Ribbon)"

        /// <summary>
        /// Returns the window to a new-project state in Setup mode. The run buttons are turned off
        /// first; CheckButtonVisibility then turns upload and start back on when CreateSetupTabs
        /// has produced at least one tab.
        /// </summary>
        private void SetMainWindowAsNew()
        {
            ClsGlobal.ProgramMode = ClsGlobal.ProgramModesEnum.Setup;
            stopButton.Visibility = System.Windows.Visibility.Collapsed;
            uploadRibbonButton.IsEnabled = false;
            startRibbonButton.IsEnabled = false;
            stopRibbonButton.IsEnabled = false;

            // Adds a setup tab for each instrument now in ClsSettingData.
            ClsSettingData.Instruments.CreateSetupTabs(SetupTabControlFrame);
            DisplayApplicationContext();
            CheckButtonVisibility();
        }

        /// <summary>
        /// Writes the current settings, including the worksheet formula columns, to the application
        /// settings file. A failure is only logged at WARN, so closing or uploading goes on.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                // The screen values must be read into the instruments before the write, or edits
                // still pending in the panels would be lost.
                AppBarCopyForSave();
                ClsSettingData.WriteXML(this, ClsGlobal.SettingsFile, MeasureFrame.worksheetPanel.CalcData.CalcFormulaDict, MeasureFrame.worksheetPanel.CalcData.FirstFormulaColumn);
            }
            catch (Exception x)
            {
                ClsLogger.Error("SaveSettings", "", x.Message, ClsLogger.Levels.WARN);
            }
        }

        /// <summary>
        /// Ends the application directly through Application.Shutdown, unlike exitMenuItem_Click,
        /// which closes this window.
        /// </summary>
        private void CloseProgram()
        {
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Closing is cancelled when the save prompt is cancelled, or when the busy prompt is
        /// refused while results are being written; otherwise recent files and settings are
        /// written, the error windows are released and the log is finished.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            

            bool? bRetVal = false;
            if (ClsGlobal.InProject)
            {
                // Only an open project is checked for unsaved changes; a true answer saves to the
                // current file, or asks for a name when there is none.
                bRetVal = SaveCheck();
                if (bRetVal == true && bRetVal != null)
                    Save();
            }

            // Because of short-circuit evaluation, BusyCheck is skipped once the save prompt is
            // cancelled, so the user never sees two dialogs.
            if (bRetVal == null || BusyCheck() == false)
            {
                e.Cancel = true;
                return;
            }
            // The recent list is written before the settings, so a failed settings write still
            // keeps the recent files.
            ClsGlobal.WriteFilesConfig(Recents);

            // write app settings
            SaveSettings();

            // AllowClose is called before Close on each error window; the close order must keep
            // this pairing.
            ClsGlobal.aCommsErrorWindow.AllowClose();
            ClsGlobal.aCommsErrorWindow.Close();
            ClsGlobal.aErrorWindow.AllowClose();
            ClsGlobal.aErrorWindow.Close();

            // Logging stops last, so the steps above can still write to the log.
            ClsLogger.Final();

        }

        /// <summary>
        /// Prompts to save, then wipes the window back to an empty project. A cancelled prompt
        /// aborts the whole reset; a yes always opens the Save As dialog, even when the project
        /// already has a file name.
        /// </summary>
        private void newMenuItem_Click(object sender, RoutedEventArgs e)
        {
            bool? bRetVal = SaveCheck();
            if (bRetVal == null)
                return;
            if (bRetVal == true && bRetVal != null)
                SaveAs();

            // main window all reset
            mainGrid.Children.Clear();
            

            // clear the settings
            ClsSettingData.ClearAll();

            // clear all charts
            ClsChartController.ClearAllCharts(MeasureFrame);

            // With no instruments left after ClearAll, removing the old tab items leaves
            // CreateSetupTabs with nothing to add, so the intro label shows instead.
            SetupTabControlFrame.mainTabControl.Items.Clear();

            SetMainWindowAsNew();
            MeasureFrame.worksheetPanel.CalcData.ClearAllData();
            MeasureFrame.DisplayDataGridWithoutRunning(false);
            // title
            ClsGlobal.WriteTitle("New Project");
            // Forgetting the file name makes the next Save ask for a name.
            _FileName = "";

        }

        /// <summary>
        /// Pulls the on-screen values into the instrument objects, then records them with
        /// CopySettingsToOrigSave; both write paths call this before ClsSettingData.WriteXML.
        /// </summary>
        private void AppBarCopyForSave()
        {
            ClsSettingData.Instruments.ReadAllInstrumentsFromScreen();

            ClsSettingData.Instruments.CopySettingsToOrigSave();
       }

        /// <summary>
        /// Returns false when there is nothing to save or the user says no, true when the user
        /// wants to save, and null when the dialog is cancelled. Callers treat null as "abort the
        /// action".
        /// </summary>
        private bool? SaveCheck()
        {
            bool? bRetVal = false;
            bool bHasChanged = true;
            // The screen values are read first so the change test sees edits still in the panels.
            ClsSettingData.Instruments.ReadAllInstrumentsFromScreen();
            bHasChanged = ClsSettingData.Instruments.HasChangedForSave();
            // A change to the chart tabs alone is enough to count as a change.
            bHasChanged |= MeasureFrame.chartTabControl.HasChanged;
            // With no setup tabs, instrument and chart changes are ignored, but a raised
            // ClsGlobal.ShouldSave still brings up the prompt.
            if (SetupTabControlFrame.mainTabControl.Items.Count < 1)
                bHasChanged = false; 
            if (bHasChanged || ClsGlobal.ShouldSave)
            {
                SaveCheckWindow saveCheck = new SaveCheckWindow();
                bRetVal = saveCheck.ShowDialog();

                // Cancel wins over the dialog result, so a cancelled dialog reports null, not
                // false.
                if (saveCheck.IsCancelled)
                    bRetVal = null;
            }
            return bRetVal; 
        }

        /// <summary>
        /// Returns true at once unless ClsResultsDatabase is writing results; in that case the
        /// user's answer to the busy dialog decides whether to go on.
        /// </summary>
        private bool BusyCheck()
        {
            bool bRetVal = true;
            if (ClsResultsDatabase.WritingResults)
            {
                BusyCheckWindow busyCheck = new BusyCheckWindow();
                bRetVal = (bool) busyCheck.ShowDialog();
            }
            return bRetVal; 
        }

        /// <summary>
        /// Same save prompt as New; after a save, or after the user declines, the user picks a .vpm
        /// file, and nothing is opened when that dialog is dismissed.
        /// </summary>
        private void openMenuItem_Click(object sender, RoutedEventArgs e)
        {
            bool? bRetVal = SaveCheck();
            if (bRetVal == null)
                return;

            if (bRetVal == true && bRetVal != null)
                SaveAs();

            OpenFileDialog dlg = new OpenFileDialog();
            // The filter label starts with the publisher name from resources; only *.vpm files are
            // listed.
            dlg.Filter = Properties.Resources.ProgPublisher + @" File (.vpm)|*.vpm";
            bool? result = dlg.ShowDialog();
            if (result != null && (bool)result)
                Open(dlg.FileName);
        }

        /// <summary>
        /// Loads a project file into ClsSettingData, replaces the setup tabs, and resets the
        /// worksheet data. The file is read before any tab is removed, so a failed read leaves the
        /// old tabs on screen.
        /// </summary>
        private void Open(string fileName)
        {
            ClsGlobal.ShowStatusMessage("Ready");
            ClsSettingData.ReadXML(this, fileName);
            if (SettingDataLoaded != null)
                SettingDataLoaded(this, new EventArgs());
                
            ClsGlobal.ProcessTitle(fileName);
            _FileName = fileName;
            // The old tab items are cleared before CreateSetupTabs, so tabs from the previous
            // project are not kept.
            SetupTabControlFrame.mainTabControl.Items.Clear();
            ClsSettingData.Instruments.CreateSetupTabs(SetupTabControlFrame);
            // The ribbon display values are applied only when the file gave at least one
            // instrument tab; otherwise the galleries keep their old selections.
            if (SetupTabControlFrame.mainTabControl.Items.Count > 0)
            {
                SetupTabControlFrame.mainTabControl.SelectedIndex = 0;
                SetRibbonConfigs();
            }


            CheckButtonVisibility();
            DisplayApplicationContext();
            // Old worksheet rows are cleared before the worksheet is rebuilt from the new setting
            // data.
            MeasureFrame.worksheetPanel.CalcData.ClearAllData();
            MeasureFrame.worksheetPanel.InitFromSettingData();
            MeasureFrame.DisplayDataGridWithoutRunning(false);
        }

        /// <summary>
        /// Enables the file and run buttons only when setup tabs exist. In both cases the stop
        /// controls end disabled or collapsed, because nothing is running straight after setup
        /// changes.
        /// </summary>
        private void CheckButtonVisibility()
        {
            if (SetupTabControlFrame.mainTabControl.Items.Count > 0)
            {
                newMenuItem.IsEnabled = true;
                saveMenuItem.IsEnabled = true;
                saveAsMenuItem.IsEnabled = true;
                stopButton.Visibility = System.Windows.Visibility.Collapsed;
                uploadRibbonButton.IsEnabled = true;
                startRibbonButton.IsEnabled = true;
                stopRibbonButton.IsEnabled = false;
            }
            else // mainTabControl.Items.Count < 1
            {
                newMenuItem.IsEnabled = false;
                saveMenuItem.IsEnabled = false;
                saveAsMenuItem.IsEnabled = false;
                stopButton.Visibility = System.Windows.Visibility.Collapsed;
                uploadRibbonButton.IsEnabled = false;
                startRibbonButton.IsEnabled = false;
                stopRibbonButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Swaps the tab control for the intro label when there are no instruments, so an empty tab
        /// strip is never shown.
        /// </summary>
        private void TabVisibilityCheck()
        {
            if (SetupTabControlFrame.mainTabControl.Items.Count <= 0)
            {
                SetupTabControlFrame.mainTabControl.Visibility = System.Windows.Visibility.Collapsed;
                SetupTabControlFrame.introLabel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                SetupTabControlFrame.mainTabControl.Visibility = System.Windows.Visibility.Visible;
                SetupTabControlFrame.introLabel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Save, saveRibbonButton, saveMeasRibbonButton and the quick-access button all lead to the
        /// same Save method.
        /// </summary>
        private void saveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }


        private void saveAsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SaveAs(); 
        }

        /// <summary>
        /// The About box is modal and owned by this window.
        /// </summary>
        private void aboutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            WPFAboutBox box = new WPFAboutBox(this);
            box.ShowDialog();
        }

        /// <summary>
        /// Goes through Close, so Window_Closing still runs its save prompt and clean-up; BusyCheck
        /// here is asked before that.
        /// </summary>
        private void exitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (BusyCheck())
                Close();
        }

        /// <summary>
        /// Asks only BusyCheck and then shuts the application down.
        /// </summary>
        private void RibbonApplicationMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (BusyCheck())
                CloseProgram();
        }
 
        #endregion

        #region "Setup Application Commands (app and Ribbon))"
        private void saveRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }
        #endregion
        
        #region "Results Mode Commands (Ribbon)"

        /// <summary>
        /// The wait cursor covers the results write; OverrideCursor is then set to Arrow rather
        /// than cleared to null.
        /// </summary>
        private void saveResultsRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            ResultsObject.WriteTestResults();
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// A true result from the test data dialog turns on the results report, details and save
        /// controls; false or null leaves them as they are.
        /// </summary>
        private void manageResultsRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            TestDataWindow window = new TestDataWindow();

            bool? ret = window.ShowDialog();
            if (ret != null)
            {
                if (ret == true && ret != null)
                {
                    resultsReportsRibbonGroup.Visibility = System.Windows.Visibility.Visible;
                    resultsDtailsRibbonGroup.Visibility = System.Windows.Visibility.Visible;
                    resultsSaveRibbonButton.IsEnabled = true;
                }
            }
        }

        #endregion
        
        #region "Common Setup/Measure Operations (app and Ribbon)

        /// <summary>
        /// Opens the connect dialog. Afterwards the first tab is selected when tabs exist but none
        /// is selected, and the tab and button states are refreshed.
        /// </summary>
        private void addRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ClsGlobal.ShowStatusMessage("Ready");
                ConnectInstrumentWindow ciw = new ConnectInstrumentWindow();
                ciw.ShowDialog();

                if (SetupTabControlFrame.mainTabControl.SelectedIndex == -1 && SetupTabControlFrame.mainTabControl.Items.Count > 0)
                    SetupTabControlFrame.mainTabControl.SelectedIndex = 0;
                TabVisibilityCheck();
                CheckButtonVisibility();
            }
            catch(Exception x)
            {
                // Any exception is logged at DEBUG and treated as a cancelled dialog; the grid and
                // chart refresh below still run.
                ClsLogger.Error("MainWindow", "addRibbonButton_Click", x.Message, ClsLogger.Levels.DEBUG);
                //assume cancelled from dialog
            }
            // Runs whether or not an instrument was added, so the worksheet and the chart
            // instrument list always match the current setup.
            MeasureFrame.DisplayDataGridWithoutRunning(true);
            ClsChartController.UpdatePMCombo(MeasureFrame);
        }

        /// <summary>
        /// ShouldSave and the chart HasChanged flag are cleared only when a file was actually
        /// written.
        /// </summary>
        private void Save()
        {
            // Cleared first so that a cancelled Save As dialog or a failed write leaves the flags
            // below untouched.
            _SaveSucceeded = false;
            if (_FileName == "")
            {
                // With no file name yet, SaveAs asks for one; UserSave then sets _SaveSucceeded
                // only if the write works.
                SaveAs();
            }
            else
            {
                UserSave(_FileName); 
            }
            if (_SaveSucceeded)
            {
                ClsGlobal.ShouldSave = false;

                // reset chart tabs HasChanged property
                MeasureFrame.chartTabControl.HasChanged = false; 
            }
        }

        /// <summary>
        /// Asks for a .vpm path, defaulting to "New Project". When the user confirms, the path
        /// becomes the project file, is written, shown in the title and the recent list is written
        /// to the config; a cancel changes nothing.
        /// </summary>
        private void SaveAs()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.FileName = @"New Project";
            dlg.DefaultExt = ".vpm";
            dlg.Filter = Properties.Resources.ProgPublisher + @" File (.vpm)|*.vpm";
            bool? result = dlg.ShowDialog();
            if (result != null && (bool)result)
            {
                _FileName = dlg.FileName;
                // UserSave reports a failed write with a message box, yet the title and
                // recent-files config below are still updated with the new name.
                UserSave(_FileName);
                ClsGlobal.ProcessTitle(_FileName);
                ClsGlobal.WriteFilesConfig(Recents);
            }
        }

        /// <summary>
        /// Writes the project XML to fileName, then moves it into the recent list and the gallery.
        /// Any exception is logged at WARN and shown to the user, and _SaveSucceeded stays false.
        /// </summary>
        public void UserSave(string fileName)
        {
            try
            {
                AppBarCopyForSave();
                ClsSettingData.WriteXML(this, fileName, MeasureFrame.worksheetPanel.CalcData.CalcFormulaDict, MeasureFrame.worksheetPanel.CalcData.FirstFormulaColumn);
                _SaveSucceeded = true;
                // Only a successful write reaches this point, so failed paths never enter the
                // recent list.
                Recents.Add(fileName);
                RecentsToRibbon();
            }
            catch (Exception x)
            {
                ClsLogger.Error("UserSave", "", x.Message, ClsLogger.Levels.WARN);
                System.Windows.MessageBox.Show(x.Message, "Project file error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// There are always exactly ten fixed slots, rgi0 to rgi9, and entries past the tenth are
        /// not shown. An empty slot gets a null ToolTip and Content.
        /// RibbonGalleryItem_MouseDown treats a null ToolTip as an unused slot.
        /// </summary>
        private void RecentsToRibbon()
        {
            RibbonGalleryItem rgi;
            string fileName;
            string longFileName;
            // Each pass picks the matching named gallery item; for example, with three recent
            // files slots 0 to 2 get names and tooltips, and slots 3 to 9 are blanked.
            for (int i = 0; i < 10; i++)
            {
                fileName = "";
                longFileName = "";

                // The slot index past the end of the list gives empty names, which clear the slot
                // below.
                if (i < Recents.RecentOC.Count)
                {
                    fileName = Recents.RecentOC[i].ShortFileName;
                    longFileName = Recents.RecentOC[i].LongFileName;

                }
                else
                {
                    fileName = "";
                    longFileName = "";
                }
                switch (i)
                {
                    case 0:
                        rgi = rgi0;
                        break;
                    case 1:
                        rgi = rgi1;
                        break;
                    case 2:
                        rgi = rgi2;
                        break;
                    case 3:
                        rgi = rgi3;
                        break;
                    case 4:
                        rgi = rgi4;
                        break;
                    case 5:
                        rgi = rgi5;
                        break;
                    case 6:
                        rgi = rgi6;
                        break;
                    case 7:
                        rgi = rgi7;
                        break;
                    case 8:
                        rgi = rgi8;
                        break;
                    case 9:
                        rgi = rgi9;
                        break;
                    // The loop only yields 0 to 9, so the default branch is never reached.
                    default:
                        rgi = rgi0;
                        break;
                }
                // An empty short name blanks the slot even when a long name exists.
                if (fileName == "")
                {
                    rgi.Content = null;
                    rgi.ToolTip = null;
                }
                else
                {
                    // The short name is shown, and the full path is kept in the tooltip, where
                    // RibbonGalleryItem_MouseDown reads it as the file to open.
                    rgi.Content = fileName;
                    rgi.ToolTip = longFileName;
                }
            }
        }

        /// <summary>
        /// Switching ribbon tabs first updates ClsGlobal.ProgramMode from the tab header, then
        /// rebuilds the main area for that mode.
        /// </summary>
        private void Ribbon_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetMode();
            DisplayApplicationContext();
        }

        /// <summary>
        /// Clears mainGrid and both details groups, then adds only the frames for the current mode.
        /// Because everything is cleared first, each frame appears at most once; the Results case
        /// adds nothing when no results object exists.
        /// </summary>
        public void DisplayApplicationContext()
        {
            mainGrid.Children.Clear();
            testDtailsRibbonGroup.Items.Clear();
            resultsDtailsRibbonGroup.Items.Clear(); 
            switch (ClsGlobal.ProgramMode)
            {
                case ClsGlobal.ProgramModesEnum.Setup:
                    mainGrid.Children.Add(SetupTabControlFrame);
                    // Decides between the tab control and the intro label now that the setup frame
                    // is shown.
                    TabVisibilityCheck();

                    // Editing is not possible while a test or measurements run, so the stop button
                    // is shown with a hint; a running test takes priority in the message.
                    if (_TestObject.TestIsRunning)
                    {
                        ClsGlobal.ShowStatusMessage("Test running: press stop to edit");
                        stopButton.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if (ClsGlobal.MeasurementsRunningFlag)
                    {
                        ClsGlobal.ShowStatusMessage("Measurements running: press stop to edit");
                        stopButton.Visibility = System.Windows.Visibility.Visible;
                    }
                    break;
                case ClsGlobal.ProgramModesEnum.Measure:
                    mainGrid.Children.Add(MeasureFrame);
                    // The in-setup stop button has no use here; the Measure tab has its own stop
                    // control.
                    stopButton.Visibility = System.Windows.Visibility.Collapsed;
                   
                    if (_TestObject.TestIsRunning)
                    {
                        ClsGlobal.ShowStatusMessage("Test running");
                        stopButton.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else if (ClsGlobal.MeasurementsRunningFlag)
                    {
                        ClsGlobal.ShowStatusMessage("Measurements running");
                        stopButton.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    break;
                case ClsGlobal.ProgramModesEnum.Test:
                    // The instrument objects are refreshed from the setup screens before the test
                    // frame is shown.
                    ClsSettingData.Instruments.ReadAllInstrumentsFromScreen();
                    testUcStandardsSelection.MainTest = TestObject as ClsLPSTest;
                    // With no test instruments, the run and reset buttons are disabled and no test
                    // frame is added, so the main area stays empty.
                    if (TestObject.TestInstruments.Count > 0)
                    {
                        testrunRibbonButton.IsEnabled = true;
                        testresetRibbonButton.IsEnabled = true;
                        mainGrid.Children.Add(TestObject.UcTestFrame);
                        testDtailsRibbonGroup.Items.Add(TestObject.UcTestDetails);
                        // The list follows the instruments set up; the test's instrument stays
                        // chosen, else the first is.
                        testInstrumentRibbonGalleryCategory.ItemsSource = TestObject.TestInstruments;
                        // Items[0] always exists here because the test instrument count was
                        // checked above; FirstOrDefault returns null when no instrument link
                        // matches TestObject.Instrument, and then the first item is used.
                        testInstrumentRibbonGallery.SelectedItem = testInstrumentRibbonGalleryCategory.Items.Cast<ClsInstrument>()
                            .FirstOrDefault(x => x.PMConnection.PMxxxx == TestObject.Instrument) ?? testInstrumentRibbonGalleryCategory.Items[0];
                        // A running test only updates the status text; the stop button stays
                        // collapsed in this mode.
                        if (_TestObject.TestIsRunning)
                        {
                            ClsGlobal.ShowStatusMessage("Test running");
                            stopButton.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        testrunRibbonButton.IsEnabled = false;
                        testresetRibbonButton.IsEnabled = false;
                    }
                   break;
                case ClsGlobal.ProgramModesEnum.Results:
                    if (ResultsObject != null)
                    {

                        mainGrid.Children.Add(ResultsObject.UcResultsFrame);
                        resultsDtailsRibbonGroup.Items.Add(ResultsObject.UcTestDetails);
                        // The standards selector gets the results as a ClsLPSTest; for other
                        // result types the as-cast gives null.
                        resultsUcStandardsSelection.MainTest = ResultsObject as ClsLPSTest;
                    }
                    break;
                default:
                    ClsGlobal.ShowStatusMessage("Ready");
                    break;
            }
        }

        /// <summary>
        /// Maps the selected tab's header text to a program mode. Only the exact texts Setup,
        /// Measure, Test and Results match; any other header leaves the mode as it was.
        /// </summary>
        private void SetMode()
        {
            RibbonTab rt = (RibbonTab) VTRibbon.Items[VTRibbon.SelectedIndex];
            string tab = rt.Header.ToString();
            switch (tab)
            {
                case "Setup":
                    ClsGlobal.ProgramMode = ClsGlobal.ProgramModesEnum.Setup;
                    break;
                case "Measure":
                    ClsGlobal.ProgramMode = ClsGlobal.ProgramModesEnum.Measure;
                    break;
                case "Test":
                    ClsGlobal.ProgramMode = ClsGlobal.ProgramModesEnum.Test;
                    break;
                case "Results":
                    ClsGlobal.ProgramMode = ClsGlobal.ProgramModesEnum.Results;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region "Ribbon Help Commands "

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            Help.Help.ShowPowerStudioHelp(e);
        }

        private void qatButton_Click(object sender, RoutedEventArgs e)
        {
            Save(); 
        }

        #endregion


        #region "Setup Mode commands (app and Ribbon)"

        /// <summary>
        /// Reloads the application settings file and rebuilds the window from it, throwing away
        /// unsaved screen edits. The wait cursor is cleared to null at the end.
        /// </summary>
        private void revertRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            LoadSettings(); 
            SetMainWindowAsNew();
            MeasureFrame.worksheetPanel.InitFromSettingData();
            MeasureFrame.DisplayDataGridWithoutRunning(false);
            Mouse.OverrideCursor = null;
        }

        private void uploadRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            // The settings are saved first so the file matches what is about to be uploaded.
            SaveSettings(); 
            // False means ConfigProgressChanged will only report "Settings uploaded" instead of
            // starting measurements.
            ClsGlobal.UploadedOnStartButton = false;
            Upload();
        }

        /// <summary>
        /// Removes the instruments chosen in the delete dialog. Each entry holds a serial number,
        /// matched against the setup tabs, and a second string passed on to remove that
        /// instrument's chart. When no tab is left, the project is reset as for New.
        /// </summary>
        private void removeRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ClsGlobal.ShowStatusMessage("Ready");
                DeleteWizardWindow dww = new DeleteWizardWindow();
                bool? ret = dww.ShowDialog();
                if (ret == true)
                {
                    if (dww.IdxList.Count > 0)
                    {
                        // For each chosen entry only the first tab with that serial is removed;
                        // the break also keeps the loop index valid after RemoveAt.
                        foreach (Tuple<string, string> t in dww.IdxList)
                        {
                            for (int i = 0; i < SetupTabControlFrame.mainTabControl.Items.Count; i++)
                            {
                                UcTabItem t2 = (UcTabItem)SetupTabControlFrame.mainTabControl.Items[i];
                                UcSetupFrame t3 = (UcSetupFrame)t2.Content;
                                if (t3.applicationBar.Instrument.Serial == t.Item1)
                                {
                                    SetupTabControlFrame.mainTabControl.Items.RemoveAt(i);
                                    ClsChartController.RemoveChartForPM(this.MeasureFrame, t.Item2);
                                    ClsChartController.UpdatePMCombo(this.MeasureFrame);
                                    break;

                                }
                            }
                        }
                        // Emptying the tab control this way resets the settings and title, just as
                        // New does.
                        if (SetupTabControlFrame.mainTabControl.Items.Count < 1)
                        {
                            // main window all reset
                            this.mainGrid.Children.Clear();

                            // clear the settings
                            ClsSettingData.ClearAll();
                            SetupTabControlFrame.mainTabControl.Items.Clear();
                            SetMainWindowAsNew();
                            ClsGlobal.WriteTitle("");
                        }
                    }
                }
                CheckButtonVisibility();
                // Set on every path, even when the dialog is cancelled, so the next save check
                // always prompts.
                ClsGlobal.ShouldSave = true;
            }
            catch (Exception x)
            {
                // The logged method name is the add handler's name; failures are treated as a
                // cancelled dialog.
                ClsLogger.Error("MainWindow", "addRibbonButton_Click", x.Message, ClsLogger.Levels.DEBUG);
                //assume cancelled from dialog
            }
            MeasureFrame.DisplayDataGridWithoutRunning(true);
        }
    
        #endregion

        #region "Measure Mode commands (app and Ribbon))"

        /// <summary>
        /// Start uploads the settings first and only then disables editing; see Start.
        /// </summary>
        private void startRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            Start();
        }

        private void stopRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void saveMeasRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Writes a snapshot CSV: a title line, a creation line with the long date and time, one
        /// line per instrument with header, serial and firmware, then worksheet headers and the
        /// current rows from CalcData.VtTable.
        /// </summary>
        private void MeasureToCsv()
        {
            try
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.FileName = Properties.Resources.ProgPublisher + "CSV";
                dlg.DefaultExt = ".csv";
                dlg.Filter = @"CSV File (.csv)|*.csv";
                bool? result = dlg.ShowDialog();

                if (result == true)
                {
                    String filename = dlg.FileName;
                    // The file is overwritten, not appended, and written as UTF-8.
                    using (StreamWriter sw = new StreamWriter(filename, false, System.Text.Encoding.UTF8))
                    {
                        sw.WriteLine(Properties.Resources.ProgPublisherFull + " " + Properties.Resources.ProgName + " measurement snap-shot");

                        DateTime dt = DateTime.Now;

                        sw.WriteLine(String.Format("Created, {0}, {1}", dt.ToLongDateString(), dt.ToLongTimeString()));

                        foreach (ClsInstrument instrument in ClsSettingData.Instruments)
                        {
                            StringBuilder line = new StringBuilder();
                            line.Append(String.Format("{0},", instrument.Header.ToString()));
                            line.Append(String.Format("S/N {0},", instrument.Serial.ToString()));
                            line.Append(String.Format("{0}", instrument.Firmware.ToString()));
                            sw.WriteLine(line.ToString());
                        }
                        StringBuilder sb = new StringBuilder();
                        int colcount = 0;
                        // Column 0 is skipped. Column 1's header is written whole; later headers
                        // get a leading comma and lose their first two characters. Headers of
                        // three characters or fewer are dropped. For example, "V1 Urms" gives
                        // ",Urms".
                        foreach (DataGridColumn column in MeasureFrame.worksheetPanel.vtDataGrid.Columns)
                        {
                            if (colcount > 0)
                            {
                                string header = column.Header.ToString();
                                if (header.Length > 3)
                                {
                                    if (colcount > 1)
                                    {
                                        sb.Append(",");
                                        sb.Append(header.Substring(2));
                                    }
                                    else
                                    {
                                        sb.Append(header);
                                    }
                                }
                            }
                            colcount++;
                        }
                        sw.WriteLine(sb.ToString());

                        if (MeasureFrame != null)
                        {
                            foreach (DataRow dr in MeasureFrame.worksheetPanel.CalcData.VtTable.Rows)
                            {
                                sb.Clear();
                                // Item 0 and the last item are left out, and every value written
                                // gets a trailing comma; for example, a row of five items writes
                                // items 1, 2 and 3 as "a,b,c,".
                                for (int i = 1; i < (dr.ItemArray.Length - 1); i++)
                                {
                                    sb.Append(dr[i] + ",");
                                }
                                sw.WriteLine(sb.ToString());
                            }
                        }

                        sw.Close();
                    }

                }
            }
            catch (IOException ex)
            {
                // I/O errors, such as a file held open elsewhere, are shown to the user; any other
                // error is only logged.
                ClsGlobal.aErrorWindow.DoMsg("Csv File error", ex.Message);
                ClsGlobal.aErrorWindow.Show();
            }
            catch (Exception x)
            {
                ClsLogger.Error("MeasureToCsv", "", x.Message, ClsLogger.Levels.WARN);
            }
        }

        private void snapShotRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            MeasureToCsv();
        }

        #endregion

        #region "Setup & Measure Common Ribbon Tab Group handling & Logging"


        #region Recent Files Gallery
        /// <summary>
        /// A filled slot keeps the full path in its tooltip. An existing file is opened after the
        /// usual save prompt; a missing file brings up a dialog, and a true answer removes it from
        /// the list and refreshes the gallery. Empty slots have a null tooltip and do nothing.
        /// </summary>
        private void RibbonGalleryItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RibbonGalleryItem rgi = sender as RibbonGalleryItem;
            if (rgi.ToolTip != null)
            {
                string fileName = rgi.ToolTip.ToString();
                if (File.Exists(fileName))
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                    bool? bRetVal = SaveCheck();
                    // A cancelled save prompt must clear the wait cursor before returning, or it
                    // would stay set.
                    if (bRetVal == null)
                    {
                        Mouse.OverrideCursor = null;
                        return;
                    }

                    if (bRetVal == true && bRetVal != null)
                        SaveAs();

                    Open(fileName);
                    // Focus returns to the main window after the gallery click.
                    this.Focus();

                    Mouse.OverrideCursor = null;
                }
                else
                {
                    RecentFileWindow rfw = new RecentFileWindow(fileName, rgi.Content.ToString());

                    if (rfw.ShowDialog() == true)
                    {
                        Recents.Delete(fileName);
                        RecentsToRibbon();
                    }
                }
            }
        }

        private void RibbonGalleryItem_MouseEnter(object sender, MouseEventArgs e)
        {
            RibbonGalleryItem rgi = sender as RibbonGalleryItem;
            // Content is null for empty slots, so those slots get no hover colour.
            if (rgi.Content != null)
            {
                rgi.Background = System.Windows.Media.Brushes.LightBlue;
            }
        }

        /// <summary>
        /// Restores the normal background for filled slots; empty slots were never highlighted, so
        /// they are left alone.
        /// </summary>
        private void RibbonGalleryItem_MouseLeave(object sender, MouseEventArgs e)
        {
            RibbonGalleryItem rgi = sender as RibbonGalleryItem;
            if (rgi.Content != null)
            {
                rgi.Background = System.Windows.Media.Brushes.AliceBlue;
            }
        }
        #endregion Recent Files Gallery



        /// <summary>
        /// Adds a waveform chart tab; any exception from AddTab is caught and dropped, so the click
        /// then has no effect.
        /// </summary>
        private void waveformRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            try { 
            MeasureFrame.chartTabControl.AddTab(ClsGlobal.ChartTypeEnum.Waveform, true);
            }
           
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Same as the waveform handler, for a harmonics chart tab.
        /// </summary>
        private void harmonicsRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MeasureFrame.chartTabControl.AddTab(ClsGlobal.ChartTypeEnum.Harmonics, true);
            }

            catch (Exception)
            { 
                
            }
        }

        /// <summary>
        /// Restarts averaging on every connected instrument with the current averaging value, then
        /// resets the worksheet max and min grids.
        /// </summary>
        private void displayResetRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            foreach(ClsInstrument instrument in ClsSettingData.Instruments)
            {
                // Instruments without a live link are skipped.
                if (instrument.PMConnection.PMxxxx != null)
                    instrument.PMConnection.ResetSampleSize(ClsSettingData.MeasConfig.AveragingValue);
            }

            // reset max and min
            MeasureFrame.worksheetPanel.CalcData.SetMaxMinGrids();

        }

        /// <summary>
        /// Sends an integrator reset to each PM connection in the list.
        /// </summary>
        private void integresetRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (ClsPMConnection pmConnection in ClsSettingData.Instruments.PMConnectionList)
            {
                pmConnection.PMxxxx.IntegratorReset();
            }

        }

        /// <summary>
        /// Starts the integrator on each connection. The run button swaps to stop only when at
        /// least one connection was sent the command; with an empty list nothing changes.
        /// </summary>
        private void integrunRibbonButton_Click(object sender, RoutedEventArgs e)


        {
            bool bIntegratorRunStopChanged = false;
            foreach (ClsPMConnection pmConnection in ClsSettingData.Instruments.PMConnectionList)
            {
                // step from reset or from stop 
                pmConnection.PMxxxx.IntegratorStart();
                bIntegratorRunStopChanged = true;
            }
            if (bIntegratorRunStopChanged)
            {
                this.integrunRibbonButton.Visibility = System.Windows.Visibility.Collapsed;
                
                integstopRibbonButton.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Mirror of the run handler: stops each connection's integrator and swaps the buttons back
        /// only when the list was not empty.
        /// </summary>
        private void integstopRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            bool bIntegratorRunStopChanged = false;
            foreach (ClsPMConnection pmConnection in ClsSettingData.Instruments.PMConnectionList)
            {
                pmConnection.PMxxxx.IntegratorStop();
                bIntegratorRunStopChanged = true;
            }
            if (bIntegratorRunStopChanged)
            {
                this.integrunRibbonButton.Visibility = System.Windows.Visibility.Visible;
                this.integstopRibbonButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The record and stop buttons swap, and the log-data button is disabled, only when
        /// StartSession reports success; the wait cursor is cleared either way.
        /// </summary>
        private void logRecordRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            if (ClsResultsDatabase.StartSession(false))
            {
                logRecordRibbonButton.Visibility = System.Windows.Visibility.Collapsed;
                logStopRibbonButton.Visibility = System.Windows.Visibility.Visible;
                logDataRibbonButton.IsEnabled = false;
            }
            Mouse.OverrideCursor = null;
        }
        #endregion
     
        #region "Test Ribbon Commands"

        /// <summary>
        /// Resets the test object's state; it does not stop measurements.
        /// </summary>
        private void testresetRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            _TestObject.ResetTest();        
        }

        /// <summary>
        /// Starts a test. Measurements are started through Start only if they are not already
        /// running.
        /// </summary>
        private void testrunRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            // Start measurements if they are not running
            testrunRibbonButton.Visibility = Visibility.Collapsed;
            teststopRibbonButton.Visibility = Visibility.Visible;
            if (ClsGlobal.MeasurementsRunningFlag == false)
            {
                Start();
            }

            // The measure stop button is disabled while the test runs; the test stop button calls
            // Stop, which ends both the test and the measurements.
            stopRibbonButton.IsEnabled = false;
            _TestObject.StartTest();
            
        }

        private void teststopRibbonButton_Click(object sender, RoutedEventArgs e)
        {
           Stop();
        }

        #endregion


        #region "Status Functions "

        /// <summary>
        /// Shows or hides the recording indicator and its "recsb" storyboard. With no text given,
        /// the label reads "Recording...". Hiding uses Hidden, not Collapsed, so the status bar
        /// layout does not shift.
        /// </summary>
        public void SetRecordingStatus(bool bRecOn, string RecText = null)
        {
            Storyboard sb = (Storyboard)TryFindResource("recsb");
            if (RecText == null)
                recordTextBlock.Text = "Recording...";
            else
                recordTextBlock.Text = RecText;

            if (bRecOn)
            {
                recordStackPanel.Visibility = System.Windows.Visibility.Visible;
                sb.Begin();
            }
            else
            {
                sb.Stop();
                recordStackPanel.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Locks or unlocks the setup panels, instrument app bars, recent-file slots and file and
        /// setup commands while measuring. The instrument loop sits inside the tab loop, so every
        /// instrument is handled once per tab; with no tabs nothing at all changes.
        /// </summary>
        public void EnableInstrumentPanels(bool enable)
        {
            foreach (UcTabItem uct in SetupTabControlFrame.mainTabControl.Items)
            {
                foreach (ClsInstrument instrument in ClsSettingData.Instruments)
                {
                    foreach (KeyValuePair<int, ClsPhysicalGroup> kvp in instrument.PhysicalGroupDict)
                    {
                        // Physical groups without a presentation frame have no panels to lock and
                        // are skipped.
                        if (kvp.Value.presentationFrame != null)
                        {
                            UcPresentationFrame ucb = kvp.Value.presentationFrame;
                            ucb.modePanel.IsEnabled = enable;
                            ucb.currentPanel.IsEnabled = enable;
                            ucb.voltagePanel.IsEnabled = enable;
                            ucb.mearsurementPanel.scrollerStackPanel.IsEnabled = enable;
                            ucb.mearsurementPanel.measurementSelectionsLabel.IsEnabled = enable;
                        }
                    }
                    UcSetupFrame utif = instrument.SetUpFrame;
                    if (enable)
                    {
                        utif.applicationBar.EnableAll();
                    }
                    else
                    {
                        utif.applicationBar.DisableAll();
                    }
                    // The first group tab of each setup frame is taken to hold the channel panel.
                    UcTabItem ucti = utif.groupTabControl.Items[0] as UcTabItem;
                    UcChannelPanel ucc = ucti.Content as UcChannelPanel;
                    ucc.IsEnabled = enable;

                    // Enabling restores the opacities saved in the app bar; disabling dims both
                    // images to ClsGlobal.ImageOpacity.
                    if (enable)
                    {
                        utif.applicationBar.applyImage.Opacity = utif.applicationBar.ApplyImagePreviousOpacity;
                        utif.applicationBar.wizardImage.Opacity = utif.applicationBar.WizImagePreviousOpacity;
                    }
                    else
                    {
                        utif.applicationBar.applyImage.Opacity = ClsGlobal.ImageOpacity;
                        utif.applicationBar.wizardImage.Opacity = ClsGlobal.ImageOpacity;

                    }
                }
                rgi0.IsEnabled = enable;
                rgi1.IsEnabled = enable;
                rgi2.IsEnabled = enable;
                rgi3.IsEnabled = enable;
                rgi4.IsEnabled = enable;
                rgi5.IsEnabled = enable;
                rgi6.IsEnabled = enable;
                rgi7.IsEnabled = enable;
                rgi8.IsEnabled = enable;
                rgi9.IsEnabled = enable;

                openMenuItem.IsEnabled = enable;
                newMenuItem.IsEnabled = enable;
                revertRibbonButton.IsEnabled = enable;
                uploadRibbonButton.IsEnabled = enable;
                addRibbonButton.IsEnabled = enable;
                removeRibbonButton.IsEnabled = enable;

            }

        }

        /// <summary>
        /// Sets UploadedOnStartButton so the end of the upload also sets the running flags in
        /// ConfigProgressChanged. If Upload fails, the panels stay editable and the buttons are
        /// left as Upload set them.
        /// </summary>
        private void Start()
        {
            ClsGlobal.UploadedOnStartButton = true;
            Upload();
            if (_UploadFailed)
                return;
            EnableInstrumentPanels(false);

            uploadRibbonButton.IsEnabled = false;
            startRibbonButton.IsEnabled = false;
            stopRibbonButton.IsEnabled = true;

        }

        /// <summary>
        /// Stops everything in a fixed order: cancel each instrument's configuration, drop the
        /// progress bar and cancel handler, stop the measure frame, stop the test, close the comm
        /// links, then re-enable editing and reset the buttons. Called from several stop buttons
        /// and from both error handlers.
        /// </summary>
        public void Stop()
        {
            // Stop the communications for the instruments 
            foreach (ClsInstrument instrument in ClsSettingData.Instruments)
            {
                instrument.PMConnection.PMxxxx.CancelConfiguration();
            }

            ClsGlobal.HideStatusProgressBar();
            // A new delegate with the same target and method is equal to the one added in Upload,
            // so this removes that subscription.
            CancelProgressEvent -= new EventHandler(CancelUploadHandler);
            MeasureFrame.Stop(true);

            testrunRibbonButton.Visibility = Visibility.Visible;
            teststopRibbonButton.Visibility = Visibility.Collapsed;
            // StopTest is called even when no test is running.
            _TestObject.StopTest();

            ClsSettingData.Instruments.CloseAllComLinks();

            EnableInstrumentPanels(true);
            ClsGlobal.ShowStatusMessage("Ready");
            stopButton.Visibility = System.Windows.Visibility.Collapsed;

            uploadRibbonButton.IsEnabled = true;
            startRibbonButton.IsEnabled = true;
            stopRibbonButton.IsEnabled = false;
        }

        #endregion

        #region "Test Methods"

        private void testTypeRibbonGallery_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            object o = testTypeRibbonGallery.SelectedValue;
        }

        /// <summary>
        /// The chosen instrument's link becomes the test's instrument, and its fitted channels fill
        /// the channel list, keeping the test's channel where the instrument has it.
        /// </summary>
        private void testInstrumentRibbonGallery_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The as-cast gives null when the selection is cleared, for example while ItemsSource
            // changes, and then nothing is changed.
            ClsInstrument instrument = testInstrumentRibbonGallery.SelectedItem as ClsInstrument;
            if (instrument != null)
            {
                _TestObject.Instrument = instrument.PMConnection.PMxxxx;
                List<PowerLink.InstChNum> channels = instrument.PMIdentity.FittedChannels.Keys;
                testChannelRibbonGalleryCategory.ItemsSource = channels;
                if (channels.Count > 0)
                {
                    // Contains keeps the test's current channel when the new instrument has it;
                    // otherwise the first fitted channel is chosen.
                    testChannelRibbonGallery.SelectedItem = channels.Contains(_TestObject.TestChannel) ? _TestObject.TestChannel : channels[0];
                }
            }
        }

        /// <summary>
        /// A cleared selection leaves the test channel unchanged.
        /// </summary>
        private void testChannelRibbonGallery_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (testChannelRibbonGallery.SelectedItem != null)
            {
                _TestObject.TestChannel = (PowerLink.InstChNum)testChannelRibbonGallery.SelectedItem;
            }
        }

        /// <summary>
        /// The results ribbon groups and save button appear only once a results object exists.
        /// </summary>
        private void ResultsTab_Selected(object sender, RoutedEventArgs e)
        {
            if (_ResultsObject == null)
            {
                resultsReportsRibbonGroup.Visibility = Visibility.Collapsed;
                resultsDtailsRibbonGroup.Visibility = Visibility.Collapsed;
                resultsSaveRibbonButton.IsEnabled = false;
            }
            else
            {
                resultsReportsRibbonGroup.Visibility = Visibility.Visible;
                resultsDtailsRibbonGroup.Visibility = Visibility.Visible;
                resultsSaveRibbonButton.IsEnabled = true;
            }
        }

        #region Processing Results

        /// <summary>
        /// Builds a report whose type comes from the split button label. Any label not listed
        /// produces no report.
        /// </summary>
        private void reportRibbonSplitButton_Click(object sender, RoutedEventArgs e)
        {
           // update the details section in case changed
            if (_ResultsObject != null)
            ((ClsLPSTest)_ResultsObject).TimeLinePosition = 1;

            ClsStandbyComplianceReport report = null;

            switch (((RibbonSplitButton)e.Source).Label)
            {
                case @"Full Report":
                    report = new ClsStandbyComplianceReport(LPSReportType.LPSReportFull, (ClsLPSTest)_ResultsObject);
                    break;
                case @"Summary":
                    report = new ClsStandbyComplianceReport(LPSReportType.LPSReportSummaryOnly, (ClsLPSTest)_ResultsObject);
                    break;
                case @"Results":
                    report = new ClsStandbyComplianceReport(LPSReportType.LPSReportResultsOnly, (ClsLPSTest)_ResultsObject);
                    break;
                case @"Power Graphs":
                    report = new ClsStandbyComplianceReport(LPSReportType.LPSReportWattsGraphOnly, (ClsLPSTest)_ResultsObject);
                    break;
                default:
                    break;

            }

            if (report != null)
                 report.Generate();
        }

        /// <summary>
        /// Only the "Export CSV" label produces an exporter; other labels do nothing.
        /// </summary>
        private void exportRibbonSplitButton_Click(object sender, RoutedEventArgs e)
        {
            ClsStandbyComplianceExporter export = null;

            switch (((RibbonSplitButton)e.Source).Label)
            {
                case @"Export CSV":
                    export = new ClsStandbyComplianceExporter(LPSExportType.LPSExportResultsOnlyAsCsv, (ClsLPSTest)_ResultsObject);
                    break;
                default:
                    break;
            }

            if (export != null)
                export.Generate();
        }

        #endregion
        
        #region "Display Ribbon Functions"

        /// <summary>
        /// Stores the selected text, for example "5", as the significant-figure setting; a cleared
        /// selection leaves it unchanged.
        /// </summary>
        private void sigFigRibbonGallery_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (sigFigRibbonGallery.SelectedValue != null)
                ClsSettingData.MeasConfig.SigFig = sigFigRibbonGallery.SelectedValue.ToString(); 
        }

        /// <summary>
        /// "Auto" is stored as 0, a number is stored as parsed, and text that will not parse falls
        /// back to 8. The new value is then sent to every instrument with a link, even when the
        /// selection was cleared and the value kept.
        /// </summary>
        private void averagingRibbonGallery_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            int sampl = 8; 
            if (averagingRibbonGallery.SelectedValue != null)
            {
               if (averagingRibbonGallery.SelectedValue.ToString() == "Auto")
                    ClsSettingData.MeasConfig.AveragingValue = 0;
                else if (averagingRibbonGallery.SelectedValue != null)
                {
                    if (int.TryParse(averagingRibbonGallery.SelectedValue.ToString(), out sampl))
                        ClsSettingData.MeasConfig.AveragingValue = sampl;
                    else
                        ClsSettingData.MeasConfig.AveragingValue = 8;
                }
            }

            foreach (ClsInstrument instrument in ClsSettingData.Instruments)
            {
                if (instrument.PMConnection.PMxxxx != null)
                    instrument.PMConnection.ResetSampleSize(ClsSettingData.MeasConfig.AveragingValue);
            }
        }

        private void ZeroBlankingRibbonCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ZeroBlanking(true); 
        }
      
        private void ZeroBlankingRibbonCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
           ZeroBlanking(false); 
        }

        /// <summary>
        /// Stores the zero-blanking setting and sends it to each instrument that has a connection
        /// name.
        /// </summary>
        private void ZeroBlanking(bool zb)
        {
            ClsSettingData.MeasConfig.ZeroBlanking = zb;
       
            foreach (ClsInstrument instrument in ClsSettingData.Instruments)
            {
                if (instrument.ConnectionName != null)
                    instrument.PMConnection.ResetZeroBlanking(zb);
            }
        }

        /// <summary>
        /// Event handle from ClsGlobal after pop-up window displayed
        /// following a communications error.  The window has closed
        /// with retry or abort buttons.
        /// </summary>
        public void CommsErrorHandler(Object sender, EventArgs e)
        {
            ClsGlobal.ShowStatusMessage("Communications failure");
            // The sender is the comms error window; its Retry flag chooses between uploading again
            // and stopping.
            bool r = (sender as CommsErrorWindow).Retry;
            if (r)
            {
                this.Upload();
            }
            else
                Stop();
        }

        /// <summary>
        /// Stop runs first because it sets the status to "Ready"; "Error" is written afterwards so
        /// it stays on show.
        /// </summary>
        public void GeneralErrorHandler(Object sender, EventArgs e)
        {
            Stop();
            ClsGlobal.ShowStatusMessage("Error");
        }

        /// <summary>
        /// Change keyboard focus to next field, so value is applied
        /// if return is hit or okay in window.
        /// </summary>
        private void ChangeFocus()
        {
            FocusNavigationDirection focusDirection = FocusNavigationDirection.Next;
            TraversalRequest request = new TraversalRequest(focusDirection);

            if (Keyboard.FocusedElement is UIElement elementWithFocus)
                elementWithFocus.MoveFocus(request);
        }

        /// <summary>
        /// Attached to CancelProgressEvent while an upload is in progress, so the progress bar's
        /// cancel button stops everything.
        /// </summary>
        public void CancelUploadHandler(Object sender, EventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// Pushes the screen settings to every instrument. Completion is reported through
        /// ConfigProgressChanged, not here. Any exception is logged, the progress bar is hidden
        /// and the failure is shown in the status message.
        /// </summary>
        private void Upload()
        {
            // Moving focus first commits a value still being typed in a field, so
            // ReadAllInstrumentsFromScreen sees it.
            ChangeFocus();

            try
            {
                _UploadFailed = false;
                ClsGlobal.ShowStatusMessage("Settings uploading...");
                stopButton.Visibility = System.Windows.Visibility.Collapsed;
                // Each instrument's flags and percentage are cleared before the progress handler
                // is attached, so old values cannot finish the new upload early.
                ConfigPercentComplete = 0;
                foreach (ClsInstrument instrument in ClsSettingData.Instruments)
                {
                    instrument.PMConnection.PMxxxx.ConfigFinished = false;
                    instrument.PMConnection.PMxxxx.IsCancelled = false;
                    instrument.PMConnection.PMxxxx.ConfigPercentComplete = 0;

                    instrument.PMConnection.PMxxxx.PropertyChanged +=
                        new PropertyChangedEventHandler(ConfigProgressChanged);
                }
                // The status progress bar follows this window's ConfigPercentComplete property by
                // name.
                ClsGlobal.ShowStatusProgressBar(this, "ConfigPercentComplete");

                CancelProgressEvent += new EventHandler(CancelUploadHandler);

                uploadRibbonButton.IsEnabled = true; 
                startRibbonButton.IsEnabled = true;
                stopRibbonButton.IsEnabled = false;
                
                // The screen values are copied into the instruments and recorded with
                // CopySettingsToOrigUpload before the measure frame sends them.
                ClsSettingData.Instruments.ReadAllInstrumentsFromScreen();
                ClsSettingData.Instruments.CopySettingsToOrigUpload(); 

                ControlIntegratorButtons();

                MeasureFrame.MeasureFrameUpload();

            }
            catch (Exception x)
            {
                // The flag lets Start skip disabling the panels when the upload throws.
                _UploadFailed = true;
                ClsLogger.Error("MainWindow", "Upload", x.Message, ClsLogger.Levels.WARN);
                ClsGlobal.HideStatusProgressBar();
                CancelProgressEvent -= new EventHandler(CancelUploadHandler);
                ClsGlobal.UploadedOnStartButton = false;
                ClsGlobal.ShowStatusMessage("Settings upload failed");
            }

        }

        /// <summary>
        /// Serialises ConfigProgressChanged, so the scans over all instruments and the property
        /// updates do not interleave when several calls arrive together.
        /// </summary>
        private readonly object _ConfigLocker = new object(); 
        private bool _UploadFailed = false;

        /// <summary>
        /// Combines per-instrument progress. The bar shows the smallest percentage, for example 40
        /// for instruments at 40, 100 and 75, and stays 100 with no instruments. The upload is
        /// finished only when every instrument reports ConfigFinished, which is also true with
        /// none.
        /// </summary>
        public void ConfigProgressChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            lock (_ConfigLocker)
            {

                if (e.PropertyName == "ConfigPercentComplete")
                {
                    int pcnt = 100;
                    foreach (ClsInstrument instrument in ClsSettingData.Instruments)
                    {
                        int ipnt = instrument.PMConnection.PMxxxx.ConfigPercentComplete;
                        pcnt = ipnt < pcnt ? ipnt : pcnt;
                    }
                    // The property is set only when the minimum moves, to avoid repeated change
                    // notifications.
                    if (ConfigPercentComplete != pcnt)
                        ConfigPercentComplete = pcnt;
                }
                else if (e.PropertyName == "ConfigFinished")
                {
                    bool bDone = true;

                    foreach (ClsInstrument instrument in ClsSettingData.Instruments)
                    {
                        bDone &= instrument.PMConnection.PMxxxx.ConfigFinished;
                    }
                    ConfigFinished = bDone;

                    if (ConfigFinished)
                    {

                        ClsGlobal.HideStatusProgressBar();
                        CancelProgressEvent -= new EventHandler(CancelUploadHandler);
                        // The start path turns the finished upload into running measurements, or a
                        // running test; a plain upload only reports success.
                        if (ClsGlobal.UploadedOnStartButton)
                        {

                            ClsGlobal.UploadedOnStartButton = false;
                            ClsGlobal.MeasurementsRunningFlag = true;
                            if (TestObject.TestIsRunning)
                            {
                                ClsGlobal.TestsRunningFlag = true;
                                ClsGlobal.ShowStatusMessage("Test running");
                            }
                            else
                            {
                                ClsGlobal.ShowStatusMessage("Measurements running");
                            }
                        }
                        else
                        {
                            ClsGlobal.ShowStatusMessage("Settings uploaded");
                        }
                    }

                }
            }
        }
        #endregion

        #endregion

        #region Setup Connection buttons

        private void serialRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            SerialWindow sbw = new SerialWindow();
            sbw.ShowDialog();
        }

        private void networkRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            NetworkWindow nw = new NetworkWindow();
            nw.ShowDialog();
        }

        #endregion
        
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(object sender, string propertyName)
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot leave a null delegate.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(sender, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region INotifyProgressChanged Progress bar members
        // status bar progress
        private bool _ConfigFinished = false;
        /// <summary>
        /// Raised on every set; ConfigProgressChanged sets it to the AND of all instruments'
        /// finished flags.
        /// </summary>
        public bool ConfigFinished
        {
            get
            {
                return _ConfigFinished;
            }
            set
            {
                _ConfigFinished = value;
                onPropertyChanged(this, "ConfigFinished");
            }
        }

        // status bar progress
        private int _ConfigPercentComplete = 0;
        /// <summary>
        /// Bound to the status progress bar; it holds the slowest instrument's percentage during an
        /// upload.
        /// </summary>
        public int ConfigPercentComplete
        {
            get
            {
                return _ConfigPercentComplete;
            }
            set
            {
                _ConfigPercentComplete = value;
                onPropertyChanged(this, "ConfigPercentComplete");
            }
        }

        /// <summary>
        /// Raised by the progress bar's cancel button; Upload adds CancelUploadHandler to it and
        /// the finish path and Stop remove it again.
        /// </summary>
        public event EventHandler CancelProgressEvent;

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (CancelProgressEvent != null)
                CancelProgressEvent(this, new EventArgs());
        }

        #endregion Progress bar members

        /// <summary>
        /// The in-setup stop button shown by DisplayApplicationContext while something runs.
        /// </summary>
        private void stopButton_Click(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// Ends the logging session and restores the record and log-data buttons, with no check on
        /// how the session ended.
        /// </summary>
        private void logStopRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            ClsResultsDatabase.StopSession();
            logRecordRibbonButton.Visibility = System.Windows.Visibility.Visible;
            logStopRibbonButton.Visibility = System.Windows.Visibility.Collapsed;
            logDataRibbonButton.IsEnabled = true;
        }

        private void logDataRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            ResultsDataWindow rdw = new ResultsDataWindow();
            rdw.ShowDialog();
        }
    }
}
