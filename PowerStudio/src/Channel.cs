/*
 * Holds a channel's id, optional calibration date and identity, plus its linked measurement
 * channels; the constructor makes the collection and identity start non-null.
 */
using System;
using System.Collections.Generic;

namespace PowerStudio
{
    public class Channel
    {
        public Channel()
        {
            MeasChannel = new HashSet<MeasChannel>();
            Identity = new ctIdentity();
        }

        public long Id { get; set; }
        public Nullable<DateTime> CalDate { get; set; }
        public ctIdentity Identity { get; set; }

        public virtual ICollection<MeasChannel> MeasChannel { get; set; }
    }
}
