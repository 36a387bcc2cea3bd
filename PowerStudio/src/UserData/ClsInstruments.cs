/*
 * Keeps the configured instruments keyed by serial number and builds their setup tabs. Add,
 * Remove, Clear and the AddGroup/AddChannel/Add*Setting methods change the dictionary or an
 * instrument's group and channel tables, then raise PropertyChanged for "InstrumentHeaders" so
 * bound views refresh. CopySettingsToOrigSave and CopySettingsToOrigUpload store cloned snapshots
 * of each channel's settings. HasChangedForSave compares the live settings against the save
 * snapshot. CreateSetupTabs records the tab frame, and CreateNewTab and UpdateTab depend on it.
 * CreateSetupTabs and the enumerator read the global ClsSettingData.Instruments dictionary rather
 * than this instance's own.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PowerLink;
using PowerStudio.Setup;
using PowerStudio.Logger;
using PowerStudio.Setup.Panels;
using PowerStudio.Util;
using PowerStudio.Properties;
using System.ComponentModel;
using System.Windows.Controls;

namespace PowerStudio.UserData
{
    public class ClsInstruments : INotifyPropertyChanged, IEnumerable<ClsInstrument>
    {
        #region Private Members
        /// <summary>
        /// Keyed by ident.SerialNum. The int indexer and InstrumentHeaders both follow the
        /// dictionary's enumeration order.
        /// </summary>
        private Dictionary<string, ClsInstrument> InstrumentDict = new Dictionary<string, ClsInstrument>();
        /// <summary>
        /// Set only by CreateSetupTabs. If CreateNewTab runs before it, the null access throws
        /// inside CreateNewTab's try block and is only logged. By then the two chart names have
        /// already been added to ClsGlobal.ChartList.
        /// </summary>
        UcSetupTabControlFrame SetupTabControlFrame;
        #endregion

        #region Public Members
        public List<ClsPMConnection> PMConnectionList = new List<ClsPMConnection>();
        #endregion

        #region getters
        /// <summary>
        /// Number of current instruments
        /// </summary>
        public int Count
        {
            get
            {
                return InstrumentDict.Count;
            }
        }

        /// <summary>
        ///  All the instrument headers
        /// </summary>
        public List<string> InstrumentHeaders
        {
             get
            {
                // Builds a new list on each read. After a notification, the binding reads the
                // current headers in dictionary order.
                List<string> headerList = new List<string>();
                foreach (KeyValuePair<string, ClsInstrument> instrElement in InstrumentDict)
                {
                    headerList.Add(instrElement.Value.Header);
                } 

                return headerList;
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Clear all instruments
        /// </summary>
        public void Clear()
        {
            // Empties only the dictionary. Tabs, chart names and connections created earlier are
            // left untouched.
            InstrumentDict.Clear();
            onPropertyChanged(this, "InstrumentHeaders");
        }
        
        /// <summary>
        /// Builds the instrument first and then inserts it. A serial that already exists makes
        /// Dictionary.Add throw ArgumentException, so the dictionary is unchanged and no
        /// notification is raised.
        /// </summary>
        public ClsInstrument Add(ClsPMIdentity ident,bool isMeasured)
        {
            ClsInstrument newInstrument = new ClsInstrument(ident,isMeasured);
            InstrumentDict.Add(ident.SerialNum,newInstrument);
            onPropertyChanged(this, "InstrumentHeaders");
            return newInstrument;
        }

        public void Remove(string Serial)
        {
            // Removing an unknown serial does nothing, but the notification is still raised.
            InstrumentDict.Remove(Serial);
            onPropertyChanged(this, "InstrumentHeaders");
        }

        /// <summary>
        /// Only resets the Checked flags. No PropertyChanged is raised, so bound views refresh only
        /// on a later notification.
        /// </summary>
        public void CheckedToFalse()
        {
            foreach (KeyValuePair<string, ClsInstrument> instrElement in InstrumentDict)
            {
                instrElement.Value.Checked = false;
            } 
        }

        public void NotifyChanges()
        {
            onPropertyChanged(this, "InstrumentHeaders");
        }

        /// <summary>
        /// The serial must exist, or the indexer throws KeyNotFoundException. groupIdx must be new
        /// to that instrument, or Add throws. Wiring is set on the group after it has been
        /// inserted.
        /// </summary>
        public void AddGroup(string serial, int groupIdx, string groupName, Wiring wiring)
        {
            InstrumentDict[serial].PhysicalGroupDict.Add(groupIdx, new ClsPhysicalGroup(groupName));
            InstrumentDict[serial].PhysicalGroupDict[groupIdx].Wiring = wiring;
            NotifyChanges();
        }

        /// <summary>
        /// Registers the channel in the identity's fitted channels and gives it an empty
        /// ClsChannel. AddChannelSetting and AddMeasureSetting index both tables by the same
        /// channel, so this must run first for that serial and channel.
        /// </summary>
        public void AddChannel(string serial, InstChNum ch)
        {            
            InstrumentDict[serial].PMIdentity.FittedChannels.Add(ch,"");
            InstrumentDict[serial].PhysicalChannelDict.Add(ch, new ClsChannel());
            NotifyChanges();
        }

        public void AddChannelSetting(string serial, InstChNum ch, ClsChannelSetting settings)
        {
            // Only a PM5300 copies the shunt value into the fitted channel's shunt accessory,
            // creating an accessory with an empty name if there is none. Other instrument types
            // only store the settings on the channel.
            if (InstrumentDict[serial].PMIdentity.PMType == InstrumentType.PM5300)
            {
                if (InstrumentDict[serial].PMIdentity.FittedChannels[ch].ShuntAccessory == null)
                {
                    InstrumentDict[serial].PMIdentity.FittedChannels[ch].ShuntAccessory = new ClsShunt("");
                }

                InstrumentDict[serial].PMIdentity.FittedChannels[ch].ShuntAccessory.ShuntType = settings.ShuntVal;
            }
            InstrumentDict[serial].PhysicalChannelDict[ch].ChannelSetting = settings;            
            NotifyChanges();
        }

        public void AddMeasureSetting(string serial, InstChNum ch, ClsMeasureSetting settings)
        {
            InstrumentDict[serial].PhysicalChannelDict[ch].MeasureSetting = settings; 
            NotifyChanges();
        }

        /// <summary>
        /// Clones each live setting, so later edits to the live objects leave the baseline alone. A
        /// null setting gives a null baseline, which HasChangedForSave treats as unchanged while
        /// the live value stays null.
        /// </summary>
        public void CopySettingsToOrigSave()
        {
            foreach (KeyValuePair<string, ClsInstrument> instrElement in InstrumentDict)
            {
                foreach (KeyValuePair<InstChNum, ClsChannel> chanElement in instrElement.Value.PhysicalChannelDict)
                {
                    if (chanElement.Value.MeasureSetting != null)
                    {
                        chanElement.Value.BaseSaveMeasureSetting = (ClsMeasureSetting)chanElement.Value.MeasureSetting.Clone();
                    }
                    else
                    {
                        chanElement.Value.BaseSaveMeasureSetting = null;
                    }

                    if (chanElement.Value.ChannelSetting != null)
                    {
                        chanElement.Value.BaseSaveChannelSetting = (ClsChannelSetting)chanElement.Value.ChannelSetting.Clone();
                    }
                    else
                    {
                        chanElement.Value.BaseSaveChannelSetting = null;
                    }
                }
            }
        }

        /// <summary>
        /// Same snapshot as CopySettingsToOrigSave, but into the separate Upload baseline fields.
        /// The Save baseline is not touched.
        /// </summary>
        public void CopySettingsToOrigUpload()
        {
            foreach (KeyValuePair<string, ClsInstrument> instrElement in InstrumentDict)
            {
                foreach (KeyValuePair<InstChNum, ClsChannel> chanElement in instrElement.Value.PhysicalChannelDict)
                {
                    if (chanElement.Value.MeasureSetting != null)
                    {
                        chanElement.Value.BaseUploadMeasureSetting = (ClsMeasureSetting)chanElement.Value.MeasureSetting.Clone();
                    }
                    else
                    {
                        chanElement.Value.BaseUploadMeasureSetting = null;
                    }

                    if (chanElement.Value.ChannelSetting != null)
                    {
                        chanElement.Value.BaseUploadChannelSetting = (ClsChannelSetting)chanElement.Value.ChannelSetting.Clone();
                    }
                    else
                    {
                        chanElement.Value.BaseUploadChannelSetting = null;
                    }
                }
            }
        }

        /// <summary>
        /// Besides closing each existing link, resets LastMeasStatus to measNONE and ConfigOK to
        /// false, so stale status is not carried into the next connection.
        /// </summary>
        public void CloseAllComLinks()
        {
            foreach (KeyValuePair<string, ClsInstrument> instrElement in InstrumentDict)
            {
                if (instrElement.Value.PMConnection != null) //We cannot close a non existing link, so we have to check it.
                {
                    instrElement.Value.PMConnection.CloseConnection();
                    instrElement.Value.PMConnection.LastMeasStatus = MeasStatus.measNONE;
                    instrElement.Value.PMConnection.ConfigOK = false;
                }
            }
        }

        /// <summary>
        /// Instruments without a connection object are skipped. Nothing here checks whether a link
        /// is already open.
        /// </summary>
        public void ConnectAllInstruments()
        {
            foreach (KeyValuePair<string, ClsInstrument> instrElement in InstrumentDict)
            {
                if (instrElement.Value.PMConnection != null) //We cannot open a non existing link, so we have to check it.
                {
                    instrElement.Value.PMConnection.OpenConnection();
                }
            }
        }
       
        /// <summary>
        /// Reading has a side effect: every WiringHasChangedForSave flag it sees is cleared. The
        /// loop does not stop at the first change, so all flags are reset. A second call then
        /// reports only differences in the settings. For example, baseline null and live non-null
        /// gives true. Both null is skipped as unchanged.
        /// </summary>
        public bool HasChangedForSave()
        {
            bool retVal = false;

            foreach (KeyValuePair<string, ClsInstrument> instrElement in InstrumentDict)
            {
                if (instrElement.Value.WiringHasChangedForSave)
                {
                    retVal = true;
                    instrElement.Value.WiringHasChangedForSave = false;
                }
                foreach (KeyValuePair<InstChNum, ClsChannel> chanElement in instrElement.Value.PhysicalChannelDict)
                {
                    // Compares only when at least one side exists. A missing baseline with a live
                    // value counts as a change.
                    if (chanElement.Value.BaseSaveMeasureSetting != null || chanElement.Value.MeasureSetting != null)
                    {
                        if (chanElement.Value.BaseSaveMeasureSetting != null)
                        {
                            // Any nonzero CompareTo result counts as a difference between the
                            // baseline and the live setting.
                            if (chanElement.Value.BaseSaveMeasureSetting.CompareTo(chanElement.Value.MeasureSetting) != 0)
                            {
                                retVal = true;
                            }
                        }
                        else
                        {
                            retVal = true;
                        }
                    }

                    if (chanElement.Value.BaseSaveChannelSetting != null || chanElement.Value.ChannelSetting != null)
                    {
                        if (chanElement.Value.BaseSaveChannelSetting != null)
                        {
                            if (chanElement.Value.BaseSaveChannelSetting.CompareTo(chanElement.Value.ChannelSetting) != 0)
                            {
                                retVal = true;
                            }
                        }
                        else
                        {
                            retVal = true;

                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Clears all tabs and rebuilds one per instrument in ClsSettingData.Instruments. An
        /// exception is logged at WARN level and ends the loop, leaving the tabs built so far in
        /// place.
        /// </summary>
        public void CreateSetupTabs(UcSetupTabControlFrame setupTabControlFrame)
        {
            SetupTabControlFrame = setupTabControlFrame;
            try
            {
                SetupTabControlFrame.mainTabControl.Items.Clear();

                if (ClsSettingData.Instruments.InstrumentDict.Count > 0)                
                {
                    foreach (KeyValuePair<string, ClsInstrument> instrElement in ClsSettingData.Instruments.InstrumentDict)
                    {
                        CreateNewTab(instrElement.Value, false);                                    
                    }                

                    // Each CreateNewTab call selects the tab it just added, so selection is moved
                    // back to the first instrument once all tabs are built.
                    SetupTabControlFrame.mainTabControl.SelectedIndex = 0;
                }
            }
            catch (Exception supperEx)
            {
                ClsLogger.Error("UcSetupTab", "TabInit", supperEx.Message, ClsLogger.Levels.WARN);
            }
        }

        /// <summary>
        /// Adds two chart names to ClsGlobal.ChartList, builds a tab holding a UcSetupFrame and
        /// stores both on the instrument for UpdateTab and SelectLastVisibileTab. For an existing
        /// instrument (isNew false), PopulateScreen fills the screen from the stored data. Any
        /// failure is logged, not thrown.
        /// </summary>
        public void CreateNewTab(ClsInstrument instrument, bool isNew)
        {
            try
            {
                ClsGlobal.ChartList.Add(String.Format("{0} {1}, Harmonic - Amps", instrument.Name, instrument.Abrv));
                ClsGlobal.ChartList.Add(String.Format("{0} {1}, Waveform", instrument.Name, instrument.Abrv));

                UcTabItem tabItem = new UcTabItem();
                tabItem.Header.Text = instrument.Header;
                tabItem.Name = instrument.HeaderName;

                UcSetupFrame setupFrame = new UcSetupFrame();
                setupFrame.applicationBar.Instrument = instrument;              

                tabItem.Content = setupFrame;

                SetupTabControlFrame.mainTabControl.Items.Add(tabItem);
                SetupTabControlFrame.mainTabControl.SelectedIndex = SetupTabControlFrame.mainTabControl.Items.IndexOf(tabItem);

                instrument.InstrumentTabItem = tabItem;
                instrument.SetUpFrame = setupFrame;

                // Assumes the frame's first group tab holds a UcChannelPanel. A different content
                // type makes the cast throw, and the exception is caught below.
                UcTabItem wiringTab = (UcTabItem)setupFrame.groupTabControl.Items[0];
                wiringTab.Header.Text = "Wiring";

                UcChannelPanel wiring = (UcChannelPanel)wiringTab.Content;
                wiring.SetupInstrument(instrument, setupFrame);

                if (!isNew)
                {            
                    instrument.PopulateScreen();
                }

                // Resets the save baseline for every instrument after the screen is populated.
                // Because of this, HasChangedForSave reports no setting change right after a tab
                // is created.
                CopySettingsToOrigSave();
            }
            catch (Exception supperEx)
            {
                ClsLogger.Error("Instruments", "CreateNewTab", supperEx.Message, ClsLogger.Levels.WARN);
            }
        }

        /// <summary>
        /// Needs the InstrumentTabItem and SetUpFrame that CreateNewTab stored, or the null access
        /// is logged. Unlike CreateNewTab, it adds no chart names and does not reset the save
        /// baseline.
        /// </summary>
        public void UpdateTab(ClsInstrument instrument, bool isNew)
        {
            try
            {
                instrument.InstrumentTabItem.Header.Text = instrument.Header;
                instrument.InstrumentTabItem.Name = instrument.HeaderName;

                instrument.SetUpFrame.applicationBar.Instrument = instrument;                

                //Update wiring
                UcTabItem wiringTab = (UcTabItem)instrument.SetUpFrame.groupTabControl.Items[0];
                UcChannelPanel wiring = (UcChannelPanel)wiringTab.Content;
                wiring.SetupInstrument(instrument, instrument.SetUpFrame);

                if (!isNew)
                {
                    instrument.PopulateScreen();                
                }
            }
            catch (Exception supperEx)
            {
                ClsLogger.Error("Instruments", "UpdateTab", supperEx.Message, ClsLogger.Levels.WARN);
            }
        }

        /// <summary>
        /// Example: with group tabs 0 to 3 where only 0, 1 and 2 are visible, index 2 is selected.
        /// If no tab is visible, index 1 is used.
        /// </summary>
        public void SelectLastVisibileTab(ClsInstrument instrument)
        {
            //Set the selected tab to the last visible group tab
            int newSelectedIndex = 1;

            foreach (UcTabItem item in instrument.SetUpFrame.groupTabControl.Items)
            {
                if (item.IsVisible)
                    newSelectedIndex = instrument.SetUpFrame.groupTabControl.Items.IndexOf(item);
            }

            instrument.SetUpFrame.groupTabControl.SelectedIndex = newSelectedIndex;
        }

        // Read every screen to the class - instrument may update measure setting
        // like CB and change groups to be inactive due to this change.
        // To make sure the screen is consistent with this change
        // We should make sure the values are stored into the class First.
        // after screen reading we write the changed data back what is causing the changes of groups activation
        // Now screen is up-to-date 
        public void ReadAllInstrumentsFromScreen()
        {
            foreach (KeyValuePair<string, ClsInstrument> instrElement in InstrumentDict)
            {
                // read settings from screen into the class
                instrElement.Value.ReadFromScreen();
            }
            // write settings from class back to screen
            NotifyChanges();
        }

        #endregion

        #region Enumerator
        /// <summary>
        /// Returns null for an unknown serial instead of throwing.
        /// </summary>
        public ClsInstrument this[string Serial]
        {
            get
            {

                return InstrumentDict.ContainsKey(Serial) ? InstrumentDict[Serial] : null;

            }
        }

        /// <summary>
        /// Copies the values into a new list on each call, so every access costs time in proportion
        /// to the count. A negative index passes the check and then throws
        /// ArgumentOutOfRangeException from the list.
        /// </summary>
        public ClsInstrument this[int index]
        {
            get
            {
                if (index < InstrumentDict.Count)
                {
                    List<ClsInstrument> list = new List<ClsInstrument>(InstrumentDict.Values);
                    return list[index];
                }
                else
                    throw new InvalidOperationException(String.Format("No Instrument at index {0}", index));            
            }
        }

        public IEnumerator<ClsInstrument> GetEnumerator()
        {
            // Iterates the global ClsSettingData.Instruments dictionary, not this instance's own.
            // Adding or removing instruments during iteration throws InvalidOperationException.
            foreach (KeyValuePair<string, ClsInstrument> kvpInstr in ClsSettingData.Instruments.InstrumentDict)
                yield return kvpInstr.Value;    // Note yield here
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Property Changed Notification

        public event PropertyChangedEventHandler PropertyChanged;
               
        /// <summary>
        /// The null check skips raising the event when there are no subscribers. The sender is
        /// passed through as given.
        /// </summary>
        void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
