using System;
using System.IO;

namespace PowerLink.Logger
{
    /// <summary>
    /// Static class that does the logging
    /// </summary>
    internal static class ClsLogger
    {
        /// <summary>
        /// Log levels. A message is logged if its level is not above the configured log level.
        /// </summary>
        public enum Levels { FATAL = 0, WARN = 4, INFO = 5, DEBUG = 10 };

        /// <summary>
        /// Until Init runs, only FATAL messages pass the level filter.
        /// </summary>
        static private Levels _LogLevel = Levels.FATAL;
        static private String _FileName;
        static private String _AppName;

        /// <summary>
        /// Init the logger
        /// </summary>
        /// <param name="appName">Application name for logging</param>
        /// <param name="fileName">Log file name</param>
        /// <param name="LogLevel">Highest log level for a message to appear in the log</param>
        public static void Init(String appName, String fileName, int LogLevel)
        {
            _FileName = fileName;
            _AppName = appName;
            // The integer is cast without a range check. For example, 7 lets WARN and INFO through
            // but not DEBUG.
            _LogLevel = (Levels)LogLevel;
        }

        /// <summary>
        /// Internal apend that all public methods write to
        /// </summary>
        /// <param name="line">The string to log</param>
        /// <param name="level">Log level for the message</param>
        internal static void Log(String line, Levels level)
        {
            StreamWriter sw;
            try
            {
                // The file is opened and closed on every call, even when the level filter then
                // drops the message.
                if (!File.Exists(_FileName))
                {
                    sw = new StreamWriter(_FileName);
                }
                else
                {
                    sw = File.AppendText(_FileName);
                }

                try
                {
                   // Lower numbers are more severe. At level INFO (5), WARN (4) is written and
                   // DEBUG (10) is not.
                   if (level <= _LogLevel ) sw.WriteLine(string.Format("[{0}] {1}", DateTime.Now, line));
                }

                finally
                {
                    // Closing in finally releases the file even if the write throws. The outer
                    // catch swallows every failure, including a null file name before Init, so
                    // logging never throws to the caller.
                    sw.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Methods to support error level logging
        /// </summary>
        /// <param name="s1">Source</param>
        /// <param name="s2">Method</param>
        /// <param name="msg">Message</param>
        /// <param name="level">Log level</param>
        public static void Error(String s1, String s2, String msg, Levels level)
        {
            Log(string.Format("<<< ERROR >>> {0} {1} : {2}", s1, s2, msg), level);
        }

        /// <summary>
        /// Methods to support event level logging
        /// </summary>
        /// <param name="s1">Source</param>
        /// <param name="s2">Method</param>
        /// <param name="msg">Message</param>
        /// <param name="level">Log level</param>
        public static void Event(String s1, String s2, String msg, Levels level)
        {
            Log(string.Format("<<< EVENT >>> {0} {1} : {2}", s1, s2, msg), level);
        }

        /// <summary>
        /// Methods to support app stop logging
        /// </summary>
        public static void Final()
        {
            // Logged at FATAL so it passes any configured level.
            Log(string.Format("STOP {0}", _AppName), Levels.FATAL);
        }
    }
}
