using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PowerStudio.UserData
{
    //************************************************
    /// <summary>
    /// One entry of the recent files list: the full path and the name shown on the ribbon.
    /// </summary>
    //************************************************
    public class ClsRecent
    {
        public string LongFileName { get; private set; }
        public string ShortFileName { get; private set; }

        public ClsRecent(string longFileName, string shortFileName)
        {
            LongFileName = longFileName;
            ShortFileName = shortFileName;
        }
    }

    //************************************************
    /// <summary>
    /// The recent files list, newest first. It holds as many files as the ribbon has slots.
    /// </summary>
    //************************************************
    public class ClsRecents
    {
        public const int MaxRecents = 10;

        private ObservableCollection<ClsRecent> _RecentOC = new ObservableCollection<ClsRecent>();

        public ObservableCollection<ClsRecent> RecentOC
        {
            get { return _RecentOC; }
        }

        /// <summary>
        /// Puts the file first. An entry for the same file is moved rather than repeated, and the
        /// oldest entries past MaxRecents are dropped.
        /// </summary>
        public void Add(string longFileName)
        {
            Delete(longFileName);
            _RecentOC.Insert(0, new ClsRecent(longFileName, System.IO.Path.GetFileName(longFileName)));
            while (_RecentOC.Count > MaxRecents)
                _RecentOC.RemoveAt(_RecentOC.Count - 1);
        }

        /// <summary>
        /// Removes the file from the list; file names are compared without regard to case.
        /// </summary>
        public void Delete(string longFileName)
        {
            foreach (ClsRecent recent in _RecentOC.Where(x => string.Equals(x.LongFileName, longFileName, StringComparison.OrdinalIgnoreCase)).ToList())
                _RecentOC.Remove(recent);
        }
    }
}
