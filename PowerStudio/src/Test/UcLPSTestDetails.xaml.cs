/*
 * Backs a ribbon drop-down panel that edits the conditions of an LPS test. Values bound to the
 * panel live in this control's own properties, and they are copied into MainTest only when OK is
 * pressed. For a live test, OK also stores them in ClsSettingData as defaults, and each settings
 * load copies the stored defaults back into MainTest. MainTest must be assigned before OK or the
 * SettingDataLoaded event. Tag must hold the RibbonMenuButton that hosts the panel, since both
 * buttons close it through that cast.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls.Ribbon;
using System.Windows.Controls;
using System.Windows;

using PowerStudio.UserData;

namespace PowerStudio.Test {
    public partial class UcLPSTestDetails : UserControl, INotifyPropertyChanged {

        /// <summary>
        /// These are the initial values shown until the user edits them; _MinTestTime starts at the
        /// lower clamp bound of 15 minutes.
        /// </summary>
        string _TestOfficer = "<not set>";
        int _MinTestTime = 15;
        double _PowerLimit = 1;
        double _NominalVoltage = 230;
        double _NominalFrequency = 50;
        double _NominalTemperature = 23;
        double _TemperatureTolerance = 3;
        double _MaximumHumidity = 70;
        string _TestNotes = "<none>";

        public UcLPSTestDetails() {
            InitializeComponent();
            // This subscribes to a static event, so the handler runs on every settings load for as
            // long as the event source holds this control.
            MainWindow.SettingDataLoaded += new EventHandler(OnSettingDataLoaded);
        }

        public ClsLPSTest MainTest { get; set; }

        public string TestOfficer {
            get { return _TestOfficer; }
            set {
                _TestOfficer = value;
                onPropertyChanged(this, "TestOfficer");
            }
        }

        public int MinTestTime {
            get {
                return _MinTestTime;
            }
            set {
                // Out-of-range input is clamped rather than rejected: 10 becomes 15, 200 becomes
                // 180 and 60 stays 60. PropertyChanged is raised in every case, so a bound field
                // can show the clamped value.
                if (value < 15) { // minimum 15 minutes
                    _MinTestTime = 15;
                }
                else if (value > 180) { // maximum 180 minutes
                    _MinTestTime = 180;
                }
                else {
                    _MinTestTime = value;
                }
                onPropertyChanged(this, "MinTestTime");
            }
        }

        public double PowerLimit {
            get { return _PowerLimit; }
            set {
                _PowerLimit = value;
                onPropertyChanged(this, "PowerLimit");
            }
        }

        public double NominalVoltage {
            get { return _NominalVoltage; }
            set {
                _NominalVoltage = value;
                onPropertyChanged(this, "NominalVoltage");
            }
        }

        public double NominalFrequency {
            get { return _NominalFrequency; }
            set {
                _NominalFrequency = value;
                onPropertyChanged(this, "NominalFrequency");
            }
        }

        public double NominalTemperature {
            get { return _NominalTemperature; }
            set {
                _NominalTemperature = value;
                onPropertyChanged(this, "NominalTemperature");
            }
        }

        public double TemperatureTolerance {
            get { return _TemperatureTolerance; }
            set {
                _TemperatureTolerance = value;
                onPropertyChanged(this, "TemperatureTolerance");
            }
        }

        public double MaximumHumidity {
            get { return _MaximumHumidity; }
            set {
                _MaximumHumidity = value;
                onPropertyChanged(this, "MaximumHumidity");
            }
        }

        public string TestNotes {
            get {
                return _TestNotes;
            }
            set {
                _TestNotes = value;
                onPropertyChanged(this, "TestNotes");
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e) {
            // MainTest is changed only here; Cancel leaves it unchanged, even though this
            // control's properties keep the edited values.
            MainTest.TestOfficer = TestOfficer;
            MainTest.MinTestTime = MinTestTime;
            MainTest.PowerLimit = PowerLimit;
            MainTest.NominalVoltage = NominalVoltage;
            MainTest.NominalFrequency = NominalFrequency;
            MainTest.NominalTemperature = NominalTemperature;
            MainTest.TemperatureTolerance = TemperatureTolerance;
            MainTest.MaximumHumidity = MaximumHumidity;
            MainTest.TestNotes = TestNotes;

            // if this is a live test then use the settings as the defaults for the next test
            if (MainTest.IsLiveTest) {
                // Only a live test updates the saved defaults, so editing a non-live test does not
                // change what later tests start with.
                ClsSettingData.TestOfficer = TestOfficer;
                ClsSettingData.MinTestTime = MinTestTime;
                ClsSettingData.PowerLimit = PowerLimit;
                ClsSettingData.NominalVoltage = NominalVoltage;
                ClsSettingData.NominalFrequency = NominalFrequency;
                ClsSettingData.NominalTemperature = NominalTemperature;
                ClsSettingData.TemperatureTolerance = TemperatureTolerance;
                ClsSettingData.MaximumHumidity = MaximumHumidity;
                ClsSettingData.TestNotes = TestNotes;
            }

            ((RibbonMenuButton)this.Tag).IsDropDownOpen = false;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e) {         
            ((RibbonMenuButton)this.Tag).IsDropDownOpen = false;
        }

        // update the test defaults - called after the setting data is read 
        public void OnSettingDataLoaded(object sender, EventArgs e) {
            // Non-live tests keep their own values; only a live test takes the saved defaults.
            if (MainTest.IsLiveTest) {
                MainTest.TestOfficer = ClsSettingData.TestOfficer;

                // A stored 0 is treated as not set, so the test keeps its current value: a saved
                // MinTestTime of 0 leaves it as is, while 60 replaces it. TestOfficer and
                // TestNotes have no such check and are copied even when empty.
                if (ClsSettingData.MinTestTime != 0) {
                    MainTest.MinTestTime = ClsSettingData.MinTestTime;
                }
                if (ClsSettingData.PowerLimit != 0) {
                    MainTest.PowerLimit = ClsSettingData.PowerLimit;
                }
                if (ClsSettingData.NominalVoltage != 0) {
                    MainTest.NominalVoltage = ClsSettingData.NominalVoltage;
                }
                if (ClsSettingData.NominalFrequency != 0) {
                    MainTest.NominalFrequency = ClsSettingData.NominalFrequency;
                }
                if (ClsSettingData.NominalTemperature != 0) {
                    MainTest.NominalTemperature = ClsSettingData.NominalTemperature;
                }
                if (ClsSettingData.TemperatureTolerance != 0) {
                    MainTest.TemperatureTolerance = ClsSettingData.TemperatureTolerance;
                }
                if (ClsSettingData.MaximumHumidity != 0) {
                    MainTest.MaximumHumidity = ClsSettingData.MaximumHumidity;
                }

                MainTest.TestNotes = ClsSettingData.TestNotes;
            }
        }
         
        #region PropertyChanged

        /// <summary>
        /// Every property setter raises this with the property's name, so bindings to this control
        /// refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(object sender, string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private void UserControl_Click(object sender, RoutedEventArgs e) {

        }
    }
}
