using System;
using System.Diagnostics;

namespace DorreVan.Common.VersionManager
{
    /// <summary>
    /// The updater's log: while VersionManagerConfig.TraceOn is set, each record goes through the
    /// trace source named TraceName to the XML log file LogFile.
    /// </summary>
    public class VersionManager
    {
        private static TraceSource trace;

        private static TraceSource Trace
        {
            get
            {
                if (trace == null)
                {
                    trace = new TraceSource(VersionManagerConfig.Default.TraceName, SourceLevels.All);
                    trace.Listeners.Add(new XmlWriterTraceListener(VersionManagerConfig.Default.LogFile));
                }
                return trace;
            }
        }

        public void AddLogRecord(string record)
        {
            if (VersionManagerConfig.Default.TraceOn)
            {
                Trace.TraceEvent(TraceEventType.Information, 0, record);
                Trace.Flush();
            }
        }

        public void AddLogRecord(Exception ex, string record)
        {
            if (VersionManagerConfig.Default.TraceOn)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, record + " " + ex);
                Trace.Flush();
            }
        }
    }
}
