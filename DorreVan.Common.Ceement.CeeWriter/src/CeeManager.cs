/*
 * Static helpers that start the external uploader and preference tool and read the opt-in setting.
 * The opt-in state comes from a Track= line in an ini-style file; it is read once and cached until
 * launchPrefSetter succeeds and marks it stale. Both tools run as separate processes at paths
 * taken from the shared settings, with environment variables expanded.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace DorreVan.Common.Ceement.CeeWriter
{      
    public class CeeManager{

        public static bool isCeeEnabled(string appName) 
        {
            bool flag = false;
            int maxWaitTimeInMilliSec = 2000;
            try {                
                // Asks the uploader with "<appName> isenabled" and waits at most 2000 ms.
                using (Process proc = Process.Start(Environment.ExpandEnvironmentVariables(m_cfg.CeeAppPath), appName + " isenabled"))
                {
                    proc.WaitForExit(maxWaitTimeInMilliSec);
                    int exitCode = proc.ExitCode;
                    // Any positive exit code means enabled. If the process is still running after the
                    // wait, reading ExitCode throws, which is caught and reported as not enabled.
                    flag = exitCode > 0;
                }
            }catch (Exception) {
                flag = false;
            } 
            return flag;
        }

        public static bool isUserOptedIn() 
        {
            if (m_refreshOptIn)
            {
                FileInfo optInFile = new FileInfo(Environment.ExpandEnvironmentVariables(m_cfg.SysOptInPath));
                // A missing file returns false without caching, so the file is checked again on
                // each call until it appears.
                if (!optInFile.Exists)
                {
                    return false;
                }

                m_cachedOptedIn = getOptInFlag(optInFile);
                // After a successful read the file is not reopened until m_refreshOptIn is set
                // again.
                m_refreshOptIn = false;
            }

            return m_cachedOptedIn;

        }

        public static bool optInFileExists()
        {
            FileInfo optInFile = new FileInfo(Environment.ExpandEnvironmentVariables(m_cfg.SysOptInPath));
            return optInFile.Exists;
        }

        public static void launchCeement(string appName) 
        {
            try {
                // Passes only the application id and does not wait for the uploader.
                Process.Start(Environment.ExpandEnvironmentVariables(m_cfg.CeeAppPath), appName);
            } catch (Exception ex) 
            {
                throw new CeeManagerException("Error occured while launching Ceement", ex);
            }
        }

        
        public static void launchPrefSetter(string args)
        {
            Process proc = null;
            try 
            {
                proc = Process.Start(Environment.ExpandEnvironmentVariables(m_cfg.PrefSetterPath), args); 
                // Waits without a time limit for the preference tool to finish.
                proc.WaitForExit(); 
            }
            catch (Exception ex) 
            {
                throw new CeeManagerException("Unable to change preference: " + ex.Message);
            }

            // A negative exit code counts as failure; zero or above counts as success.
            if (proc.ExitCode < 0)
            {
                throw new CeeManagerException("Unabled to change preferece: error code " + proc.ExitCode);
            }

            // Marks the cached opt-in state stale so the next isUserOptedIn call rereads the file.
            m_refreshOptIn = true;
        }
        
       

        private static bool getOptInFlag(FileInfo optInFileInfo)
        {
            bool flag = false;
            if (optInFileInfo.Exists)
            {
                using (StreamReader reader = optInFileInfo.OpenText())
                {
                    string line = null;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Only the first line starting with Track= counts.
                        if (line.StartsWith("Track=")) 
                        {
                            break;
                        }
                    }
                    if (line != null)
                    {
                        string optInFlag = line.Substring("Track=".Length);
                        if (optInFlag != null)
                        {
                            try
                            {
                                // Track=1 or Track=2 gives true and Track=0 gives false; Track=yes
                                // fails to parse and gives false, and so does a file with no
                                // Track= line.
                                int intFlag = Convert.ToInt32(optInFlag);
                                if (intFlag == 0)
                                {
                                    flag = false;
                                }
                                else
                                {
                                    flag = true;
                                }
                            }
                            catch (Exception)
                            {
                                flag = false;
                            }
                        }
                    }
                }
            }
            return flag;
        }

        private static void saveOptInFlag(FileInfo optInFileInfo, bool optInFlag)
        {            
            // Copies the file line by line to a temp file, rewriting every Track= line as Track=1
            // or Track=0, then deletes the original and moves the copy into its place.
            if (optInFileInfo.Exists) {
                // Save current instance to a temporary file           
                string tmpFilePath = Path.GetTempFileName();
                FileInfo tmpFile = new FileInfo(tmpFilePath);
                using (StreamReader reader = optInFileInfo.OpenText())
                using (StreamWriter writer = tmpFile.CreateText())
                {   
                    string line = null;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.StartsWith("Track="))
                        {
                            if (optInFlag)
                            {
                                writer.WriteLine("Track=1");
                            }
                            else
                            {
                                writer.WriteLine("Track=0");
                            }
                        }
                        else
                        {
                            writer.WriteLine(line);
                        }
                    }                    
                }

                // Delete old Opt-in file
                string newPath = optInFileInfo.FullName;
                try
                {
                    optInFileInfo.Delete();
                }
                catch (Exception)
                {
                    throw new CeeManagerException("Opt-in mode cannot be changed. Opt-In file might be in use by another application.");
                }

                // Move Temporary file to Opt-In file location
                tmpFile.MoveTo(newPath);
            }
            else {
                throw new CeeManagerException("File, " + optInFileInfo.Name + ", doesn't exist");
            }
        }

        /// <summary>
        /// The same settings instance the writer gets through CeeConfig.Default.
        /// </summary>
        private static CeeConfig m_cfg = CeeConfig.Default;
        private static bool m_cachedOptedIn = false;
		/// <summary>
		/// Starts stale so the first isUserOptedIn call reads the file.
		/// </summary>
		private static bool m_refreshOptIn = true;
    }

    public class CeeManagerException : Exception{
        public CeeManagerException(string msg) : base(msg) { }
        public CeeManagerException(string msg, Exception inner) : base(msg, inner) { }
    }
}
