/*
 * Searches for connected instruments on a background worker and lets the user add the new ones.
 * Detection runs once when the window first renders and again from the detect button, which
 * includes virtual instruments when Shift is held. The worker fills a fresh ClsAutoDetects, the
 * completion handler swaps it into the field, marks entries already in ClsSettingData.Instruments
 * and rebinds the list; OK then adds each new selected entry and opens a tab for it.
 */
namespace PowerStudio.Setup
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Media.Animation;
    using System.Globalization;
    using PowerStudio.Logger;
    using PowerStudio.UserData;


    /// <summary>
    /// Interaction logic for ConnectInstrumentWindow.xaml
    /// </summary>
    public partial class ConnectInstrumentWindow : Window
    {
        private Comms.ClsAutoDetects _AutoDetects = new Comms.ClsAutoDetects();

        private BackgroundWorker DetectPMWorker = new BackgroundWorker();

        private bool ShowVirtualInstruments;

        private bool FirstTime = true;

        public ConnectInstrumentWindow()
        {
            InitializeComponent();

            // The key is removed before Add because ResourceDictionary.Add throws on an existing
            // key; this pair is how the status text is changed throughout the window.
            mainGrid.Resources.Remove("xConnectingStatus");
            mainGrid.Resources.Add("xConnectingStatus", "Connecting...");

            _AutoDetects.Clear();
            autoDectectListBox.ItemsSource = _AutoDetects.AutoDetectOC;

            DetectPMWorker.DoWork += new DoWorkEventHandler(DetectPMWorker_DoWork);
            DetectPMWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DetectPMWorker_RunWorkerCompleted);

        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Detection runs only on the first render, once the window is visible.
            if (FirstTime)
            {
                FirstTime = false;
                AutoDetectPM();
            }
        }

        private void autoDectectButton_Click(object sender, RoutedEventArgs e)
        {
            // Holding Shift when clicking includes virtual instruments; the first automatic run
            // leaves the flag at its default of false.
            if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift)
            {
                ShowVirtualInstruments = true;
            }
            else
            {
                ShowVirtualInstruments = false;
            }
            AutoDetectPM();
        }

        private void AutoDetectPM()
        {

            mainGrid.Resources.Remove("xConnectingStatus");
            mainGrid.Resources.Add("xConnectingStatus", "Connecting...");
            EnableButtons(false);

            Cursor = Cursors.Wait;

            if (_AutoDetects != null)
            {
                _AutoDetects.Clear();
            }

            // If a run is still in progress no second one starts; that run's completion handler
            // restores the UI.
            if (!DetectPMWorker.IsBusy)
            {
                DetectPMWorker.RunWorkerAsync();

            }

        }

        private void EnableButtons(bool enable)
        {
            autoDectectButton.IsEnabled = enable;
            okButton.IsEnabled = enable;
            cancelButton.IsEnabled = enable;

            if (enable)
            {
                RefreshImage.Opacity = 1;
            }
            else
            {
                RefreshImage.Opacity = ClsGlobal.ImageOpacity;
            }
        }

        private void DetectPMWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Sets invariant culture for this worker thread, so detection formats and parses text
            // the same way on every machine.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            try
            {
                // A local collection, shadowing the field, is filled here so the collection bound
                // to the list is not changed from the worker thread; if detection throws, the
                // error is only logged and e.Result stays null.
                Comms.ClsAutoDetects _AutoDetects = new Comms.ClsAutoDetects();

                Comms.ClsDetectComms detectComms = new Comms.ClsDetectComms();
                detectComms.GetComms(_AutoDetects, ShowVirtualInstruments);

                e.Result = _AutoDetects;

            }
            catch (Exception ex)
            {
                ClsLogger.Error("SetupWizardWindow", "DoWork", ex.Message, ClsLogger.Levels.DEBUG);
            }
        }

        private void DetectPMWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // A null result from a failed run makes the calls below throw, which is caught and
                // logged; the list keeps its cleared collection and _AutoDetects stays null, a
                // case AutoDetectPM checks before calling Clear.
                _AutoDetects = (Comms.ClsAutoDetects)e.Result;

                CheckPrevious();

                autoDectectListBox.ItemsSource = _AutoDetects.AutoDetectOC;

            }
            catch (Exception ex)
            {
                ClsLogger.Error("SetupWizardWindow", "RunWorkerCompleted", ex.Message, ClsLogger.Levels.DEBUG);
            }
            finally
            {
                mainGrid.Resources.Remove("xConnectingStatus");
                mainGrid.Resources.Add("xConnectingStatus", string.Empty);
                Cursor = Cursors.Arrow;
                EnableButtons(true);
            }

        }

        /// <summary>
        /// For each saved instrument, any detected entry with the same serial is set to " - Already
        /// added" and no longer Required, or " - Altered" when its connection name differs;
        /// unmatched entries keep their status.
        /// </summary>
        private void CheckPrevious()
        {
            foreach (ClsInstrument inst in ClsSettingData.Instruments)
            {

                foreach (Comms.ClsAutoDetect autoDetect in _AutoDetects.AutoDetectOC)
                {
                    if (autoDetect.Serial == inst.Serial)
                    {
                        autoDetect.Status = " - Already added";
                        autoDetect.Required = false;

                        if (autoDetect.ConnectionName != inst.ConnectionName)
                        {
                            autoDetect.Status = " - Altered";
                        }
                    }
                }
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }



        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int added = 0;

                foreach (Comms.ClsAutoDetect autoDetect in autoDectectListBox.Items)
                {
                    // Only entries still Required whose Status is exactly "New" are added; the
                    // statuses set by CheckPrevious never match, so known instruments are not
                    // added twice.
                    if (autoDetect.Required && autoDetect.Status == "New")
                    {
                        ClsInstrument instData = ClsSettingData.AddInstrument(autoDetect.Identity);
                        ClsSettingData.Instruments.CreateNewTab(instData, true);
                        added++;
                    }
                }

                // 0 added gives Ready, 1 the singular message, 2 or more the plural one.
                switch (added)
                {
                    case 0:
                        ClsGlobal.ShowStatusMessage("Ready");
                        break;
                    case 1:
                        ClsGlobal.ShowStatusMessage("Instrument added");
                        break;
                    default:
                        ClsGlobal.ShowStatusMessage("Instruments added");
                        break;
                }
                // On an exception the window stays open, and instruments added before the failure
                // remain added.
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                ClsLogger.Error("SetupWizard", "ok", ex.Message, ClsLogger.Levels.WARN);
            }

        }
    }
}
