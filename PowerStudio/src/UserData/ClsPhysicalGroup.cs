/*
 * Holds one physical group of an instrument: its name, its wiring, the channels attached to it and
 * the presentation frame that UcChannelPanel links to it, plus helpers that derive the channel
 * bounds and the channel count of a wiring.
 */
using System.Collections.Generic;
using System.Linq;
using PowerLink;

namespace PowerStudio.UserData
{
    public class ClsPhysicalGroup
    {
        public string GroupName { get; set; }
        public Wiring Wiring { get; set; }
        /// <summary>
        /// Order matters here: UcChannelPanel treats the entry at index 0 as the group's first
        /// channel.
        /// </summary>
        public List<int> AttachedChannelList = new List<int>();
        public PowerStudio.Setup.PresentationFrame.UcPresentationFrame presentationFrame;

        public ClsPhysicalGroup(string groupName)
        {
            this.GroupName = groupName;
        }

        public int FirstChannel
        {
            get
            {
                // Returns the smallest attached channel, or 0 when the list is empty; for channels
                // 3 and 4 it returns 3.
                int fch = int.MaxValue;
                foreach (int ch in AttachedChannelList)
                {
                    if (ch < fch)
                    {
                        fch = ch;
                    }
                }
                if (fch == int.MaxValue) //nothing found
                {
                    return 0;
                }
                else
                {
                    return fch;
                }
            }
        }//firstchannel

        public int LastChannel
        {
            get
            {
                // Returns the largest attached channel, and also 0 when the list is empty, since
                // channel numbers start at 1.
                int lch = 0;
                foreach (int ch in AttachedChannelList)
                {
                    if (ch > lch)
                    {
                        lch = ch;
                    }
                }

                return lch;
            }
        }//lastchannel

        /// <summary>
        /// Helper function: from a wiring type to the number of attached channels
        /// </summary>
        /// <param name="w">Physical group wiring</param>
        /// <returns>number of channels attached to a physical group</returns>
        public static int WiringLength(Wiring w)
        {
            // Maps a wiring to the number of channels it spans, with 0 for any other value;
            // SetUpWiringCombobox leaves such wirings out of its options.
            switch (w)
            {
                case Wiring._1:
                    return 1;
                case Wiring._2:
                    return 2;
                case Wiring._3:
                    return 2;
                case Wiring._1_1_1:
                    return 3;
                case Wiring._3_3:
                    return 6;
                default:
                    return 0;
            }
        }//wiringlength()
    }//class
}
