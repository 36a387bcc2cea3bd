/*
 * Lists the saved tests from the reports database that are not flagged as deleted, newest first,
 * in a list box, and lets the user open one or delete one. The list box is bound to testOC, so a
 * selected row index is also an index into testOC, and both button handlers use it to get the
 * TestId. Opening a test hands it to the main window's results object and closes the dialog with
 * DialogResult true. Deleting sets the record's Deleted flag, saves it, and removes the row from
 * the list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using PowerStudio.Test;
using PowerStudio.Reports;
using PowerStudio.Error;

namespace PowerStudio.Dialogs
	{
	public partial class TestDataWindow : Window, INotifyPropertyChanged
		{
		#region Observable Collection

		/// <summary>
		/// The list box is bound to this collection instance, so row N in the list box is always
		/// testOC[N].
		/// </summary>
		private ObservableCollection<ClsTestResult> _testOC = new ObservableCollection<ClsTestResult>();

		public ObservableCollection<ClsTestResult> testOC
			{
			get
				{
				return _testOC;
				}
			set
				{
				_testOC = value;
				onPropertyChanged(this, "testOC");
				}
			}
		#endregion Observable Collection

		#region Constructor
		public TestDataWindow()
			{
			// The wait cursor covers the database read in GetTestList and is set back to the arrow
			// once loading ends.
			Mouse.OverrideCursor = Cursors.Wait;

			this.InitializeComponent();

			// The binding is set before the collection is filled, and each Add in GetTestList
			// updates the list box through the collection's change notifications.
			testlistBox.ItemsSource = testOC;

			GetTestList();

			Mouse.OverrideCursor = Cursors.Arrow;
			}
		#endregion Constructor

		/// <summary>
		/// Clears the collection first, so calling this again reloads it rather than adding
		/// duplicates. If any step throws, a warning is logged and the shared error window shows
		/// REPORTS_DATABASE_READ, and the list keeps whatever was added before the failure.
		/// </summary>
		private void GetTestList()
			{
			testOC.Clear();

			try
				{
				PMReportsContainer dbContext = new PMReportsContainer();

				List<Reports.Test> tests = dbContext.Tests
										.OrderByDescending(x => x.DateTime)
										.Where(x=>x.Deleted == false)
										.ToList();
	
				foreach (var test in tests)
					testOC.Add(new ClsTestResult(test));
				}
			catch (Exception ex)
				{
				Logger.ClsLogger.Error("GetTestList", "", ex.Message, Logger.ClsLogger.Levels.WARN);

				ClsGlobal.aErrorWindow.DoMsg(ClsError.StudioErrorEnum.REPORTS_DATABASE_READ);
				ClsGlobal.aErrorWindow.Show();
				}
			}

		private void closeButton_Click(object sender, RoutedEventArgs e)
			{
			Close();
			}

		private void openButton_Click(object sender, RoutedEventArgs e)
			{
			// A SelectedIndex of -1 means no row is selected, and then the click does nothing.
			if (testlistBox.SelectedIndex >= 0)
				{
				Mouse.OverrideCursor = Cursors.Wait;
			
				long testId = testOC[testlistBox.SelectedIndex].TestId;

				using (PMReportsContainer dbContext = new PMReportsContainer())
					{
					Reports.Test test = dbContext.Tests.Find(testId);

					// Only LPS creates a new results object, marked as not live because it holds
					// stored data; for NONE, the results object already on the main window reads
					// the test.
					Test.ClsTestBase.TestType testType = Test.ClsTestBase.TestTypeFromString(test.TestType);
					switch (testType)
						{
						case Test.ClsTestBase.TestType.LPS:
							ClsGlobal.MainWnd.ResultsObject = new Test.ClsLPSTest();
							ClsGlobal.MainWnd.ResultsObject.IsLiveTest = false;
							break;
						case Test.ClsTestBase.TestType.NONE:
							break;
						}

					// The results object must read the stored test before the main window redraws
					// its current context.
					ClsGlobal.MainWnd.ResultsObject.ReadTestResults(test);
					ClsGlobal.MainWnd.DisplayApplicationContext();
					}

				Mouse.OverrideCursor = Cursors.Arrow;

				// Setting DialogResult to true tells the code that opened this dialog with
				// ShowDialog that a test was opened.
				DialogResult = true;
				Close();
				}
			}

		private void deleteButton_Click(object sender, RoutedEventArgs e)
			{
			if (testlistBox.SelectedIndex >= 0)
				{
				Mouse.OverrideCursor = Cursors.Wait;

				long testId = testOC[testlistBox.SelectedIndex].TestId;

				using (PMReportsContainer dbContext = new PMReportsContainer())
					{
					Reports.Test test = dbContext.Tests.Find(testId);

					// Records are only flagged, not removed from the database, and GetTestList
					// hides flagged records.
					test.Deleted = true;

					dbContext.SaveChanges();
					}

				// The row is removed only after SaveChanges succeeds, and the selected index still
				// points at the same row because the collection has not changed since TestId was
				// read.
				testOC.RemoveAt(testlistBox.SelectedIndex);

				Mouse.OverrideCursor = Cursors.Arrow;
				}
			}


		#region notification related
		//<summary>
		// Event raised when a property has changed on this collection or its subcollections
		// </summary> 
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raise the PropertyChanged event 
		/// </summary>
		/// <param name="sender">The object raising the event</param>
		/// <param name="propertyName">The property name changed</param>
		private void onPropertyChanged(object sender, string propertyName)
			{
			if (PropertyChanged != null)
				{
				PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
				}
			}
		#endregion notification related
		}
	}
