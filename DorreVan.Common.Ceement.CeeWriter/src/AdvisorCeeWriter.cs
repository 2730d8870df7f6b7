/*
 * Collects usage events in memory and moves them to disk on one background thread, with callers
 * and worker sharing a single monitor lock. writeElement appends to a CeeElementBuffer and pulses
 * the worker when the buffer is full. The worker also wakes on a timer or when the application
 * exits. Each wake-up merges buffered elements into the temp XML log. When the reporting deadline
 * has passed or the temp log is too large, the worker starts a fresh temp log, writes the old one
 * as a checksum-named report and launches the uploader. Sequence numbers and the deadline persist
 * in user settings across runs.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using System.Collections;
using DorreVan.Common.SystemStatus;

namespace DorreVan.Common.Ceement.CeeWriter
{   
    /// <summary>
    /// One instance owns one worker thread; the constructor reads Application.Current, so it needs
    /// a running WPF application.
    /// </summary>
    public class AdvisorCeeWriter
    {
        /// <summary>
        /// Restores numbering state from settings, then starts the worker and subscribes to Exit.
        /// </summary>
        public AdvisorCeeWriter()
        {
            m_cfg = CeeConfig.Default;

            // Determine if it's the first time the program is being executed.
            FileInfo ceeTmpFile;
			// NextElementSeq keeps its default of -1 only until the first run saves it, so this
			// branch runs once per user; with the default interval of 168 hours the first report
			// is due a week after first launch.
			if (m_cfg.NextElementSeq < 0){				
                m_cfg.NextTransferTime = DateTime.Now.AddHours(m_cfg.CeeIntervalInHour);
                m_cfg.NextElementSeq = 1;
            }else{
                // Determine if the CEE log was removed since the last run.
                ceeTmpFile = new FileInfo(Environment.ExpandEnvironmentVariables(m_cfg.CeeLogPath) + "\\" + CEE_TMP_FILE);
                // Without the temp log the elements numbered earlier are gone, so numbering
                // restarts at 1 instead of continuing from the saved value.
                if (ceeTmpFile.Exists == false){
                    m_cfg.NextElementSeq = 1;
                }
            }
            // Persists the deadline and starting sequence before the worker starts reading them.
            m_cfg.Save();


            m_ceeElementBuffer = new CeeElementBuffer();
            // Continues numbering where the last run stopped: a saved value of 42 gives the next
            // element sequence-id 42.
            m_ceeElementBuffer.Seq = m_cfg.NextElementSeq;

            m_appName = m_cfg.CeeAppID;

            // Session attributes are fixed for this instance and copied into every new log by
            // createNewCeeLog; a missing viewmode property is stored as a null value.
            m_sessionAtts = new Hashtable();
            // Keep track of the application's viewmode value per run.
            m_sessionAtts.Add("viewmode", (String)System.Windows.Application.Current.Properties["viewmode"]);
            
            m_stopWorkerThread = false;
            // A new Thread is a foreground thread, so the process keeps running until
            // ScheduledProcess leaves its loop; ExitHandler is what lets it leave.
            m_workerThread = new Thread(new ThreadStart(ScheduledProcess));
            m_workerThread.Start();

            // Register for application's exit event
            System.Windows.Application.Current.Exit += new System.Windows.ExitEventHandler(ExitHandler);
        }        

		/// <summary>
		/// Write CEE log. This function will save CEE information as a CEE element.
		/// </summary>
		public void writeElement(string name, string type, Hashtable attributes)
		{
			ICeeElementSequence elementSeq = null;
			try
			{
				Monitor.Enter(SHARED_ACCESS);
                // Events are dropped once shutdown has begun or when the user has not opted in;
                // the check runs under the lock, so no element is buffered after ExitHandler has
                // set the flag.
                if (m_stopWorkerThread == false && CeeManager.isUserOptedIn())
                {
                    // Add element and its attribute into local memory buffer.
					elementSeq = m_ceeElementBuffer.addElement(name, type);

                    if (attributes != null){
                        // Each value is cast to string; a non-string value throws, the exception
                        // is swallowed below, and the element stays buffered with only the
                        // attributes added before it.
                        foreach (string key in attributes.Keys) {                      
                            m_ceeElementBuffer.addElementAttribute(elementSeq, key, (string)attributes[key]);
                        }
                    }

                    // Notify working thread if CEE log buffer reaches a certain amount.
                    if (m_ceeElementBuffer.Count >= m_cfg.MaxElementInBuffer)
                    {
                        // Wakes the worker early: with the default limit of 20, the twentieth
                        // element triggers a write without waiting for the timer. If the worker is
                        // busy the pulse is lost, but the elements still go out at its next
                        // wake-up.
                        Monitor.Pulse(SHARED_ACCESS);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
        }

        /// <summary>Occurs when the application is exiting, after all top level windows have closed.</summary>
        protected void ExitHandler(object src, System.Windows.ExitEventArgs e)
        {
            try
            {
                Monitor.Enter(SHARED_ACCESS);
                // Setting the flag and pulsing under the lock wakes the worker at once. It still
                // finishes that pass, saving any buffered elements to the temp log, before the
                // loop test sees the flag.
                m_stopWorkerThread = true;
                Monitor.Pulse(SHARED_ACCESS);
            }            
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
        }
       
        /// <summary>
        /// Work for the worker thread.         
        /// </summary>
        private void ScheduledProcess()
        {
            DirectoryInfo ceeHome = null;
            string ceeTmpFilePath = null;

            try
            {
                // Determine if the CEE log directory exists.
                ceeHome = new DirectoryInfo(Environment.ExpandEnvironmentVariables(m_cfg.CeeLogPath));
                // The directory is created on first use; if that fails, the stop flag also makes
                // writeElement drop every later event.
                if (ceeHome.Exists == false)
                {
                    ceeHome.Create();
                }

                // Build the CEE temp file path.
                ceeTmpFilePath = ceeHome.FullName + "\\" + CEE_TMP_FILE;            
            }
            catch (Exception) {
                // We cannot function without the CEE log directory. Just return.
                m_stopWorkerThread = true;
            }
            
            while (!m_stopWorkerThread) {
                CeeLog ceeLog = null;
                
                try
                {
                    Monitor.Enter(SHARED_ACCESS);
                    // Sleeps until pulsed or until the write interval passes (the default 30
                    // minutes is 30 * 60 * 1000 = 1,800,000 ms); Wait releases the lock while
                    // sleeping and retakes it before returning.
                    Monitor.Wait(SHARED_ACCESS, m_cfg.WriteIntervalInMin * 60 * 1000);

                    // Determine if it's time to transfer the CEE logs we have so far            
                    if (m_cfg.NextTransferTime < DateTime.Now)
                    {
                        ceeLog = loadCeeLogFromTmp(ceeTmpFilePath);
                        if (m_ceeElementBuffer.Count > 0)
                        {
                            ceeLog.addElements(m_ceeElementBuffer.getElements());
                        }
                        // The fresh log gets a new start time, and saving it over the temp file
                        // clears the elements just moved into ceeLog.
                        CeeLog newCeeLog = createNewCeeLog();                        
                        
                        // Save elements in the buffer.
                        m_cfg.NextElementSeq = 1;
                        m_ceeElementBuffer.Seq = m_cfg.NextElementSeq;
                        // saveCeeLogToTmp also writes the buffer's Seq, now 1, back to
                        // NextElementSeq, so numbering restarts for the next report.
                        saveCeeLogToTmp(newCeeLog, ceeTmpFilePath);
                        // The next deadline counts from now, not from the old deadline, so a late
                        // run does not cause a string of back-to-back reports.
                        m_cfg.NextTransferTime = DateTime.Now.AddHours(m_cfg.CeeIntervalInHour);
                        m_cfg.Save();
                    }
                    else if (m_ceeElementBuffer.Count > 0)
                    { // It's not time to transfer CEE log but postpone writing CEE logs to CEE temp
                      // file until it reaches a certain amount.

                        // Determine if CEE tmp file has surpassed the maximum size
                        FileInfo ceeTmpFile = new FileInfo(ceeTmpFilePath);
                        // The default MaxFileSizeInKB of 50 gives a limit of 50 * 1024 = 51,200
                        // bytes; past it the temp log is sent early and NextTransferTime is left
                        // unchanged.
                        if (ceeTmpFile.Exists && (ceeTmpFile.Length > (m_cfg.MaxFileSizeInKB * CONVERSION_FACTOR_KB)))
                        {                            
                            ceeLog = loadCeeLogFromTmp(ceeTmpFilePath);
                            ceeLog.addElements(m_ceeElementBuffer.getElements());
                            CeeLog newCeeLog = createNewCeeLog();
                            
                            // Save current elements in the buffer.
                            m_cfg.NextElementSeq = 1;
                            m_ceeElementBuffer.Seq = m_cfg.NextElementSeq;
                            saveCeeLogToTmp(newCeeLog, ceeTmpFilePath);
                        }
                        else
                        {
                            // Below the limit the buffer is merged into the temp log and written
                            // back, so the temp file grows with each pass and survives a restart.
                            CeeLog currentCeeLog = loadCeeLogFromTmp(ceeTmpFilePath);
                            currentCeeLog.addElements(m_ceeElementBuffer.getElements());

                            // Save current elements in the buffer.
                            // Don't have to reset Ceement session info since it's not time to send CEE yet.
                            saveCeeLogToTmp(currentCeeLog, ceeTmpFilePath);
                        }
                    }
                }
                finally
                {
                    // The lock is released before the report is written and the uploader is
                    // started, so writeElement callers are not blocked by that file work and
                    // process start.
                    Monitor.Exit(SHARED_ACCESS);
                }
                
                // Transfer CEE log (if it exists) and launch CEEMENT process.
                if (ceeLog != null)
                {
                    try
                    {
                        // Opt-in is checked again here; if it is off, the log already removed from
                        // the temp file is discarded.
                        if (CeeManager.isUserOptedIn())
                        {
                            string endTime = String.Format("{0:MM/dd/yyyy HH:mm:ss UTC}", DateTime.Now.ToUniversalTime());
                            ceeLog.addSessionAttribute("end", endTime);                            
                            saveToCeeFile(ceeLog);
                            // launchCeement wraps start failures in CeeManagerException. The empty
                            // catch swallows that and any file error from saveToCeeFile, so the
                            // loop keeps running.
                            CeeManager.launchCeement(m_appName);
                        }
                    }
                    catch (Exception)
                    {                       
                    }
                }
            }
        }

        /// <summary>
        /// Save CEE log in CEE temporary log file.
        /// The log file is used for future reference until it's time to send CEE logs.
        /// </summary>
        /// 
        /// NOTE: 
        ///  If the application is closed before CEE log file is sent, 
        ///  application can use this file to recall previous CEE logs.          
        private void saveCeeLogToTmp(CeeLog ceeLog, string tmpFilePath)
        {
            
            try
            {
                // When the user is not opted in, nothing is written and NextElementSeq is not
                // updated.
                if (CeeManager.isUserOptedIn())
                {
                    // Save CEE log information in CEE temp file.
                    using (StreamWriter ceeLogWriter = new StreamWriter(tmpFilePath))
                    {
                        // Add a comment.
                        ceeLogWriter.WriteLine("<!--" + m_cfg.Comment + "-->");

                        // Serialize CEE log information, and save it in a file.                    
                        XmlSerializer serializer = new XmlSerializer(typeof(CeeLog));
                        XmlSerializerNamespaces xmlns = new XmlSerializerNamespaces();
                        // Mapping the empty prefix to the empty namespace keeps the serializer
                        // from adding xsi and xsd declarations to the root element.
                        xmlns.Add("", "");
                        serializer.Serialize(ceeLogWriter, ceeLog, xmlns);
                        ceeLogWriter.Close();

                        // Save next element sequence number.
                        m_cfg.NextElementSeq = m_ceeElementBuffer.Seq;
                        m_cfg.Save();
                    }
                }
            }
            catch (Exception) {
                // Do nothing.
            }
        }

        /// <summary>
        /// Returns the stored log, or a fresh one with new session attributes when the file is
        /// missing or cannot be read or parsed, so callers can add elements without checking.
        /// </summary>
        private CeeLog loadCeeLogFromTmp(string tmpFilePath)
        {
            CeeLog ceeLog = null;
            try
            {
                FileInfo ceeTmpFile = new FileInfo(tmpFilePath);                
                if (ceeTmpFile.Exists)
                {
                    using (StreamReader ceeLogReader = new StreamReader(tmpFilePath))
                    {
                        ceeLogReader.ReadLine(); // Skip the first comment line.
                        XmlSerializer serializer = new XmlSerializer(typeof(CeeLog));
                        ceeLog = serializer.Deserialize(ceeLogReader) as CeeLog;
                        ceeLogReader.Close();
                    }
                }
                else
                {
                    ceeLog = createNewCeeLog();
                }
            }
            catch (Exception) {
                ceeLog = createNewCeeLog();                
            }
            return ceeLog;
        }

        /// <summary>
        /// Builds a log with no elements whose session carries the version, a UTC start time and
        /// each per-run session attribute, in that order.
        /// </summary>
        private CeeLog createNewCeeLog()
        {
            CeeLog ceeLog = new CeeLog(m_appName);

            // Record app version on sessio-tracking attribute.
            DorreVanInfo appInfo = DorreVanInfo.GetInstance();
            ceeLog.addSessionAttribute("version", appInfo.Version);

            // Record app launch time on sessio-tracking attribute.
            string launchTime = String.Format("{0:MM/dd/yyyy HH:mm:ss UTC}",
                                              DateTime.Now.ToUniversalTime());
            ceeLog.addSessionAttribute("start", launchTime);

            

            foreach (string key in m_sessionAtts.Keys) {
                ceeLog.addSessionAttribute(key, (string)m_sessionAtts[key]);
            }           

            return ceeLog;
        }

        /// <summary>
        /// Save CEE information to CEE file using the checksum as the file name.
        /// </summary>
        public void saveToCeeFile(CeeLog ceeLog)
        {
            // Reports go into the same directory as the temp log.
            string filePath = Environment.ExpandEnvironmentVariables(m_cfg.CeeLogPath);

            using (MemoryStream ceeLogStream = serializeCeeLog(ceeLog))
            using (StreamReader ceeLogReader = new StreamReader(ceeLogStream))
            using (Stream memStream = new MemoryStream())
            using (Stream buffStream = new BufferedStream(memStream))
            using (StreamWriter ceeStreamWriter = new StreamWriter(buffStream))
            {
                ceeLogReader.ReadLine(); // Skip the first line (XML version info)
                createCeeStream(ceeLogReader, ceeStreamWriter);
                // Seeking the BufferedStream flushes its write buffer into memStream and rewinds
                // it, so the checksum reads every byte written.
                buffStream.Seek(0, SeekOrigin.Begin);

                // Create a CEE file using the checksum as a file name.
                CRC32Util crc32Util = new CRC32Util();
                // The checksum is a non-negative value below 2^32 written in decimal, so a
                // checksum of 305419896 names the file 305419896.cee; identical content gives the
                // same name and overwrites the earlier file.
                long checkSum = crc32Util.getCRC32((BufferedStream)buffStream);
                // getCRC32 leaves the stream at its end, so it is rewound again before copying.
                buffStream.Seek(0, SeekOrigin.Begin);
                StreamWriter ceeFileWriter = null;
                StreamReader ceeStreamReader = null;
                try
                {
                    ceeFileWriter = new StreamWriter(filePath + "\\" + checkSum + ".cee");
                    ceeStreamReader = new StreamReader(buffStream);

                    string line = null;
                    while ((line = ceeStreamReader.ReadLine()) != null) {
                        ceeFileWriter.WriteLine(line);
                    }
                    ceeFileWriter.Close();
                }
                finally
                {
                    
                    if (ceeFileWriter != null)
                    {
                        try
                        {
                            ceeFileWriter.Close();
                        }
                        catch (Exception) { }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Serialize CEE log information into memory stream
        /// </summary>
        private MemoryStream serializeCeeLog(CeeLog ceeLog)
        {
            MemoryStream ceeStream = new MemoryStream();

            // Create XML CEE information using CEE log.
            XmlSerializer serializer = new XmlSerializer(typeof(CeeLog));
            XmlSerializerNamespaces xmlns = new XmlSerializerNamespaces();
            xmlns.Add("", "");
            serializer.Serialize(ceeStream, ceeLog, xmlns);
            // Rewound so the caller's reader starts at the declaration line.
            ceeStream.Seek(0, SeekOrigin.Begin);
            return ceeStream;
        }

        /// <summary>
        /// Copy CEE log information from the given CEE log reader and
        /// add CEE comment to the top of the information.
        /// </summary>
        private void createCeeStream(StreamReader ceeLogReader, 
                                     StreamWriter ceeStreamWriter)
        {
            // A null or empty comment adds no line, so the report then starts directly with the
            // root element.
            if (m_cfg.Comment != null && m_cfg.Comment.Length > 0)
            {
                ceeStreamWriter.WriteLine("<!--" + m_cfg.Comment + "-->");
            }
            
            string line = null;
            while ((line = ceeLogReader.ReadLine()) != null) {
                ceeStreamWriter.WriteLine(line);
            }
            // Flush pushes the writer's buffer into the BufferedStream; without it, the checksum
            // and the copy would miss the tail of the text.
            ceeStreamWriter.Flush();
        }
        
        /// <summary>
        /// Static, so every instance shares one lock; writeElement, ExitHandler and the worker
        /// guard the buffer and settings with it.
        /// </summary>
        private static string SHARED_ACCESS = "AdvisorCeeWriterLock";
        private const string CEE_TMP_FILE = "cee.tmp";
        private const int CONVERSION_FACTOR_KB = 1024;

        private string m_appName = null;
        private CeeConfig m_cfg = null;
        private CeeElementBuffer m_ceeElementBuffer = null;        
        private Thread m_workerThread = null;
        /// <summary>
        /// Set by ExitHandler or by a failed directory setup; the worker loop ends once it is true.
        /// </summary>
        private bool m_stopWorkerThread;

        private Hashtable m_sessionAtts = null;
    }    
}
