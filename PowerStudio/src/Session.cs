/*
 * Holds one session's start time, stream file name and its MeasResult entries; the constructor
 * starts that collection empty so a newly built Session has no null collection.
 */
using System;
using System.Collections.Generic;

namespace PowerStudio
{
    public class Session
    {
        public Session()
        {
            this.MeasResult = new HashSet<MeasResult>();
        }

        public long Id { get; set; }
        public System.DateTime StartTime { get; set; }
        public string StreamFile { get; set; }
    
        public virtual System.Collections.Generic.ICollection<MeasResult> MeasResult { get; set; }
    }
}
