/*
 * Shows one standards-data record through a bindable collection and, when Apply is clicked, copies
 * its wattage limit into the power limit of the attached test.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Controls.Ribbon;
using PowerStudio.Test;

namespace PowerStudio.Util
{
    /// <summary>
    /// Interaction logic for UcStandardsSelection.xaml
    /// </summary>
    public partial class UcStandardsSelection : UserControl, INotifyPropertyChanged
    {
        private ClsStandardsData _Standards = new ClsStandardsData();

        public UcStandardsSelection()
        {
            InitializeComponent();
            Standards = new ObservableCollection<ClsStandardsData>();
            // The collection holds only this instance, so whatever binds to its first item is the
            // same object that Apply reads.
            Standards.Add(_Standards);
        }

        #region Data Binding
        public ObservableCollection<ClsStandardsData> Standards { get; set; }

        /// <summary>
        /// The test that this control's tab shows; Apply sets its power limit.
        /// </summary>
        public ClsLPSTest MainTest { get; set; }
        #endregion

        #region Event Handler
        private void stdApplyRibbonButton_Click(object sender, RoutedEventArgs e)
        {
            // With no test attached, the click does nothing.
            if (MainTest != null)
                MainTest.PowerLimit = _Standards.WattsLimit;
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the sender the caller supplies, and only when a handler is
        /// attached.
        /// </summary>
        private void onPropertyChanged(object sender, string propertyName)
        {
            if(PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
