/*
 * Holds export progress as a percentage that raises PropertyChanged so a bound control can follow
 * it, plus a small immutable pairing of a channel id with its position.
 */
using System;
using System.ComponentModel;

namespace PowerStudio
{
    class ClsExportProgress : INotifyPropertyChanged
    {
        private int _PercentComplete;

        public int PercentComplete
        {
            get { return _PercentComplete; }
            // Notification fires on every set, even when the value is unchanged.
            set { _PercentComplete = value; onPropertyChanged(this, "PercentComplete"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(object sender, String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
            }
        }

    }

    internal class ClsChanInfo
    {
        public long Id { get; private set; }
        public int Position { get; private set; }

        public ClsChanInfo(long id, int pos)
        {
            Id = id;
            Position = pos;
        }
    }
}
