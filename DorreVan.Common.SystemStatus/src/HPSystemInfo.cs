/*
 * Collects the computer's model number, serial number, product number and manufacturer. The
 * constructor first reads them from a local-machine registry key. When that key is missing or any
 * of the four values is blank, it falls back to an INI file, first running the tool that writes it
 * silently if the file does not exist yet. The INI step fills only fields still empty, so registry
 * values take precedence, and it never supplies the product number. A failure in the INI step
 * surfaces from the constructor as a wrapped exception.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Management;
using DorreVan.Common.Utility;
using System.Diagnostics;

using DorreVan.Common.ActionHandler;

namespace DorreVan.Common.SystemStatus
{
    /// <summary>
    /// Filters data from HPQsi.ini
    /// </summary>
    public class HPSystemInfo
    {
        #region Constants

        private const string QUOTE = "\"";

        /// <summary>
        /// Environment variables in these paths are expanded when used, so both files sit on the
        /// system drive.
        /// </summary>
        private const string HPQSI = @"%systemdrive%\hp\bin\HPQSI.INI";
        private const string HPQSI_EXE = @"%systemdrive%\hp\bin\HPQSI.exe";

        private const string MODEL_HPQSI = "product name";
        private const string SERIAL_HPQSI = "serial number";
        private const string SYSTEMMANUFACTURER_HPQSI = "systemmanufacturer";


        private const string HPSIREGKEYNAME = @"SOFTWARE\Velvito-Calmelix\System Properties";
        private const string PRODUCT_REG = "productnumber";
        private const string MODEL_REG = "modelnumber";        
        private const string SERIAL_REG = "serialnumber";
        private const string SYSTEMMANUFACTURER_REG = "pcbrand";


        #endregion

        #region Data Members

        private IActionHandler m_aslAction = null;
        private string m_productNumber = string.Empty;
        private string m_modelNumber = string.Empty;
        private string m_serialNumber = string.Empty;
        private string m_serviceTag = string.Empty;
        private string m_systemManufacturer = string.Empty;

        #endregion

        #region Constructor

        public HPSystemInfo()
        {
            // When the registry read fails, completeness is not checked and the fallback runs
            // directly.
            if (!GetSystemInfoFromRegistry() || !SystemInformationIsComplete())
            {
                GetSystemInfoFromHpqsi();
            }
        }

        #endregion

        #region Internals

        /// <summary>
        /// Returns an empty string for a missing value or any read error, and
        /// SystemInformationIsComplete treats that the same as absent.
        /// </summary>
        private string GetInfoStringFromReg(RegistryKey key, string val)
        {
            string info = string.Empty;
            try
            {
                Object o = key.GetValue(val);
                if (o != null)
                {
                    info = o.ToString();
                }
            }
            catch
            { }
            return info;
        }

        private bool SystemInformationIsComplete()
        {
            if (string.IsNullOrEmpty(ModelNumber))
            {
                return false;
            }

            if (string.IsNullOrEmpty(SerialNumber))
            {
                return false;
            }

            if (string.IsNullOrEmpty(ProductNumber))
            {
                return false;
            }

            if (string.IsNullOrEmpty(SystemManufacturer))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true whenever the key opened, even if some or all values were empty;
        /// completeness is judged separately.
        /// </summary>
        private bool GetSystemInfoFromRegistry()
        {
            try
            {
                RegistryKey regkey = Registry.LocalMachine.OpenSubKey(HPSIREGKEYNAME);
                if (regkey != null)
                {
                    ModelNumber = GetInfoStringFromReg(regkey, MODEL_REG);
                    SerialNumber = GetInfoStringFromReg(regkey, SERIAL_REG);
                    ProductNumber = GetInfoStringFromReg(regkey, PRODUCT_REG);
                    SystemManufacturer = GetInfoStringFromReg(regkey, SYSTEMMANUFACTURER_REG);                    
                    regkey.Close();
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool GetSystemInfoFromHpqsi()
        {
            string hpqsiFile = Environment.ExpandEnvironmentVariables(HPQSI);

            try
            {
                // If the INI is missing, the tool is run once and the existence check is repeated,
                // since the tool may or may not have written the file within its wait. True is
                // returned either way.
                if (!File.Exists(hpqsiFile))
                {
                    StartHPSQ();
                }

                if (File.Exists(hpqsiFile))
                {
                    GetHPSystemInfo(hpqsiFile);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("HPSystemInfo.Ctor() faild !!!", ex);
            }
        }

        private void StartHPSQ()
        {
            try
            {
                //----------------------------
                // Get The Argument File Path
                //----------------------------
                string argFilePath = Environment.ExpandEnvironmentVariables(HPQSI_EXE);
                string args = "/s";
                if (File.Exists(argFilePath))
                {
                    Process argCheck = Process.Start(argFilePath, args);

                    // If the tool is still running after the wait, it is not stopped here, and the
                    // INI may not exist yet for the check that follows.
                    argCheck.WaitForExit(2500); //wait for 2.5 seconds then move on
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HPSystemInfo::StartHPSQ() failed: " + ex.Message);
                new Exception("HPSystemInfo.StartHPSQ() faild !!!");
            }
        }

        private void GetHPSystemInfo(string filename)
        {
            // One 100-character buffer is reused for the three reads. Model and serial come from
            // the parsed section and the manufacturer from the raw section, each with an empty
            // default.
            System.Text.StringBuilder tempbuffer = new System.Text.StringBuilder(100);

            if (String.IsNullOrEmpty(ModelNumber))
            {
                // model name
                CInteropServices.GetPrivateProfileString
                    ("ParsedHPQSystemInformation", MODEL_HPQSI, "", tempbuffer, 100, filename);
                ModelNumber = tempbuffer.ToString();
            }

            if (String.IsNullOrEmpty(SerialNumber))
            {
                // serial number
                CInteropServices.GetPrivateProfileString
                    ("ParsedHPQSystemInformation", SERIAL_HPQSI, "", tempbuffer, 100, filename);
                SerialNumber = tempbuffer.ToString();
            }

            if (String.IsNullOrEmpty(SystemManufacturer))
            {
                // system manufacturer
                CInteropServices.GetPrivateProfileString
                    ("RawHPQSystemInformation", SYSTEMMANUFACTURER_HPQSI, "", tempbuffer, 100, filename);
                SystemManufacturer = tempbuffer.ToString();
            }
        }

        /// <summary>
        /// Line-based reader for the same file. A line whose lower-cased text starts with one of
        /// the INI key names has its quoted value taken by ParseLine, and a later matching line
        /// overwrites an earlier one.
        /// </summary>
        private void ParseFile(string filename)
        {
            using (StreamReader fileReader = new StreamReader(filename))
            {
                string line;
                while ((line = fileReader.ReadLine()) != null)
                {
                    string tempLine = line.ToLower();
                    if (tempLine.StartsWith(MODEL_HPQSI))
                        ModelNumber = ParseLine(line);
                    if (tempLine.StartsWith(SERIAL_HPQSI))
                        SerialNumber = ParseLine(line);
                    if (tempLine.StartsWith(SYSTEMMANUFACTURER_HPQSI))
                        SystemManufacturer = ParseLine(line);
                }
            }
        }

        /// <summary>
        /// Returns the text between the first and last double quote; for example, model="Pro 400"
        /// gives Pro 400. With an empty pair or a single quote mark the length is not positive, and
        /// the rest of the line from the first quote is returned, quote included. A quote at
        /// position 0, or no quote at all, gives an empty string.
        /// </summary>
        private string ParseLine(string line)
        {
            string token = string.Empty;

            try
            {
                int start = line.IndexOf(QUOTE);

                if (start > 0)
                {
                    int end = line.LastIndexOf(QUOTE);
                    int length = end - start - 1;

                    if (length > 0)
                        token = line.Substring(start + 1, length);
                    else
                        token = line.Substring(start);
                }
            }
            catch (Exception)
            {
                token = string.Empty;
            }
            return token;
        }

        #region Accessors

        public string SystemManufacturer
        {
            get { return m_systemManufacturer; }
            set { m_systemManufacturer = value; }
        }

        public string ModelNumber
        {
            get { return m_modelNumber; }
            set { m_modelNumber = value; }
        }

        public string ProductNumber
        {
            get { return m_productNumber; }
            set { m_productNumber = value; }
        }

        public string SerialNumber
        {
            get { return m_serialNumber; }
            set { m_serialNumber = value; }
        }

        public string ServiceTag
        {
            get { return m_serviceTag; }
        }

        public IActionHandler ASLAction
        {
            get { return m_aslAction; }
        }


        #endregion

        #endregion
    }
}
