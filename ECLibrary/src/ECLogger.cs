/*
 * Sends the experience centre's log records to the program's log, each prefixed with "ECenter " so
 * they can be told apart. Only the ERROR priority is written at error level, and any other number
 * goes to debug.
 */
using System;
using ProgramLog = DorreVan.Common.Utility.Logging.Log;

namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>The experience centre's log, written to the program's log.</summary>
    public static class ECLogger
    {
        /// <summary>How much a record matters.</summary>
        public static class Pri
        {
            public const int ERROR = 0;
            /// <summary>Detail: what the experience centre is doing.</summary>
            public const int RUDE = 3;
        }

        /// <summary>A separating line.</summary>
        public static void Log()
        {
            ProgramLog.Debug("ECenter ----------------------------------------");
        }

        public static void Log(string message)
        {
            ProgramLog.Debug("ECenter " + message);
        }

        public static void Log(int priority, string source, string message)
        {
            // With source "ECPendingFetch" and message "x", the record is "ECenter ECPendingFetch:
            // x".
            string record = "ECenter " + source + ": " + message;
            if (priority == Pri.ERROR)
            {
                ProgramLog.Error(record);
            }
            else
            {
                ProgramLog.Debug(record);
            }
        }

        public static void Log(int priority, string source, string message, Exception ex)
        {
            // The concatenation includes the exception's ToString() text, and a null exception
            // adds only a trailing space.
            Log(priority, source, message + " " + ex);
        }
    }
}
