using System.Collections.Generic;

namespace PowerStudio
{
    /// <summary>
    /// Group on the connection.
    /// Group can be sigle or multichannel. 
    /// (Singlechannel group - all data same as from channel, multichannel groups have combined data)
    /// </summary>
    public class Group
    {
        public Group()
        {
            // New instances never have a null collection; virtual lets Entity Framework load
            // channels lazily.
            ChannelGroup = new HashSet<MeasChannel>();
        }

        public long Id { get; set; }
        public string Wiring { get; set; }
        public string Name { get; set; }
        public int FirstChanInGrp { get; set; }
        public virtual ICollection<MeasChannel> ChannelGroup {get;set;}
    }
}
