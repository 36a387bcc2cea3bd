/*
 * Lists recorded sessions newest first and lets the user export one to Excel or delete it. Export
 * runs through ClsResultsDatabase, whose ProgressInfo drives the progress bar and whose
 * ExportCompleteEvent calls back when done; while ExportingResults is true, export, delete and
 * closing the window are all refused. The list box is bound directly to sessOC, so selection
 * indexes and collection indexes line up.
 */
namespace PowerStudio.Dialogs
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using PowerStudio.Logger;
    using PowerStudio.Error;

    /// <summary>
    /// Interaction logic for ResultsDataWindow.xaml
    /// </summary>
    public partial class ResultsDataWindow : Window, INotifyPropertyChanged
    {
        public ObservableCollection<ClsSession> sessOC
        {
            get { return _sessOC; }
            set { _sessOC = value; onPropertyChanged(this, "sessOC"); }
        }


        private ObservableCollection<ClsSession> _sessOC = new ObservableCollection<ClsSession>();

        public ResultsDataWindow()
        {
            ClsResultsDatabase.ExportCompleteEvent += ExportFinished;
            // The event is static, so the handler is removed when the window closes to stop the
            // closed window being kept alive and updated.
            Closed += (s, args) => ClsResultsDatabase.ExportCompleteEvent -= ExportFinished;

            // The wait cursor covers the synchronous database read in GetSessionList.
            Mouse.OverrideCursor = Cursors.Wait;

            InitializeComponent();

            sessionlistBox.ItemsSource = sessOC;
            GetSessionList();

            exportProgressBar.DataContext = ClsResultsDatabase.ProgressInfo;
            // Binds to the shared ProgressInfo object, whose PercentComplete setter raises change
            // notification as the export advances.
            exportProgressBar.SetBinding(ProgressBar.ValueProperty, "PercentComplete");

            Mouse.OverrideCursor = Cursors.Arrow;

        }

        ~ResultsDataWindow()
        {
            ClsResultsDatabase.ExportCompleteEvent -= ExportFinished;
        }

        /// <summary>
        /// Rebuilds sessOC from a new context on each call; on any failure the list keeps whatever
        /// was added before the error, the error is logged and the error window is shown.
        /// </summary>
        private void GetSessionList()
        {
            sessOC.Clear();

            try
            {
                PMResultsEntities res = new PMResultsEntities();

                List<Session> sessList = res.SessionSet.OrderByDescending(x => x.StartTime).ToList();
                foreach (Session sess in sessList)
                {
                    ClsSession cSess = new ClsSession(sess);
                    sessOC.Add(cSess);
                }
            }
            catch (Exception ex)
            {
                ClsLogger.Error("GetSessionList", "", ex.Message, ClsLogger.Levels.WARN);
                ClsGlobal.aErrorWindow.DoMsg(ClsError.StudioErrorEnum.RESULTS_DATABASE_READ);
                ClsGlobal.aErrorWindow.Show();
            }
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // close done automatically

        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The text stays at Cancelling until ExportFinished replaces it with Cancelled or
            // Finished.
            ClsResultsDatabase.CancelExport();
            exportText.Text = "Cancelling";
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (ClsResultsDatabase.ExportingResults)
            {
                // Blocks closing while an export runs, so the window stays open until the export
                // completes or is cancelled.
                e.Cancel = true;
            }
        }

        private void exportButton_Click(object sender, RoutedEventArgs e)
        {
            if(ClsResultsDatabase.ExportingResults)
            {
                return;
            }

            if (sessionlistBox.SelectedIndex >= 0)
            {
                // The list box index matches sessOC because sessOC is its ItemsSource.
                long databaseId = sessOC[sessionlistBox.SelectedIndex].DatabaseId;

                // A false result means the export did not start, so the export controls are left
                // as they are.
                bool proceding = ClsResultsDatabase.ExportToExcel(databaseId);
                if(proceding)
                {

                    // show cancel text / button
                    exportText.Text = "Exporting";
                    exportText.Visibility = Visibility.Visible;
                    exportProgressBar.Visibility = Visibility.Visible;
                    cancelButton.Visibility = Visibility.Visible;
                    closeButton.Visibility = Visibility.Hidden;

                }
            }
        }

        void ExportFinished(object sender, EventArgs e)
        {
            // The event args are cast to RunWorkerCompletedEventArgs, so any other args type
            // throws here.
            if (((RunWorkerCompletedEventArgs)e).Cancelled)
            {
                exportText.Text = "Cancelled";
            }
            else
            {
                exportText.Text = "Finished";
            }

            // hide cancel text / button
            cancelButton.Visibility = Visibility.Hidden;
            closeButton.Visibility = Visibility.Visible;
        }

        #region delete

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (ClsResultsDatabase.ExportingResults)
            {
                return;
            }

            if (sessionlistBox.SelectedIndex >= 0)
            {
                this.Cursor = Cursors.Wait;
                exportText.Visibility = Visibility.Hidden;
                exportProgressBar.Visibility = Visibility.Hidden;

                long databaseId = sessOC[sessionlistBox.SelectedIndex].DatabaseId;

                using (PMResultsEntities resultsEntity = new PMResultsEntities())
                {
                    Session selSess = resultsEntity.SessionSet.Find(databaseId);

                    resultsEntity.Database.Connection.Open();
                    // Pragma statement sets and removes the foreign key implementation
                    // with this statement cascading 'on delete' will now be abided by
                    using (var command = resultsEntity.Database.Connection.CreateCommand())
                    {
                        command.CommandText = "PRAGMA foreign_keys = ON";
                        command.ExecuteNonQuery();
                    }

                    resultsEntity.SessionSet.Remove(selSess);
                    resultsEntity.SaveChanges();

                    resultsEntity.Database.Connection.Close();
                }

                // The session leaves the list only after SaveChanges succeeds; an exception above
                // leaves both the list and the wait cursor unchanged.
                sessOC.RemoveAt(sessionlistBox.SelectedIndex);
                this.Cursor = Cursors.Arrow;
            }
        }



        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(object sender, String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }

}
