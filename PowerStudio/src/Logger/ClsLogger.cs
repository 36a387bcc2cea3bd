using System;
using System.IO;

namespace PowerStudio.Logger
{
    // Class to handle writing program actions to a file. Defines the 
    // directory and name of log file and timestamps the log file events.

    public static class ClsLogger
    {
        #region ENUM
        // levels for logging
        public enum Levels
        {
            /// <summary>
            /// Fatal error, program will close.
            /// </summary>
            FATAL = 0,

            /// <summary>
            /// Major, Important error messages.
            /// </summary>
            WARN = 4,

            /// <summary>
            /// Informational messages.
            /// </summary>
            INFO = 5,

            /// <summary>
            /// Debug messages for troubleshooting purpose.
            /// </summary>
            DEBUG = 10
        }
        #endregion

        #region Private Properties
        private static string _FileName;
        private static string _AppName;
        /// <summary>
        /// A message is written only when its level is at or below this value, so FATAL (0) is
        /// always written. For example, LogLevel 5 writes FATAL, WARN and INFO but not DEBUG.
        /// </summary>
        static Levels _LogLevel = Levels.FATAL;
        #endregion

        //***********************************************
        /// <summary>
        /// This initializes the log file and
        /// makes the backups for it.
        /// </summary>
        /// <param name="fileName"></param>
        //***********************************************
        public static void Init(
            string appName, 
            string fileName, 
            int LogLevel)
        {
            _FileName = fileName;
            _AppName = appName;
            // The int is cast without a range check; a value such as 7 still works as a threshold
            // and keeps INFO but drops DEBUG.
            _LogLevel = (Levels)LogLevel;

            if (File.Exists(_FileName))
            {
                FileInfo inf = new FileInfo(_FileName);
                // Rotation happens only here, at start-up, when the log exceeds 102400 bytes.
                if (inf.Length > 1024 * 100)
                {
                    string fnBak3;
                    string fnBak2;
                    string fnBak1;

                    fnBak3 = Path.ChangeExtension(_FileName, "bk3");
                    fnBak2 = Path.ChangeExtension(_FileName, "bk2");
                    fnBak1 = Path.ChangeExtension(_FileName, "bk1");

                    // Delete the oldest backup file
                    if (File.Exists(fnBak3))
                        File.Delete(fnBak3);

                    if (File.Exists(fnBak2))
                    {
                        File.Copy(fnBak2, fnBak3);
                        File.Delete(fnBak2);
                    }

                    if (File.Exists(fnBak1))
                    {
                        File.Copy(fnBak1, fnBak2);
                        File.Delete(fnBak1);
                    }

                    File.Copy(_FileName, fnBak1);
                    // The current log is removed, so this run starts a new file.
                    File.Delete(_FileName); 
                }
            }

            // Log application start and logging details.
            Log(String.Format("START {0}", _AppName), Levels.FATAL);
            Log(String.Format("Log Level {0}", _LogLevel), Levels.FATAL);
        }


        //***********************************************
        /// <summary>
        /// This method logs the string parameter to the
        /// log file with a time stamp.
        /// </summary>
        /// <param name="line"></param>
        //***********************************************
        public static void Log(string line, Levels level)
        {
            try
            {
                // no file, do nothing
                if (_FileName == null)
                    return;

                StreamWriter sw;
                if (!File.Exists(_FileName))
                    sw = new StreamWriter(_FileName);
                else
                    sw = File.AppendText(_FileName);
                using (sw)
                {
                    if (level <= _LogLevel)
                        sw.WriteLine(String.Format("[{0}] {1}", DateTime.Now, line));
                }
            }
            catch (Exception)
            {
            }
        }

        //***********************************************
        /// <summary>
        /// Convenience method for logging error messages.
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <param name="msg"></param>
        //***********************************************
        public static void Error(string s1, string s2, string msg, Levels level = Levels.WARN)
        {
            Log(String.Format("<<< ERROR >>> {0} {1} : {2}", s1, s2, msg), level);
        }

        //***********************************************
        public static void Final()
        {
            // Written at FATAL so it always appears in the log.
            Log(String.Format(@"STOP {0}", _AppName), Levels.FATAL);
        }
    }
}
