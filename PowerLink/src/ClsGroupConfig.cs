/*
 * Holds the per-group configuration of one instrument type as a map from group number to ClsGroup,
 * kept sorted by group number. Most setters create the requested group on demand through
 * EnsureGroupExists and then write one setting. The harmonic, THD and distortion setters instead
 * require the group to exist already. Getters never create a group: for an absent group they
 * return a fixed fallback value. DeepCopy and Equals walk the whole map, so copies and comparisons
 * cover every group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PowerLink.Logger;

namespace PowerLink
{
    /// <summary>
    /// A container of groups, indexed by integer
    /// </summary>
    public class ClsGroupConfig : IEnumerable
    {
        /// <summary>
        /// Instrument type handed to each ClsGroup this container creates, and compared in Equals.
        /// </summary>
        internal InstrumentType tInst;
        /// <summary>
        /// Keyed by group number, not by position. The sorted order makes enumeration, the
        /// positional indexer and channel lookup visit groups in ascending group number.
        /// </summary>
        internal SortedDictionary<int, ClsGroup> GroupDict;

        /// <summary>
        /// Starts with no groups; the first setter call for a group number creates that group.
        /// </summary>
        public ClsGroupConfig(InstrumentType Inst)
        {
            tInst = Inst;
            GroupDict = new SortedDictionary<int, ClsGroup>();
        }
        /// <summary>
        /// Looks up by position in ascending key order, not by group number. With groups 1, 3 and
        /// 7, index 1 returns group 3 and index 3 throws.
        /// </summary>
        public ClsGroup this[int index]
        {
            get
            {
                if (index < GroupDict.Count)
                {
                    // Copies all values into a new list on every call, so each lookup costs time
                    // in proportion to the group count.
                    List<ClsGroup> groups = new List<ClsGroup>(GroupDict.Values);
                    return groups[index];
                }
                else throw new InvalidOperationException(String.Format("No Group at index {0}", index));
            }
        }

        /// <summary>
        /// Return an enumerator for use in a foreach loop
        /// </summary>
        /// <returns>IEnumerator</returns>
        public IEnumerator GetEnumerator()
        {
            // Yields the group objects themselves in ascending group number, so changes made
            // through them alter this configuration.
            foreach (KeyValuePair<Int32, ClsGroup> kvpGroup in GroupDict)
            {
                yield return kvpGroup.Value;
            }
        }

        /// <summary>
        /// Gives the copy its own dictionary and its own group objects, so changing the copy leaves
        /// this instance unaffected.
        /// </summary>
        public ClsGroupConfig DeepCopy()
        {
            // MemberwiseClone carries over tInst; the dictionary reference it also copies is
            // replaced on the next line.
            ClsGroupConfig grp = (ClsGroupConfig)this.MemberwiseClone();
            grp.GroupDict = new SortedDictionary<int, ClsGroup>();
            foreach (KeyValuePair<Int32, ClsGroup> entry in this.GroupDict)
            {
                // Each group is copied through ClsGroup.DeepCopy under the same key.
                ClsGroup g = entry.Value.DeepCopy();
                grp.GroupDict.Add(entry.Key, g);
            }
            return grp;
        }

        public override bool Equals(Object obj)
        {
            bool eq = false;
            // The runtime types must match exactly, so an instance of a derived class never equals
            // a base instance.
            if (obj != null && this.GetType() == obj.GetType())
            {
                ClsGroupConfig group = (ClsGroupConfig)obj;
                eq = (group.tInst == this.tInst);
                // Equal counts plus every key of this map being found in the other together mean
                // both maps hold the same set of group numbers.
                eq &= (group.GroupCount() == this.GroupCount());
                foreach (KeyValuePair<Int32, ClsGroup> kvg in this.GroupDict)
                {
                    if (group.GroupDict.ContainsKey(kvg.Key))
                    {
                        eq &= kvg.Value.Equals(group.GroupDict[kvg.Key]);
                    }
                    else
                    {
                        // A group number missing from the other map makes the instances unequal,
                        // so the loop stops there.
                        eq = false;
                        break;
                    }
                }
            }

            return (eq);
        }

        /// <summary>
        /// Override GetHashCode to avoid compiler warning
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public void ClearGroups()
        {
            GroupDict.Clear();
        }

        public int GroupCount()
        {
            return GroupDict.Count;
        }

        /// <summary>
        /// Ensure that the group with this key exists
        /// </summary>
        /// <param name="nGroup">Number of group</param>
        /// <returns>True if group already existed, else false if a new group was created</returns>
        private bool EnsureGroupExists(int nGroup)
        {
             // The new group receives its own number and this container's instrument type. The
             // true/false result is ignored by every caller shown here.
             if (!GroupDict.ContainsKey(nGroup))
             {
                 GroupDict.Add(nGroup, new ClsGroup(nGroup, tInst));
                 return false;
             }
             return true;
        }

        public String GetName(int nGroup)
        {
            // Reading a name never creates a group; an absent group reads as "Not set".
            if (GroupDict.ContainsKey(nGroup)) return GroupDict[nGroup].Name;
            else return "Not set";
        }
        public void SetName(int nGroup, String name)
        {
            this.EnsureGroupExists(nGroup);
            GroupDict[nGroup].Name = name;
        }
         /// <summary>
         /// Creates the group if needed, so enabling a standard measurement for a new group number
         /// adds that group.
         /// </summary>
         public void SetStdMeasurement(MeasurementType measType, bool isEnabled, int group)
        {
            this.EnsureGroupExists(group);
            GroupDict[group].SetStdMeasConfig(measType, isEnabled);
        }
        public bool GetStdMeasurement(MeasurementType measType, int group)
        {
            // A standard measurement counts as disabled for an absent group.
            bool fEnabled = false;
            if (GroupDict.ContainsKey(group))
            {
                fEnabled = GroupDict[group].GetStdMeasConfig(measType);
            }
            return fEnabled;
        }

        /// <summary>
        /// The group must already exist, for example from SetWiring or SetName; otherwise the
        /// dictionary lookup throws KeyNotFoundException.
        /// </summary>
        public void SetHarmConfig(MeasurementType measType, bool isEnabled, int range, int seq, int format, int group)
        {
            // The group is not created automatically for public interface methods
            GroupDict[group].SetHarmConfig(measType, isEnabled, range, seq, format);
        }

        public bool GetHarmEnabledStatus(MeasurementType measType, int group)
        {
            bool fStatus = false;
            if (GroupDict.ContainsKey(group))
            {
                fStatus = GroupDict[group].GetHarmEnabledStatus(measType);
            }
            return fStatus;

        }

        public int GetHarmRange(MeasurementType measType, int group)
        {
            // For an absent group, range reads as 0, while sequence and format read as -1.
            int range = 0;
            if (GroupDict.ContainsKey(group))
            {
                range = GroupDict[group].GetHarmRange(measType);
            }
            return range;
        }
        public int GetHarmSequence(MeasurementType measType, int group)
        {
             int seq = -1;
             if (GroupDict.ContainsKey(group))
             {
                 seq = GroupDict[group].GetHarmSequence(measType);
             }
             return seq;
       }
        public int GetHarmFormat(MeasurementType measType, int group)
        {
            int format = -1;
            if (GroupDict.ContainsKey(group))
            {
                format = GroupDict[group].GetHarmFormat(measType);
            }
            return format;
        }

        /// <summary>
        /// Like SetHarmConfig, this needs an existing group and throws KeyNotFoundException for an
        /// unknown group number.
        /// </summary>
        public void SetThdConfig(MeasurementType measType, bool isEnabled, int ThdRange, int ThdSeq, int ThdRef, int ThdDc, int group)
        {
            GroupDict[group].SetThdConfig(measType, isEnabled, ThdRange, ThdSeq, ThdRef, ThdDc);
        }

        /// <summary>
        /// Also requires an existing group; no group is created here.
        /// </summary>
        public void SetDistortionConfig(MeasurementType measType, bool isEnabled, int Ref, int group)
        {
            GroupDict[group].SetDistortionConfig(measType, isEnabled, Ref);
        }

        public int GetThdRange(MeasurementType measType, int group)
        {
            int range = 0;
            if (GroupDict.ContainsKey(group))
            {
                range = GroupDict[group].GetThdRange(measType);
            }
            return range;
        }
        public int GetThdSequence(MeasurementType measType, int group)
        {
            int seq = -1;
            if (GroupDict.ContainsKey(group))
            {
                seq = GroupDict[group].GetThdSequence(measType);
            }
            return seq;
        }
        public int GetThdDfReference(MeasurementType measType, int group)
        {
            // For an absent group, the THD/DF reference and the DC-included flag read as -1, and
            // the THD range reads as 0.
            int Ref = -1;
            if (GroupDict.ContainsKey(group))
            {
                Ref = GroupDict[group].GetThdDfReference(measType);
            }
            return Ref;
        }
        public int GetThdDCIncluded(MeasurementType measType, int group)
        {
            int DC = -1;
            if (GroupDict.ContainsKey(group))
            {
                DC = GroupDict[group].GetThdDcIncluded(measType);
            }
            return DC;
        }

        /// <summary>
        /// Group 1 is the default target when no group number is given, as in the other wiring,
        /// range and scaling accessors.
        /// </summary>
        public void SetWiring(InstChNum ChStart, Wiring value, int group = 1)
        {
            // Creates or updates the group with its first channel and wiring.
            this.EnsureGroupExists(group);
            // Sets the first channel and the wiring on the same group object.
            ClsGroup grp = GroupDict[group];
            grp.FirstChanNumInGroup = ChStart;
            grp.WiringType = value;
        }

        public void SetSumResults(bool bEnabled, int group = 1)
        {
            this.EnsureGroupExists(group);
            GroupDict[group].SumResultsEnabled = bEnabled;
        }
        public bool GetSumResults(int group = 1)
        {
            // The ContainsKey test short-circuits, so an absent group reads as false instead of
            // throwing.
            return (GroupDict.ContainsKey(group) && GroupDict[group].SumResultsEnabled);
        }


        public Wiring GetWiring(int group = 1)
        {
            if (GroupDict.ContainsKey(group))
            {
                return GroupDict[group].WiringType;
            }
            else return Wiring.NONE;
        }

        public int GetFirstChanNumInGroup(int group = 1)
        {
            if (GroupDict.ContainsKey(group))
            {
                // Returns the channel enum as its integer value, or 0 when the group is absent.
                return (int)GroupDict[group].FirstChanNumInGroup;
            }
            else return 0;
        }

        public int GetNumChansInGroup(int group = 1)
        {
            if (GroupDict.ContainsKey(group))
            {
                // Read straight from the group; this class never sets it.
                return GroupDict[group].NumChansInGroup;
            }
            else return 0;
        }

        public void SetVoltageRange(int value, int group = 1) 
        {
            EnsureGroupExists(group);
            GroupDict[group].VoltageRange = value;
        }
        public int GetVoltageRange(int group = 1) 
        {
            // An absent group reads as range 0, which SetAmpAutoUp treats as the AUTO current
            // range.
            if (GroupDict.ContainsKey(group))
            {
                return GroupDict[group].VoltageRange;
            }
            else return 0;
        }
        public void SetCurrentRange(int value, int group = 1) 
        {
            this.EnsureGroupExists(group);
            GroupDict[group].CurrentRange = value;
        }
        public int GetCurrentRange(int group = 1) 
        {
            if (GroupDict.ContainsKey(group))
            {
                return GroupDict[group].CurrentRange;
            }
            else return 0;
            }

        public void SetAmpAutoUp(bool value, int group = 1) 
        {
            this.EnsureGroupExists(group);
            GroupDict[group].AmpsRangeIsAutoUp = value;
            // Only enabling is checked: for example, range 0 becomes 1 while a range of 4 stays 4.
            // Turning auto-up off leaves the range unchanged. A later SetCurrentRange(0) can still
            // set 0, because that setter does not check this flag.
            if(value)
            {
                // Ensure that the current range is not set to AUTO if autoup is enabled
                if(GroupDict[group].CurrentRange == 0) GroupDict[group].CurrentRange = 1;
            }

        }
        public bool GetAmpAutoUp(int group = 1) 
        {
            if (GroupDict.ContainsKey(group))
            {
                return GroupDict[group].AmpsRangeIsAutoUp;
            }
            else return false;
        }


        public void SetShunt(Shunt value, int group = 1) 
        {
             this.EnsureGroupExists(group);
             GroupDict[group].ShuntType = value;
        }
        public Shunt GetShunt(int group = 1) 
        {
            if (GroupDict.ContainsKey(group))
            {
                return GroupDict[group].ShuntType;
            }
            else return Shunt.Internal30A;
        }
        
        public void SetFilter(Filter value, int group = 1) 
        {
             this.EnsureGroupExists(group);
             GroupDict[group].FilterType = value;
       }
        public Filter GetFilter(int group = 1) 
        {
             if (GroupDict.ContainsKey(group))
            {
                return GroupDict[group].FilterType;
            }
            else return Filter.AUTO;
       }
        public void SetOperatingMode(Mode value, int group = 1) 
        {
             this.EnsureGroupExists(group);
             GroupDict[group].OperatingMode = value;
       }
        public Mode GetOperatingMode(int group = 1) 
        {
              if (GroupDict.ContainsKey(group))
             {
                 return GroupDict[group].OperatingMode;
             }
             else return Mode.NORMAL;
       }
        public void SetFrequencySource(FreqSource value, int group = 1) 
        {
            this.EnsureGroupExists(group);
            GroupDict[group].FrequencySource = value;
        }
        public FreqSource GetFrequencySource(int group = 1) 
        {
            if (GroupDict.ContainsKey(group))
            {
                return GroupDict[group].FrequencySource;
            }
            return FreqSource.EXT1;
        }
        public void SetFrequencyRange(FreqRange value, int group = 1) 
        {
            this.EnsureGroupExists(group);
            GroupDict[group].FrequencyRange = value;
        }
        public FreqRange GetFrequencyRange(int group = 1) 
        {
             if (GroupDict.ContainsKey(group))
            {
                return GroupDict[group].FrequencyRange;
            }
            return FreqRange.DEFAULT;
        }

        public void SetVoltageScaling(double value, int group = 1)
        {
            this.EnsureGroupExists(group);
            GroupDict[group].VoltageScaling = value;
        }
        public double GetVoltageScaling(int group = 1)
        {
             if (GroupDict.ContainsKey(group))
            {
                return GroupDict[group].VoltageScaling;
            }
            // Scaling factors and the integrator target PF read as 1.0 when the group is absent.
            return 1.0;
        }

        public void SetCurrentScaling(double value, int group = 1)
        {
            this.EnsureGroupExists(group);
            GroupDict[group].CurrentScaling = value;
        }
        public double GetCurrentScaling(int group = 1)
        {
             if (GroupDict.ContainsKey(group))
            {
                return GroupDict[group].CurrentScaling;
            }
            return 1.0; ;
        }

        public void SetIntegTargetPF(double value, int group = 1)
        {
            this.EnsureGroupExists(group);
            GroupDict[group].IntegTargetPF = value;
        }
        public double GetIntegTargetPF(int group = 1)
        {
            if (GroupDict.ContainsKey(group))
            {
                return GroupDict[group].IntegTargetPF;
            }
            return 1.0;
        }

        public void SetBallastModFreq(int value, int group = 1)
        {
            this.EnsureGroupExists(group);
            GroupDict[group].BallastModFreq = value;
        }
        public int GetBallastModFreq(int group = 1)
        {
            if (GroupDict.ContainsKey(group))
            {
                return GroupDict[group].BallastModFreq;
            }
            // For an absent group, ballast modulation frequency reads as 50 and the standby
            // integration period as 10.
            return 50;
        }

        public void SetStandbyIntegPeriod(int value, int group = 1)
        {
            this.EnsureGroupExists(group);
            GroupDict[group].StandbyIntegTime = value;
        }
        public int GetStandbyIntegPeriod(int group = 1)
        {
            if (GroupDict.ContainsKey(group))
            {
                return GroupDict[group].StandbyIntegTime;
            }
            return 10;
        }

        /// <summary>
        /// Is there an integrator available in any group?
        /// </summary>
        public bool AnyIntegratorAvailable
        {
            get
            {
                // Returns true at the first group that has an integrator; an empty configuration
                // gives false.
                foreach (KeyValuePair<Int32, ClsGroup> entry in this.GroupDict)
                {
                    if (entry.Value.IntegratorAvailable) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Return the group containing the supplied channel, else null
        /// </summary>
        /// <param name="Chan">The chanel number as used by the instrument</param>
        /// <returns>ClsGroup or null</returns>
        public ClsGroup GetGroupWithChannel(InstChNum Chan)
        {
            // Groups are checked in ascending group number, so if a channel matches several
            // groups, the lowest-numbered one is returned.
            foreach (KeyValuePair<Int32, ClsGroup> entry in this.GroupDict)
            {
                ClsGroup group = entry.Value;
                if (group.IsChanInGroup(Chan))
                {
                    return group;
                }
            }
            return null;
        }

    }
}
