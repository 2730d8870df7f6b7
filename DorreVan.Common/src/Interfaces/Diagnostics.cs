/*
 * Writes an exception and extra text to the Windows event log as an error entry under a fixed
 * source name. Any failure is swallowed, so logging never throws.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;

namespace DorreVan.Common.Interfaces
{
    public static class Diagnostics
    {
        private static readonly string Event_System_Provider_Name = "IXVEVO AdvisorUpdate";

        public static void WriteEventLog(Exception e, String addl)
        {
            string eventMsg = string.Empty;

            if (addl == null)
                addl = string.Empty;

            try
            {
                // LOG all the information.
                if (e != null)
                {
                    if (!string.IsNullOrEmpty(e.Message))
                        eventMsg = e.Message;

                    if (!string.IsNullOrEmpty(e.StackTrace))
                        eventMsg += e.StackTrace;
                }

                // Message and stack trace are joined with no separator, then a space and addl. A
                // null exception leaves only " " plus addl.
                EventLog.WriteEntry(Event_System_Provider_Name, eventMsg + " " + addl, EventLogEntryType.Error);

            }
            catch (Exception)
            {
                // Don't do anything
            }
        }
    }
}
