/*
 * Holds a shared lookup from each error code to a pair of texts: a reason for the failure and a
 * suggestion for the user. Init fills ErrorDict, and callers then read entries by enum value.
 * ErrorDict is static, so every part of the program sees the same table. It starts empty and stays
 * empty until Init runs. Because Dictionary.Add rejects a key it already holds, Init can run only
 * once unless the table is cleared first.
 */
using System.Linq;
using System.Collections.Generic;

using PowerStudio.Logger;
using PowerStudio.Setup;
using PowerStudio.Setup.Panels;
using PowerStudio.UserData;

using PowerStudio.Properties;
using PowerStudio.Util;
using PowerStudio.Reports;

namespace PowerStudio.Error
{
    /// <summary>
    /// Static holder for the error table. The type keeps no state apart from ErrorDict.
    /// </summary>
    static public class ClsError 
    {
        #region Enums
        /// <summary>
        /// Codes used as keys into ErrorDict. Init adds an entry for every value except
        /// MISMATCHED_SHUNTS. Reading ErrorDict by indexer with a code that has no entry throws
        /// KeyNotFoundException, so use TryGetValue or ContainsKey for such codes.
        /// </summary>
        public enum StudioErrorEnum
        {
            /// <summary>
            /// OK also gets an entry in Init, so a lookup on OK returns data instead of throwing.
            /// </summary>
            OK,

            //Communications errors
            NO_INSTRUMENT,
            CONFIG_DIFFERENT,
            COMM_TIMEOUT,
            RESULTS_DATABASE_WRITE,
            RESULTS_DATABASE_READ,
            REPORTS_DATABASE_WRITE,
            REPORTS_DATABASE_READ,
            RESULTS_EXPORT_WRITE,
            NOT_ENOUGH_CHANNELS,
            WRONG_SHUNT,
            MISMATCHED_SHUNTS,
            //General errors
            UNKNOWN_ERROR,          
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Adds one entry per code with Dictionary.Add. A second call on a filled table throws
        /// ArgumentException on the first duplicate key, which is OK, and stops there. The
        /// UNKNOWN_ERROR text joins in Resources.ProgPublisherFull at the moment Init runs, so the
        /// publisher name is fixed from then on.
        /// </summary>
        static public void Init()
        {                                    
            ErrorDict.Add(StudioErrorEnum.OK, new ClsErrorData("Reason1",
                                                               "Suggestion1"));
            ErrorDict.Add(StudioErrorEnum.NO_INSTRUMENT, new ClsErrorData("An instrument cannot be detected",
                                                                          "All undetected instruments have been highlighted in red. Please check all configured instruments are present, connected, and switched on."));
            ErrorDict.Add(StudioErrorEnum.CONFIG_DIFFERENT, new ClsErrorData("Instrument configuration is different",
                                                                             "Please check your instruments"));
            ErrorDict.Add(StudioErrorEnum.COMM_TIMEOUT, new ClsErrorData("Timed Out when connecting to instrument",
                                                                         "Please make sure all instruments are connected properly and none are remote mode. Press 'LOCAL' to remove from remote mode. (Light will go out.)"));
            ErrorDict.Add(StudioErrorEnum.RESULTS_DATABASE_WRITE, new ClsErrorData("Unable to write to the results database. This database is used to record all results for the data logging system.",
                                                                                   "Please restore your database from a backup or regenerate it by clicking the Regenerate button. Regeneration will cause loss of all existing data in the database."));
            ErrorDict.Add(StudioErrorEnum.RESULTS_DATABASE_READ, new ClsErrorData("Unable to read from the results database. This database is used to record all results for the data logging system.",
                                                                                   "Please restore your database from a backup or regenerate it by clicking the Regenerate button. Regeneration will cause loss of all existing data in the database."));
            // Entries are added in a different order from the enum. This has no effect, because
            // lookups go by key.
            ErrorDict.Add(StudioErrorEnum.RESULTS_EXPORT_WRITE, new ClsErrorData("Unable to export results to the file. The results export has failed.",
                                                                                 "Please check the file is not read only and that you have permission to write to the folder"));
            ErrorDict.Add(StudioErrorEnum.REPORTS_DATABASE_WRITE, new ClsErrorData("Unable to write to the database. This database is used to record all test, contacts and reports information.",
                                                                                   "Please restore your database from a backup or regenerate it by clicking the Regenerate button. Regeneration will cause loss of all existing data in the database."));
            ErrorDict.Add(StudioErrorEnum.REPORTS_DATABASE_READ, new ClsErrorData("Unable to read from the database. This database is used to record all test, contacts and reports information.",
                                                                                   "Please restore your database from a backup or regenerate it by clicking the Regenerate button. Regeneration will cause loss of all existing data in the database."));
            // The reason and suggestion texts are shown to the user. They refer to red
            // highlighting of group tabs, which other code must perform.
            ErrorDict.Add(StudioErrorEnum.NOT_ENOUGH_CHANNELS, new ClsErrorData("Cannot create a group because an instrument does not have enough channels fitted",
                                                                                   "All groups tabs which cannot be created have been highlighted in red. Please dismiss this dialogue and check all instruments group tabs."));
            ErrorDict.Add(StudioErrorEnum.WRONG_SHUNT, new ClsErrorData("A PM6000 group was configured to use a type of shunt different to the one attached.",
                                                                                   "All PM6000 groups where the type of shunt selected is different to the one attached have been highlighted in red. Please dismiss this dialogue and check shunt selection on all PM6000 group tabs."));
            //GENERAL ERRORS
            ErrorDict.Add(StudioErrorEnum.UNKNOWN_ERROR,   new ClsErrorData("Internal Application Error",
                                                                            "An unknown internal error has occurred. We are sorry for the inconvenience. If you would like to help us resolve this issue then please contact " + Resources.ProgPublisherFull + "."));
        }

        #endregion

        #region Member Variables
        /// <summary>
        /// Public and mutable, so any code can add, replace or remove entries after Init has run.
        /// </summary>
        static public Dictionary<StudioErrorEnum, ClsErrorData> ErrorDict = new Dictionary<StudioErrorEnum, ClsErrorData>();
        #endregion      
    }

    #region Error Data Class
    /// <summary>
    /// Plain text pair returned from ErrorDict. Both fields are public and can be changed by any
    /// holder of the object.
    /// </summary>
    public class ClsErrorData
    {
        public string Reason;
        public string Suggestion;

        /// <summary>
        /// Stores both strings exactly as given, with no check for null or empty text.
        /// </summary>
        public ClsErrorData(string reason, string suggestion)
        {
            Reason = reason;
            Suggestion = suggestion;
        }
    }
    #endregion   
}
