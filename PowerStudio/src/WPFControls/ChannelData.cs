namespace PowerStudio.WPFControls
{
    /// <summary>
    /// Option values of the channel-setup controls that ClsModeSettings presets. A combo box
    /// option is the index of its item, in the order the instrument's lists fill the combo; a THD
    /// option is the value the THD controls take.
    /// </summary>
    public static class ChannelData
    {
        /// <summary>
        /// Items of the filter combo: the full bandwidth first.
        /// </summary>
        public enum UpperFilterEnum { Full = 0, Filter9 = 9 }

        /// <summary>
        /// Items of the frequency source combo: voltage first.
        /// </summary>
        public enum FrequencyEnum { Voltage = 0 }

        /// <summary>
        /// Items of the frequency range combo: the default range first.
        /// </summary>
        public enum FrequencyRangeEnum { Hz3_775 = 0 }

        /// <summary>
        /// The highest harmonic that THD counts; 7 is the THD controls' default.
        /// </summary>
        public enum ThdRangeEnum { VThd = 7 }

        /// <summary>
        /// 0 counts all harmonics, 1 the odd ones only.
        /// </summary>
        public enum ThdSequenceEnum { Normal = 0 }

        /// <summary>
        /// 0 refers THD to the fundamental, 1 to the total rms.
        /// </summary>
        public enum ThdReferenceEnum { Fundamental = 0 }

        /// <summary>
        /// 0 leaves DC out of the THD, 1 counts it.
        /// </summary>
        public enum ThdDCIncludedEnum { No = 0 }
    }
}
