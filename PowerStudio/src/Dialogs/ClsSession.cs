/*
 * Wraps a stored session for display in a list, keeping its database id and start time, naming it
 * by the start time's text and building a duration tooltip. EndTime is not stored; each read asks
 * ClsResultsDatabase for the finish time.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;


namespace PowerStudio.Dialogs
{
    public class ClsSession
    {
        public long DatabaseId { get; private set; }
        public DateTime StartTime { get; private set; }

        public DateTime EndTime
        {
            get { return ClsResultsDatabase.FinishTime(DatabaseId); }
        }

        public string SessName
        {
            get { return _SessName; }
            set { _SessName = value; onPropertyChanged(this, "SessName"); }
        }

        public string ToolTip
        {
            // Zero day, hour and minute parts are left out while seconds always appear; a span of
            // 1 hour, 0 minutes and 5 seconds gives "Duration: 1h5s", and 42 seconds gives
            // "Duration: 42s".
            get
            {
                StringBuilder toolTip = new StringBuilder();

                TimeSpan span = EndTime - StartTime;

                toolTip.Append("Duration: ");

                if (span.Days > 0)
                {
                    toolTip.Append(span.Days + "d");
                }

                if (span.Hours > 0)
                {
                    toolTip.Append(span.Hours + "h");
                }

                if (span.Minutes > 0)
                {
                    toolTip.Append(span.Minutes + "m");
                }

                toolTip.Append(span.Seconds + "s");

                return toolTip.ToString();
            }
        }

        private string _SessName = "";


        public ClsSession(Session sess)
        {
            // The display name uses the current culture's date format.
            SessName = sess.StartTime.ToString();
            StartTime = sess.StartTime;
            DatabaseId = sess.Id;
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
}
