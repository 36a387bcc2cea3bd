/*
 * Holds one channel's measurement and channel settings: a current pair exposed through properties,
 * plus two further public pairs named for save and upload, each created at construction so none
 * starts out null.
 */
namespace PowerStudio.UserData
{
    //************************************************
    /// <summary>
    /// Class for measurement, and channel settings for each channel.
    /// </summary>
    //************************************************
    public class ClsChannel
    {
        /// <summary>
        /// The save and upload pairs are separate instances from the current pair; nothing here
        /// copies values between them.
        /// </summary>
        public ClsMeasureSetting BaseSaveMeasureSetting = new ClsMeasureSetting();
        public ClsChannelSetting BaseSaveChannelSetting = new ClsChannelSetting();

        public ClsMeasureSetting BaseUploadMeasureSetting = new ClsMeasureSetting();
        public ClsChannelSetting BaseUploadChannelSetting = new ClsChannelSetting();

        private ClsMeasureSetting _MeasureSetting = new ClsMeasureSetting();
        private ClsChannelSetting _ChannelSetting = new ClsChannelSetting();

        public ClsChannel()
        {
        }

        //************************************************
        public ClsMeasureSetting MeasureSetting
        {
            get { return _MeasureSetting; }
            // The setter stores the given reference as it is, so the caller's object becomes the
            // live setting.
            set
            {
                _MeasureSetting = value;
            }
        }

        //************************************************
        public ClsChannelSetting ChannelSetting
        {
            get { return _ChannelSetting; }
            set
            {
                _ChannelSetting = value;
            }
        }
    }
}
