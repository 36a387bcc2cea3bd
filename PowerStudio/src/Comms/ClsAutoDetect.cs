/*
 * Builds the list of detected instruments shown for selection, with one ClsAutoDetect for each
 * ClsPMIdentity. ClsAutoDetects.AddInstrument wraps each identity, files it by serial number in
 * AutoDetectDict and appends it to AutoDetectOC. It then seeds the wrapper's physical group and
 * channel dictionaries according to the instrument type. The dictionary and the collection are
 * filled and emptied together, by AddInstrument and Clear. Both classes raise PropertyChanged when
 * their notifying properties are set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using PowerLink;
using PowerStudio.UserData;

namespace PowerStudio.Comms
{
    public class ClsAutoDetect : INotifyPropertyChanged
    {
        private ClsPMIdentity _Identity;

       public ClsPMIdentity Identity
        {
            get
            {
                return _Identity;
            }
        }


        private string _Name;
 
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                
                onPropertyChanged(this, "Name");
            }
        }

        private string _ConnectionName;

 

        public string ConnectionName
        {
            get
            {
                return _ConnectionName;
            }
            set
            {
                _ConnectionName = value;

                onPropertyChanged(this, "ConnectionName");
            }
        }


        private string _Serial;

        public string Serial
        {
            get
            {
                return _Serial;
            }
            set
            {
                _Serial = value;
                
                onPropertyChanged(this, "Serial");
            }
        }

        private string _Version;
 

        public string Version
        {
            get
            {
                return _Version;
            }
            set
            {
                _Version = value;
                
                onPropertyChanged(this, "Version");
            }
        }

        private string _Status;

        public string Status
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;
                
                onPropertyChanged(this, "Status");
            }
        }


        private bool _Required;

        public bool Required
        {
            get
            {
                return _Required;
            }
            set
            {
                _Required = value;
                
                onPropertyChanged(this, "Required");
            }
        }

 

        /// <summary>
        /// Set from the identity in the constructor; unlike the string and bool properties, its
        /// setter raises no PropertyChanged.
        /// </summary>
        private InstrumentType _PMType;

        public InstrumentType PMType
        {
            #region Get/Set

            get
            {
                return _PMType;
            }
            set
            {
                _PMType = value;
            }
            #endregion
        }

        /// <summary>
        /// Keyed by the number AddInstrument assigns. Both start empty and stay empty for any
        /// instrument type that AddInstrument's switch does not list.
        /// </summary>
        public Dictionary<int, ClsChannel> PhysicalChannelDict = new Dictionary<int, ClsChannel>();
        public Dictionary<int, ClsPhysicalGroup> PhysicalGroupDict = new Dictionary<int, ClsPhysicalGroup>();

        /// <summary>
        /// Copies the identity's name, connection, serial and firmware fields into the notifying
        /// properties. Each setter fires PropertyChanged, but no handler can be attached yet during
        /// construction. Status always starts as "New".
        /// </summary>
        public ClsAutoDetect(ClsPMIdentity ident)
        {
            _Identity = ident;
            Name = ident.InstrumentName;
            ConnectionName = ident.ConnectionName;
            Serial = ident.SerialNum;
            Version = ident.FirmwareVer;
            Status = "New";
            // Exact, case-sensitive match: only a connection named "VIRTUAL" is marked not
            // required, and any other name, including "virtual", gives Required = true.
            if(ident.ConnectionName=="VIRTUAL")
            {
                Required = false;
            }
            else
            {
                Required = true;
            }
            PMType = ident.PMType;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes handlers only when at least one is attached; with none, setting a property just
        /// stores the value.
        /// </summary>
        private void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }//onPropertyChanged
        #endregion


    }

    public class ClsAutoDetects : INotifyPropertyChanged
    {
        /// <summary>
        /// Keyed by serial number, so two identities with the same serial cannot both be added.
        /// </summary>
        public Dictionary<string, ClsAutoDetect> AutoDetectDict = new Dictionary<string,ClsAutoDetect>();
        private ObservableCollection<ClsAutoDetect> _AutoDetectOC = new ObservableCollection<ClsAutoDetect>();
        public ObservableCollection<ClsAutoDetect> AutoDetectOC
        {
            get
            {
                return _AutoDetectOC;
            }
            set
            {
                _AutoDetectOC = value;

                onPropertyChanged(this, "AutoDetectOC");
            }
        }

        /// <summary>
        /// Empties both the lookup and the bound collection so they keep matching. AutoDetectOC is
        /// cleared in place rather than replaced, so bindings to it see the removals.
        /// </summary>
        public void Clear()
        {
            AutoDetectDict.Clear();
            _AutoDetectOC.Clear();
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a serial that is already present. That
        /// happens before the item reaches AutoDetectOC, so the two stay in step.
        /// </summary>
        public void AddInstrument(ClsPMIdentity PM)
        {
            ClsAutoDetect ad = new ClsAutoDetect(PM);
            AutoDetectDict.Add(PM.SerialNum, ad);
            AutoDetectOC.Add(ad);

            // PM3000 and PM6000 get one group and channel 1. PM5000 and PM5500 get one group,
            // "Group A", and channels 1 to 3. PM7000 and PM8000 get one group and one channel per
            // fitted channel. Any other type leaves both dictionaries empty.
            switch (PM.PMType)
            {
                case InstrumentType.PM3000:
                case InstrumentType.PM6000:
                    ad.PhysicalGroupDict.Add(1, new ClsPhysicalGroup("Group A"));
                    ad.PhysicalChannelDict.Add(1, new ClsChannel());
                    break;
                case InstrumentType.PM5000:
                case InstrumentType.PM5500:
                    ad.PhysicalGroupDict.Add(1, new ClsPhysicalGroup("Group A"));
                    for (int i = 1; i <= 3; i++)
                        ad.PhysicalChannelDict.Add(i,new ClsChannel());
                    break;
                case InstrumentType.PM7000:
                case InstrumentType.PM8000:
                    foreach (InstChNum ch in PM.FittedChannels.Keys)
                    {
                        // The group letter counts from 'A' at channel 1: a channel whose number
                        // casts to 3 gives 'A' + 2 = 'C', so "Group C" is stored under key 3,
                        // matching channel key 3.
                        ad.PhysicalGroupDict.Add((int)ch, new ClsPhysicalGroup("Group " + (char)((int)'A' + ((int)ch-1))));                   
                        ad.PhysicalChannelDict.Add((int)ch, new ClsChannel());
                    }

                    break;
            }
             
            
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(object sender, string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
        }//onPropertyChanged
        #endregion

    }
}
