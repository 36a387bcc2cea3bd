/*
 * A dialog that edits the list of network interface IP addresses kept in
 * ClsSettingData.NetworkInterfaceIPs. The constructor binds the list box to ipOC and then fills it
 * from the stored addresses, one ClsIPAddr per string. The add and remove buttons change only that
 * local collection. Only OK writes the edits back: it replaces the stored list with the
 * collection's contents in display order and calls SendNetworkDevicesToInstManager. ClsIPAddr
 * wraps one address string.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using PowerStudio.Reports;

namespace PowerStudio.Dialogs {
    /// <summary>
    /// Interaction logic for NetworkWindow.xaml
    /// </summary>
    public partial class NetworkWindow : Window {

        #region Variables

        public ObservableCollection<ClsIPAddr> ipOC { get { return _ipOC; } set { _ipOC = value; onPropertyChanged(this, "ipOC"); } }
        private ObservableCollection<ClsIPAddr> _ipOC = new ObservableCollection<ClsIPAddr>();

        #endregion

        #region Construction

        public NetworkWindow() {
            InitializeComponent();

            // ItemsSource holds this collection instance, so Search clears and refills it in
            // place; assigning a new collection to ipOC afterwards would not rebind the list box.
            ipaddrlistBox.ItemsSource = ipOC;
            Search();
        }
        private void Search() {
            // Clearing first means a repeated call does not add duplicate entries.
            ipOC.Clear();
            foreach (string s in PowerStudio.UserData.ClsSettingData.NetworkInterfaceIPs) {
                ipOC.Add(new ClsIPAddr(s));
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e) {
            // The stored list is replaced rather than merged, so addresses removed in the dialog
            // are dropped, and the stored order follows the list box.
            PowerStudio.UserData.ClsSettingData.NetworkInterfaceIPs.Clear();
            foreach (ClsIPAddr i in ipOC) {
                PowerStudio.UserData.ClsSettingData.NetworkInterfaceIPs.Add(i.IPAddr);
            }
            PowerStudio.UserData.ClsSettingData.SendNetworkDevicesToInstManager();
            // Setting DialogResult closes the window, and ShowDialog returns true.
            DialogResult = true;
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(object sender, string propertyName) {
            if (PropertyChanged != null) {
                this.PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private void addButton_Click(object sender, RoutedEventArgs e) {
            string addr = iPAddressTextBox1.ToString();
            ipOC.Add(new ClsIPAddr(addr));
        }

        private void removeButton_Click(object sender, RoutedEventArgs e) {
            // SelectedIndex is -1 when nothing is selected; the check keeps RemoveAt from throwing
            // ArgumentOutOfRangeException.
            if (ipaddrlistBox.SelectedIndex >= 0) {
                ipOC.RemoveAt(ipaddrlistBox.SelectedIndex);
            }
        }

    }

    public class ClsIPAddr {

        #region constructor

        public ClsIPAddr(string ipAddr) {
            this.IPAddr = ipAddr;
        }
        #endregion

        #region Public Properties

        public string IPAddr { get { return _IPAddr; } set { _IPAddr = value; onPropertyChanged(this, "IPAddr"); } }
        private string _IPAddr = "";

        #endregion

        /// <summary>
        /// Returning the bare address lets controls that render items through ToString show only
        /// the address.
        /// </summary>
        public override string ToString() {
            return _IPAddr;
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
