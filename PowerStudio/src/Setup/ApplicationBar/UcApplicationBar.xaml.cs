/*
 * Shows a tree of the measurement applications that fit the current instrument and lets the user
 * either apply the selected one or open a setup wizard for it. On first load, BuildMeasureAppTree
 * pairs every category ID with every generic ID and asks ClsProgData.MeasurementApps.Match for an
 * app that fits the instrument type and fitted channel count. Each match is filed under one
 * ClsRootNode per category name, as a ClsChildNode labelled with the generic name and carrying the
 * app name as its tooltip. Node clicks store MeasureAppID and WizardID and switch the wizard and
 * apply buttons through SelectWizardByName. The button handlers later read those stored IDs.
 * Instrument must be set before the control loads, because building the tree reads it.
 */
#region references
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PowerStudio.Logger;
using PowerLink;
using PowerStudio.UserData;
using PowerStudio.ProgramData;
using PowerStudio.Wizard;
using System.ComponentModel;

#endregion

namespace PowerStudio.Setup.ApplicationBar
{
    public partial class UcApplicationBar : UserControl, INotifyPropertyChanged
    {
        #region members

        /// <summary>
        /// Both start at ClsGlobal.ImageOpacity, the same dimmed value that DisableWizardButton and
        /// DisableApplyButton assign.
        /// </summary>
        public double WizImagePreviousOpacity = ClsGlobal.ImageOpacity;
        public double ApplyImagePreviousOpacity = ClsGlobal.ImageOpacity;

        /// <summary>
        /// The instrument that the tree build, the apply handler and the wizard handler all read.
        /// </summary>
        ClsInstrument _Instrument;
        public ClsInstrument Instrument
        {
            get { return _Instrument; }
            // The setter reads the new instrument's fields straight into the header text blocks,
            // so it needs a non-null instrument.
            set 
            { 
                _Instrument = value;

                insTextBlock.Text = _Instrument.Name;
                connTextBlock.Text = _Instrument.ConnectionName;
                serialTextBlock.Text = _Instrument.Serial;
                firmwareTextBlock.Text = _Instrument.Firmware;
            }
        }

        /// <summary>
        /// The tree view's ItemsSource. The build clears and refills this same instance, so the
        /// ObservableCollection's change notifications update the tree without rebinding.
        /// </summary>
        ObservableCollection<ClsRootNode> _RootNodesOC = new ObservableCollection<ClsRootNode>();
        ObservableCollection<ClsRootNode> RootNodesOC
        {
            get { return _RootNodesOC; }
            set
            {
                _RootNodesOC = value;
                onPropertyChanged(this, "RootNodesOC");
            }
        }

        /// <summary>
        /// A node click sets these and the button clicks read them. Only a child click updates
        /// MeasureAppID, so a root click leaves it holding the last child chosen.
        /// </summary>
        WizID WizardID;
        MeasurementAppID MeasureAppID;
        /// <summary>
        /// Loaded can be raised more than once, for example when the control is re-added to the
        /// visual tree. This flag keeps the tree from being rebuilt each time.
        /// </summary>
        bool FirstRun = true;
        #endregion

