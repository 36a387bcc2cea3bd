using System;
using System.Collections.Generic;

namespace PowerStudio
{
    /// <summary>
    /// A shunt or other accessory fitted to a measuring channel, as stored in AccessorySet.
    /// </summary>
    public class Accessory
    {
        public Accessory()
        {
            // Created up front so that new accessories never expose a null collection or Identity.
            MeasChannel = new HashSet<MeasChannel>();
            Identity = new ctIdentity();
        }

        public long Id { get; set; }
        public string Category { get; set; }
        public Nullable<DateTime> CalDate { get; set; }
        public ctIdentity Identity { get; set; }

        /// <summary>
        /// Virtual so Entity Framework can lazy-load the related measurement channels.
        /// </summary>
        public virtual ICollection<MeasChannel> MeasChannel { get; set; }
    }
}
