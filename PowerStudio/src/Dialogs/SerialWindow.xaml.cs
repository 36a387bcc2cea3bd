/*
 * Lets the user pick which COM ports to use. The dialog lists every port reported by
 * ClsInstManager as a ClsCom row and pre-checks those already saved in ClsSettingData.ComPorts. On
 * OK it rewrites that saved list from the checked rows and pushes it to the instrument manager.
 * The list box is bound once, in the constructor, to the current ComOC instance, and Search
 * refills that same instance.
 */
namespace PowerStudio.Dialogs {
    using System;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using PowerStudio.UserData;
    using PowerLink;

    /// <summary>
    /// Interaction logic for SerialWindow.xaml
    /// </summary>
    public partial class SerialWindow : Window {
        ObservableCollection<ClsCom> _ComOC = new ObservableCollection<ClsCom>();
        public ObservableCollection<ClsCom> ComOC {
            get { return _ComOC; }
            set { _ComOC = value;
            onPropertyChanged(this, "ComOC");
            }
        }

        public SerialWindow() {
            InitializeComponent();
            // make an observable collection to display the COM ports
            ComOC.Clear();

            // set the source for the listbox
            this.comListBox.ItemsSource = ComOC;

            // Search runs after ItemsSource is set, so rows added to the observable collection
            // show up in the list box as they are added.
            Search();
        }

        // show a list of COM ports available
        private void Search() {
            ComOC.Clear();

            foreach (Tuple<string,short> port in ClsInstManager.ListAvailableCOMs())  {
                // Each port arrives as a (name, number) pair. The false passed here only holds for
                // ports that are not already saved, because ClsCom sets the check state itself.
                ComOC.Add(new ClsCom (port.Item1,port.Item2,false));
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e) {

            // The saved list is rebuilt from scratch, so a port unchecked here is dropped, and so
            // is a saved port that is no longer listed.
            ClsSettingData.ComPorts.Clear();

            foreach (ClsCom aCom in this.ComOC) {
                if (aCom.IsUsed) {
                    ClsSettingData.ComPorts.Add(new Tuple<string,short>(aCom.ComName,aCom.ComNum));
                }
            }
            // The ports are pushed only once the list is complete; the dialog then closes with a
            // true result.
            ClsSettingData.SendComPortsToInstManager();
            DialogResult = true;
        }

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(object sender, String propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }

    public class ClsCom {

        string _ComName = "";
        public string ComName {
            get { return _ComName; }
            set { _ComName = value;
            onPropertyChanged(this, "ComName");
            }
        }

        short _ComNum = 0;
        public short ComNum {
            get { return _ComNum; }
            set { _ComNum = value;
            onPropertyChanged(this, "ComNum");
            }
        }

        bool _IsUsed = false;
        public bool IsUsed {
            get { return _IsUsed; }
            set { _IsUsed = value;
            onPropertyChanged(this, "IsUsed");
            }
        }

        public ClsCom(string comName, short comNum,bool isUsed) {
            ComName = comName;
            ComNum = comNum;
            IsUsed = isUsed;

            // Tuple equality compares both components, so a saved ("COM3", 3) checks only the row
            // whose name and number both match. This overrides the isUsed argument.
            if (ClsSettingData.ComPorts.Contains(new Tuple<string,short> (comName,this.ComNum))){
                this.IsUsed = true;
            }
        }

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(object sender, String propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
