using System;
using System.Collections.Generic;
using System.Linq;

namespace PowerLink
{
    /// <summary>
    /// One measuring channel fitted in an instrument: its number, the serial number it reports and
    /// the shunt accessory attached to it, if any.
    /// </summary>
    public class ClsFittedChannel
    {
        public InstChNum ChannelNum { get; private set; }
        public string ChannelSerial { get; set; }
        public ClsShunt ShuntAccessory { get; set; }

        public ClsFittedChannel(InstChNum channelNum, string channelSerial)
        {
            ChannelNum = channelNum;
            ChannelSerial = channelSerial;
        }
    }

    /// <summary>
    /// The channels fitted in an instrument, keyed by channel number. Keys and Values are in
    /// channel order, so Values[0] is the lowest fitted channel.
    /// </summary>
    public class ClsFittedChannels
    {
        private SortedDictionary<InstChNum, ClsFittedChannel> _Channels = new SortedDictionary<InstChNum, ClsFittedChannel>();

        /// <summary>
        /// Adds a channel. A channel number already present throws ArgumentException.
        /// </summary>
        public void Add(InstChNum channelNum, string channelSerial)
        {
            _Channels.Add(channelNum, new ClsFittedChannel(channelNum, channelSerial));
        }

        public int Count
        {
            get { return _Channels.Count; }
        }

        public List<InstChNum> Keys
        {
            get { return _Channels.Keys.ToList(); }
        }

        public List<ClsFittedChannel> Values
        {
            get { return _Channels.Values.ToList(); }
        }

        public ClsFittedChannel this[InstChNum channelNum]
        {
            get { return _Channels[channelNum]; }
        }

        /// <summary>
        /// The channel with this number (1 for Ch1), not the channel at this position.
        /// </summary>
        public ClsFittedChannel this[int channelNum]
        {
            get { return _Channels[(InstChNum)channelNum]; }
        }
    }
}
