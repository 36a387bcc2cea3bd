/*
 * Code-behind that ties a ClsLPSTest to the detail forms of this control. A selection in the
 * laboratory, customer or product form is written straight into the test, and each form's close
 * request shuts its drop-down. When setting data is loaded, the stored IDs are pushed into the
 * forms and the resolved selections are copied into the test. Opening the test-info menu refreshes
 * that form from the test. Every handler reads MainTest, so it must not be null when they run.
 */
using System;
using System.Windows;
using PowerStudio.Reports;
using PowerStudio.Test;

namespace PowerStudio.Util
{
    public partial class UcTestDetails
    {
        //private variables
        private ClsLPSTest _MainTest;

        //class properties
        public ClsLPSTest MainTest
        {
            get { return _MainTest; }
            set { _MainTest = value; }
        }

        //class constructors
        public UcTestDetails(ClsLPSTest test)
        {
            // Must come before the lines below, because they use the named elements that
            // InitializeComponent creates from the XAML.
            InitializeComponent();
            MainTest = test;
            TestInfoForm.MainTest = test;
            TestInfoForm.Tag = testInfoRibbonMenuButton;

            // Subscribing here means the stored laboratory, customer and product IDs are applied
            // to this test whenever the settings-loaded event is raised after construction.
            MainWindow.SettingDataLoaded += OnSettingDataLoaded;

            LaboratoryContactForm.NewSelection += OnNewLabSelection;
            LaboratoryContactForm.CloseDropDown += OnCloseLabDropDown;

            CustomerContactForm.NewSelection += OnNewCustomerSelection;
            CustomerContactForm.CloseDropDown += OnCloseCustomerDropDown;

            ProductForm.NewSelection += OnNewProductSelection;
            ProductForm.CloseDropDown += OnCloseProductDropDown;
        }

        //class events
        public void OnNewLabSelection(object sender, EventArgs e)
        {
            MainTest.Laboratory = LaboratoryContactForm.SelectedContact;
        }

        public void OnCloseLabDropDown(object sender, EventArgs e)
        {
            labDropDown.IsOpen = false;
        }

        public void OnNewCustomerSelection(object sender, EventArgs e)
        {
            MainTest.Customer = CustomerContactForm.SelectedContact;
        }

        public void OnCloseCustomerDropDown(object sender, EventArgs e)
        {
            customerDropDown.IsOpen = false;
        }

        public void OnNewProductSelection(object sender, EventArgs e)
        {
            MainTest.Product = ProductForm.SelectedProduct;
        }

        public void OnCloseProductDropDown(object sender, EventArgs e)
        {
            productDropDown.IsOpen = false;
        }

        /// <summary>
        /// Each form is set from its stored ID first and only then read, so the test gets whichever
        /// contact or product the form resolved for that ID.
        /// </summary>
        public void OnSettingDataLoaded(object sender, EventArgs e)
        {
            LaboratoryContactForm.SetContactFromId(UserData.ClsSettingData.LaboratoryID);
            MainTest.Laboratory = LaboratoryContactForm.SelectedContact;
            CustomerContactForm.SetContactFromId(UserData.ClsSettingData.CustomerID);
            MainTest.Customer = CustomerContactForm.SelectedContact;
            ProductForm.SetProductFromId(UserData.ClsSettingData.ProductID);
            MainTest.Product = ProductForm.SelectedProduct;
        }

        /// <summary>
        /// Runs on every opening, so the form shows the test's current values each time; the
        /// minimum test time can be edited only for a live test.
        /// </summary>
        private void testInfoRibbonMenuButton_DropDownOpened(object sender, EventArgs e)
        {
            TestInfoForm.TestOfficer = MainTest.TestOfficer;
            if (MainTest.IsLiveTest)
            {
                TestInfoForm.MinTestTimeTextBox.IsEnabled = true;
            }
            else
            {
                TestInfoForm.MinTestTimeTextBox.IsEnabled = false;
            }

            TestInfoForm.MinTestTime = MainTest.MinTestTime;
            TestInfoForm.PowerLimit = MainTest.PowerLimit;

            TestInfoForm.NominalVoltage = MainTest.NominalVoltage;
            TestInfoForm.NominalFrequency = MainTest.NominalFrequency;
            TestInfoForm.NominalTemperature = MainTest.NominalTemperature;
            TestInfoForm.TemperatureTolerance = MainTest.TemperatureTolerance;
            TestInfoForm.MaximumHumidity = MainTest.MaximumHumidity;

            TestInfoForm.TestNotes = MainTest.TestNotes;
        }
    }
}
