/*
 * Data record for an instrument, holding an id, a communication type, an identity and its
 * measurement channels. The constructor creates an empty channel set and a new identity, so
 * neither starts out null.
 */
using PowerStudio.Setup.Panels;
using PowerStudio.UserData;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace PowerStudio
{
    public class Instrument
    {
        public Instrument()
        {
            this.MeasChannel = new HashSet<MeasChannel>();           
            Identity = new ctIdentity();
        }

        public long Id { get; set; }
        public string ComType { get; set; }
        public ctIdentity Identity { get; set; }
        public virtual ICollection<MeasChannel> MeasChannel { get; set; }
    }
}
