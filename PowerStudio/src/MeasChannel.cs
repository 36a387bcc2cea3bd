/*
 * Record that ties a measurement channel to its group, instrument, channel and accessory. Each
 * link is held both as an id and as a navigation property, and the channel owns a set of
 * MeasResult items.
 */
namespace PowerStudio
{
  using System.Collections.Generic;
  
public class MeasChannel
{
    public MeasChannel()
    {

        // Starts with an empty set, so code that adds results to a new instance never meets a null
        // collection.
        this.MeasResult = new HashSet<MeasResult>();

    }


    public long Id { get; set; }

    public long GroupId { get; set; }

    public long InstrumentId { get; set; }

    public long ChannelId { get; set; }

    public long AccessoryId { get; set; }

    public short ChNum { get; set; }



    public virtual Group Group { get; set; }

    public virtual Instrument Instrument { get; set; }

    public virtual Channel Channel { get; set; }

    public virtual Accessory Accessory { get; set; }

    public virtual ICollection<MeasResult> MeasResult { get; set; }
}

}
