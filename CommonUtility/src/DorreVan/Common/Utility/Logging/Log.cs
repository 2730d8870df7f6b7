using System;
using System.Diagnostics;

namespace DorreVan.Common.Utility.Logging
{
    /// <summary>
    /// The program's log: each record goes to the trace listeners (the debugger's output, and what
    /// the application's config adds) with its level and time. HandleException records an
    /// exception and answers whether the caller should rethrow it.
    /// </summary>
    public static class Log
    {
        /// <summary>The policy under which the caller passes the exception on.</summary>
        public const string PropagatePolicy = "Propagate Policy";

        public static void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        /// <summary>
        /// Records an exception caught in a method of <paramref name="source"/>; the place that
        /// caught it handles it, so it is not rethrown.
        /// </summary>
        public static bool HandleException(Exception ex, Type source)
        {
            Error((source == null ? string.Empty : source.FullName + ": ") + ex);
            return false;
        }

        /// <summary>
        /// Records an exception under the named policy: the "Propagate Policy" rethrows it, any
        /// other policy keeps it where it was caught.
        /// </summary>
        public static bool HandleException(Exception ex, string policy)
        {
            Error(policy + ": " + ex);
            return policy == PropagatePolicy;
        }

        private static void Write(string level, string message)
        {
            Trace.WriteLine(string.Format("{0:u} {1} {2}", DateTime.Now, level, message));
        }
    }
}