        public UcApplicationBar()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (FirstRun)
                {
                    FirstRun = false;
                    BuildMeasureAppTree();
                    // The collection is bound only after it has been filled once; later changes
                    // reach the tree through its notifications.
                    appTreeView.ItemsSource = RootNodesOC;
                }
            }
            catch (Exception exc)
            {
                // A failure is logged as a warning and is not rethrown, so the tree may be left
                // partly filled.
                ClsLogger.Error("ApplicationBar", "Loaded", exc.Message, ClsLogger.Levels.WARN);
            }
        }

        /// <summary>
        /// Skips the None value in both enums and tries every remaining category and generic pair,
        /// so the number of nodes depends only on what Match returns. For example, two LED generic
        /// IDs that match give one LED root node with two children.
        /// </summary>
        private void BuildMeasureAppTree()
        {
            try
            {
                RootNodesOC.Clear();

                foreach (MeasureAppCategoryID catID in Enum.GetValues(typeof(MeasureAppCategoryID)))
                {
                    if(catID != MeasureAppCategoryID.CatNone)
                    {
                        foreach (MeasureAppGenericID genID in Enum.GetValues(typeof(MeasureAppGenericID)))
                        {
                            if(genID != MeasureAppGenericID.GenNone)
                            {
                                PowerStudio.ProgramData.ClsMeasurementApp app = null;
                                // A null result means no stored app fits this pair for this
                                // instrument type and channel count, and the pair is skipped.
                                app = PowerStudio.ProgramData.ClsProgData.MeasurementApps.Match(catID, genID, _Instrument.InstrumentType, _Instrument.PMIdentity.FittedChannels.Count);

                                if (app != null)
                                {
                                    ClsRootNode rootNode = null;
                                    //does the root node already exist?
                                    foreach(ClsRootNode existingRootNode in RootNodesOC)
                                    {
                                        // Grouping compares display labels built from the app's
                                        // own CategoryID, so apps that share a category name share
                                        // one root node.
                                        if(existingRootNode.Label == ClsMeasurementApp.CatName(app.CategoryID))
                                        {
                                            rootNode = existingRootNode;
                                            break; //found it
                                        }
                                    }

                                    if (rootNode == null)
                                    {
                                        rootNode = new ClsRootNode(ProgramData.ClsMeasurementApp.CatName(app.CategoryID));
                                        RootNodesOC.Add(rootNode);
                                    }

                                    // The label is the generic name and the tooltip is the app
                                    // name. ChildNode_MouseDown turns these two strings back into
                                    // IDs.
                                    rootNode.AddChildNode(ProgramData.ClsMeasurementApp.GenericName(app.ID) , ProgramData.ClsMeasurementApp.AppName(app.ID));
                                    
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ClsLogger.Error("UcApplicationBar", "OCFill", exc.Message, ClsLogger.Levels.WARN);
            }
        }

        /// <summary>
        /// Applies the app stored for MeasureAppID. The apply button is enabled only after a
        /// generic-level selection, which also sets MeasureAppID.
        /// </summary>
        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            //set shunts
            if (_Instrument.InstrumentType == InstrumentType.DigitalPower)
            {
                // A deep copy is taken so that setting shunts does not change the shared
                // definition in ClsProgData.
                ClsMeasurementApp app = ClsProgData.MeasurementApps[MeasureAppID, _Instrument.InstrumentType].DeepCopy();
                // Groups are numbered from 1 up to and including GroupCount. Each group takes the
                // shunt type fitted on its first channel; for example, if group 2 starts at
                // channel 3, FittedChannels[3]'s shunt is set on group 2.
                for (int i = 1; i <= app.Groups.GroupCount(); i++)
                {
                    int chan = app.Groups.GetFirstChanNumInGroup(i);
                    PowerLink.Shunt shunt = _Instrument.PMIdentity.FittedChannels[chan].ShuntAccessory.ShuntType;
                    app.Groups.SetShunt(shunt, i);
                }
                _Instrument.ApplyMeasurementApp(app);
            }
            //no shunts for PD
            else
            {
                // No copy is made here, because nothing is changed before the app is applied.
                _Instrument.ApplyMeasurementApp(ClsProgData.MeasurementApps[MeasureAppID, _Instrument.InstrumentType]);
            }
            ClsGlobal.ShowStatusMessage(String.Format("Application \"{0}\" has been applied", ProgramData.ClsMeasurementApp.GenericName(MeasureAppID)));
        }

        /// <summary>
        /// Each category-level ID and its specific IDs share one wizard class, and the ID is passed
        /// in so the wizard knows which variant to show. IDs with no case here, such as General or
        /// ACPower, open nothing, so result stays false and no message appears.
        /// </summary>
        private void wizardButton_Click(object sender, RoutedEventArgs e)
        {
            bool? result = false;

            if (WizardID != WizID.None)
            {
                switch (WizardID)
                {
                    case WizID.LED:
                    case WizID.LedInput:
                    case WizID.LedOutput:
                    case WizID.LedEfficiency:
                        ClsLedWizard Led = new ClsLedWizard(WizardID, _Instrument);
                        result = Led.ShowDialog();
                        break;
                    case WizID.Ballast:
                    case WizID.BallastInput:
                    case WizID.BallastOutput:
                    case WizID.BallastEfficiency:
                        ClsBallastWizard Ballast = new ClsBallastWizard(WizardID, _Instrument);
                        result = Ballast.ShowDialog();
                        break;
                    case WizID.Standby:
                    case WizID.StandbyLowPower:
                    case WizID.StandbyCompliance:
                        ClsStandbyWizard Standby = new ClsStandbyWizard(WizardID, _Instrument);
                        result = Standby.ShowDialog();
                        break;
                    case WizID.PWMDrive:
                    case WizID.PWMDriveOutput:
                    case WizID.PWMDriveEfficiency:
                        ClsPWMDriveWizard PWMDrive = new ClsPWMDriveWizard(WizardID, _Instrument);
                        result = PWMDrive.ShowDialog();
                        break;
                    case WizID.Energy:
                    case WizID.EnergyConsumption:
                        ClsEnergyConsWizard Energy = new ClsEnergyConsWizard(WizardID, _Instrument);
                        result = Energy.ShowDialog();
                        break;
                }

                // ShowDialog returns bool?, and comparing to true treats null the same as cancel.
                if (result == true)
                {
                    ClsGlobal.ShowStatusMessage("Wizard settings have been applied.");
                }
            }

        }

        /// <summary>
        /// The sender is the child's TextBlock: Text holds the generic name and ToolTip holds the
        /// app name set by AddChildNode.
        /// </summary>
        private void ChildNode_MouseDown(object sender, MouseButtonEventArgs e)
        {

            string genericName = ((TextBlock)sender).Text;

            MeasureAppID = ProgramData.ClsMeasurementApp.AppID(((TextBlock)sender).ToolTip.ToString());

            // The generic name goes through the same lookup as a root click; when it is not a
            // category name, the second switch in SelectWizardByName handles it.
            WizardID = SelectWizardByName(genericName);
        }

        /// <summary>
        /// A root's Text is a category name. Only WizardID changes, and SelectWizardByName disables
        /// apply for categories.
        /// </summary>
        private void RootNode_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WizardID = SelectWizardByName((((TextBlock)sender).Text));
        }

        /// <summary>
        /// Passing "None" runs the normal name lookup, which resets WizardID and sets both buttons
        /// to whatever that name maps to.
        /// </summary>
        public void EnableAll()
        {
            appTreeView.IsEnabled = true;
            WizardID = SelectWizardByName("None");
        }

        /// <summary>
        /// Category names are checked first. Choosing a category enables the wizard, except for
        /// General, and disables apply, because no single app is chosen yet. Generic names enable
        /// apply and, except for AC power, the wizard. Any unmatched name returns WizID.None and
        /// disables both buttons. For example, the AC power generic name gives WizID.ACPower with
        /// only apply enabled.
        /// </summary>
        private WizID SelectWizardByName(string name)
        {
            switch (ProgramData.ClsMeasurementApp.CatID(name))
            {
                case MeasureAppCategoryID.CatLED:
                    EnableWizardButton();
                    DisableApplyButton();
                    return WizID.LED;
                case MeasureAppCategoryID.CatBallast:
                    EnableWizardButton();
                    DisableApplyButton();
                    return WizID.Ballast;
                case MeasureAppCategoryID.CatStandby:
                    EnableWizardButton();
                    DisableApplyButton();
                    return WizID.Standby;
                case MeasureAppCategoryID.CatPWMDrive:
                    EnableWizardButton();
                    DisableApplyButton();
                    return WizID.PWMDrive;
                case MeasureAppCategoryID.CatEnergy:
                    EnableWizardButton();
                    DisableApplyButton();
                    return WizID.Energy;
                case MeasureAppCategoryID.CatGeneral:
                    DisableWizardButton();
                    DisableApplyButton();
                    return WizID.General;
            }

            // Reached only when CatID returns a value that has no case above.
            switch (ProgramData.ClsMeasurementApp.GenID(name))
            {
                case MeasureAppGenericID.GenInverterInput:
                    EnableWizardButton();
                    EnableApplyButton();
                    return WizID.LedInput;
                case MeasureAppGenericID.GenInverterOutput:
                    EnableWizardButton();
                    EnableApplyButton();
                    return WizID.LedOutput;
                case MeasureAppGenericID.GenInverterEfficiency:
                    EnableWizardButton();
                    EnableApplyButton();
                    return WizID.LedEfficiency;
                case MeasureAppGenericID.GenBallastInput:
                    EnableWizardButton();
                    EnableApplyButton();
                    return WizID.BallastInput;
                case MeasureAppGenericID.GenBallastOutput:
                    EnableWizardButton();
                    EnableApplyButton();
                    return WizID.BallastOutput;
                case MeasureAppGenericID.GenBalastEfficiency:
                    EnableWizardButton();
                    EnableApplyButton();
                    return WizID.BallastEfficiency;
                case MeasureAppGenericID.GenLowPowerStandby:
                    EnableWizardButton();
                    EnableApplyButton();
                    return WizID.StandbyLowPower;
                case MeasureAppGenericID.GenStandbyCompliance:
                    EnableWizardButton();
                    EnableApplyButton();
                    return WizID.StandbyCompliance;
                case MeasureAppGenericID.GenPWMDriveOutput:
                    EnableWizardButton();
                    EnableApplyButton();
                    return WizID.PWMDriveOutput;
                case MeasureAppGenericID.GenPWMDriveEfficiency:
                    EnableWizardButton();
                    EnableApplyButton();
                    return WizID.PWMDriveEfficiency;
                case MeasureAppGenericID.GenEnergyConsumption:
                    EnableWizardButton();
                    EnableApplyButton();
                    return WizID.EnergyConsumption;
                case MeasureAppGenericID.GenACPower:
                    DisableWizardButton();
                    EnableApplyButton();
                    return WizID.ACPower;
                case MeasureAppGenericID.GenNone:
                default:
                    DisableWizardButton();
                    DisableApplyButton();
                    return WizID.None;
            }
        }

        /// <summary>
        /// Full opacity marks an enabled button, and ClsGlobal.ImageOpacity marks a disabled one.
        /// </summary>
        private void EnableWizardButton()
        {
            wizardButton.IsEnabled = true;
            wizardImage.Opacity = 1;
        }

        /// <summary>
        /// Leaves WizardID and MeasureAppID as they are; EnableAll re-enables the tree and resets
        /// the wizard selection.
        /// </summary>
        public void DisableAll()
        {
            appTreeView.IsEnabled = false;
            DisableWizardButton();
            DisableApplyButton();
        }

        private void DisableWizardButton()
        {
            wizardButton.IsEnabled = false;
            wizardImage.Opacity = ClsGlobal.ImageOpacity;
        }

        private void EnableApplyButton()
        {
            applyButton.IsEnabled = true;
            applyImage.Opacity = 1;
        }

        public void DisableApplyButton()
        {
            applyButton.IsEnabled = false;
            applyImage.Opacity = ClsGlobal.ImageOpacity;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event with the given sender; with no subscribers it does nothing.
        /// </summary>
        private void onPropertyChanged(object sender, string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One category in the tree: a label plus the apps filed under it.
    /// </summary>
    public class ClsRootNode : INotifyPropertyChanged
    {
        public string Label
        {
            get { return _Label; }
            set
            {
                _Label = value;
                onPropertyChanged(this, "Label");
            }
        }

        public ObservableCollection<ClsChildNode> ChildNodesOC
        {
            get { return _ChildNodesOC; }
            set
            {
                _ChildNodesOC = value;
                onPropertyChanged(this, "ChildNodesOC");
            }
        }

        string _Label = "";
        ObservableCollection<ClsChildNode> _ChildNodesOC = new ObservableCollection<ClsChildNode>();


        public ClsRootNode(string rootLabel)
        {
            Label = rootLabel;

        }

        /// <summary>
        /// No duplicate check is made, so the same generic name added twice would show two
        /// children.
        /// </summary>
        public void AddChildNode(string childLabel, string toolTip)
        {
            ChildNodesOC.Add(new ClsChildNode(childLabel, toolTip));
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(object sender, string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One app entry. Label is what the tree shows, and ToolTip holds the app name that
    /// ChildNode_MouseDown maps back to a MeasurementAppID.
    /// </summary>
    public class ClsChildNode : INotifyPropertyChanged
    {
        public string Label
        {
            get { return _Label; }
            set
            {
                _Label = value;
                onPropertyChanged(this, "Label");
            }
        }

        public string ToolTip
        {
            get { return _ToolTip; }
            set
            {
                _ToolTip = value;
            }
        }

        string _Label = "";
        string _ToolTip = "";


        /// <summary>
        /// Writes the backing fields directly, so no PropertyChanged is raised during construction.
        /// </summary>
        public ClsChildNode(string label, string toolTip)
        {
            _Label = label;
            _ToolTip = toolTip;
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(object sender, string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }

    }

}
