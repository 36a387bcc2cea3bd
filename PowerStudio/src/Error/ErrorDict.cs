/*
 * Maps each communications status to a reason and a suggestion that can be shown to the user. Init
 * fills the shared static dictionary, and callers then look entries up by CommStatus. Because
 * Dictionary.Add throws ArgumentException on a key that is already present, a second call to Init
 * fails on its first entry. Any status not added here has no entry.
 */
using System.Collections.Generic;
using System.Linq;
using PowerStudio.Properties;
using PowerLink;

namespace PowerStudio.Error
{
    public static class ClsCommsError
    {
        /// <summary>
        /// Dictionary of errors and the reason and suggestions for the errors
        /// </summary>
        public static Dictionary<CommStatus, ClsCommsErrorData> ErrorDict = new Dictionary<CommStatus, ClsCommsErrorData>();

        /// <summary>
        /// Initialize the error messages - done once at startup
        /// </summary>
        public static void Init()
        {
            ErrorDict.Add(CommStatus.NoError, new ClsCommsErrorData("No error detected", "This message should never be shown"));
            ErrorDict.Add(CommStatus.NotResponding, new ClsCommsErrorData("The instrument is not responding", "Please check the communications connection and make sure it's switched on."));
            ErrorDict.Add(CommStatus.NotReadable, new ClsCommsErrorData("Cannot read from the instrument", "Please check the communications connection and make sure it's switched on."));
            ErrorDict.Add(CommStatus.CommsSystemError, new ClsCommsErrorData("Communications system error", "Please reboot your PC and try again. If the problem continues then please reinstall your IVI VISA drivers or GPIB hardware"));
            ErrorDict.Add(CommStatus.NotWriteable, new ClsCommsErrorData("Cannot write to the instrument", "Please check the communications connection and make sure it's switched on."));
            // The suggestion is built from the publisher resource string at the moment Init runs.
            ErrorDict.Add(CommStatus.UnknownError, new ClsCommsErrorData("An unknown error has occured", "Please contact "  + Resources.ProgPublisherFull + " informing us of this message"));
        }
    }

    /// <summary>
    /// Plain holder that pairs a reason with a suggestion.
    /// </summary>
    public class ClsCommsErrorData
    {
        public string Reason;
        public string Suggestion;
        public ClsCommsErrorData(string reason, string suggestion)
        {
            this.Reason = reason;
            this.Suggestion = suggestion;
        }
    }
}
