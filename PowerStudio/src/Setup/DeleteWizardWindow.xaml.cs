/*
 * A dialog for removing instruments from ClsSettingData.Instruments. On load it clears every
 * Checked flag, copies the instruments into InstrumentOC and binds the list box to it. OK runs
 * Delete, which records each ticked instrument's serial and header in IdxList, shows a status
 * message chosen by the count, and then removes those instruments by serial. Cancel closes with a
 * false result and changes nothing. IdxList stays readable after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using PowerStudio.UserData;

namespace PowerStudio.Setup {
	/// <summary>
	/// Interaction logic for DeleteWizardWindow.xaml
	/// </summary>
	public partial class DeleteWizardWindow : Window, INotifyPropertyChanged {

        #region Variables

        public ObservableCollection<ClsInstrument> InstrumentOC {
            get { return _InstrumentOC; }
            set { _InstrumentOC = value; onPropertyChanged(this, "InstrumentOC"); }
        }
        public List<Tuple<string, string>> IdxList = new List<Tuple<string, string>>();
        private ObservableCollection<ClsInstrument> _InstrumentOC = new ObservableCollection<ClsInstrument>();
        #endregion

		public DeleteWizardWindow() {
			this.InitializeComponent();
		}

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            this.InstrumentOC.Clear();

            // The flags are reset before the copy because the list shows the same instrument
            // objects; ticks left from earlier would otherwise mark items for deletion.
            ClsSettingData.Instruments.CheckedToFalse();
            foreach (ClsInstrument i in ClsSettingData.Instruments) {
                this.InstrumentOC.Add(i);
            }
            deleteListBox.ItemsSource = this.InstrumentOC;
        }

        private void okButton_Click(object sender, RoutedEventArgs e){
            Delete();
            this.DialogResult = true;
        }

        private void Delete() {
            // The list is replaced, not cleared, so a list obtained from an earlier run is left
            // unchanged.
            this.IdxList = new List<Tuple<string, string>>();
            int cnt = 0;

            foreach (ClsInstrument i in this.InstrumentOC) {
                if (i.Checked) {
                    this.IdxList.Add(new Tuple<string,string>(i.Serial, i.Header));
                    cnt++;
                }
            }
            // With three ticked, the default branch shows "Instruments removed"; with none, it
            // shows "Ready" and the removal loop below does nothing.
            switch (cnt) {
                case 0:
                    ClsGlobal.ShowStatusMessage("Ready");
                    break;
                case 1:
                    ClsGlobal.ShowStatusMessage("Instrument removed");
                    break;
                default:
                    ClsGlobal.ShowStatusMessage("Instruments removed");
                    break;
            }
            foreach (Tuple<string, string> t in this.IdxList) {
                // Removal goes by serial (Item1); the header in Item2 is only recorded.
                ClsSettingData.Instruments.Remove(t.Item1);
            }
        }
        private void cancelButton_Click(object sender, RoutedEventArgs e){
            this.DialogResult = false;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(object sender, string propertyName) {
            if (PropertyChanged != null) {
                this.PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
	}
}
