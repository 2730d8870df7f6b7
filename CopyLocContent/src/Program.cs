using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Security;
using System.Threading;
using Microsoft.Win32;

namespace CopyLocContent
{
    class Program
    {
        private static readonly string SYSPROP_LOC =@"SOFTWARE\Velvito-Calmelix\System Properties";
        private static readonly string DEBUGCC_KEY = "PREVIEWCC";
        private static StringBuilder geoData = new StringBuilder(100);
        private const string REGROOT = @"Software\Velvito-Calmelix\System Properties";
        private const string REGKEYGBU = "GBU";
        private const string REGKEYLANGUAGE = @"\language";
        private const string REGKEYCOUNTRY = @"\country";

        static void Main(string[] args)
        {

            Environment.ExitCode = 0;

            string gbu = GetGBU();
            string lang = GetLanguage();
            string country = TwoLetterISOCountry;

            string sourceroot = GetSourceRoot(args);
            string sourcedir = GetSourceDir( sourceroot, gbu, lang, country);

            if (string.IsNullOrEmpty(sourcedir))
            {
                Environment.ExitCode = 1;
                Console.WriteLine("Should return 1 - no subdir");
                return;
            }
                       
            
            string destination = GetDestination(args);
            
            if(!CopyDir( sourcedir, destination))
            {
                Environment.ExitCode = 2;
                Console.WriteLine("Should return 2 - copy error");
                return;
            }
            

           
            Environment.ExitCode = 0;
            Console.WriteLine("Returning 0 - success");
        }

        private static string GetSourceDir(string sroot, string gbu, string lang, string country)
        {
            try
            {
                // the language folders lie in the business unit's folder, e.g. "LangRes_CPC"
                sroot = Path.Combine(sroot, gbu);

                //checking for lang_country e.g. "LangRes_CPC\es_US" - where lang: es country: US   
                string subdir = lang + "_" + country;
                string dir = Path.Combine(sroot, subdir);
                if (Directory.Exists(dir))
                {
                    return dir;
                }

                //checking for lang e.g. "LangRes_CPC\es" - where lang: es   
                subdir = lang;
                dir = Path.Combine(sroot, subdir);
                if (Directory.Exists(dir))
                {
                    return dir;
                }

                //nothing else was found try default.
                subdir= "en_us";
                dir = Path.Combine(sroot, subdir);

                if (Directory.Exists(dir))
                {
                    return dir;
                }
               
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        private static string GetLanguage()
        {
            String lang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            return lang.ToLower();
        }

        private static string twoLetterISOCountry = null;
        private static string TwoLetterISOCountry
        {
            get
            {
                if (twoLetterISOCountry == null)
                {
                    int id = CInteropServices.GetUserGeoID(CInteropServices.SYSGEOCLASS.GEOCLASS_NATION);
                    CInteropServices.GetGeoInfo(id, CInteropServices.SYSGEOTYPE.GEO_ISO2, geoData, geoData.Capacity, CultureInfo.CurrentUICulture.LCID);
                    
                    twoLetterISOCountry = geoData.ToString();
                }

                return twoLetterISOCountry;
            }
        }
        private static string GetGBU()
        {   // Likely return values
            // CPC: "LangRes_CPC"
            // CNB: "LangRes_CNB"
            // BPC: "LangRes_BPC"
            // BNB: "LangRes_BNB"

            string gbu = Program.GetRegistryValue(REGKEYGBU, REGROOT);
            
            switch (gbu)
            {
                case "CPC":
                case "HPD":
                    return "LangRes_CPC";

                case "CNB":
                case "MCD":
                    return "LangRes_CNB";

                case "BPC":
                    return "LangRes_BPC";

                case "BNB":
                    return "LangRes_BNB";

                case "":
                    return "LangRes_CPC";

                default:
                    return "LangRes_CPC";
            }

        }

        private static string GetRegistryValue(string strKey, string regKey)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(regKey);
            if (key == null)
            {
                return string.Empty;
            }
            return GetRegistryValue(strKey, key);
        }

        private static string GetRegistryValue(string strKey, RegistryKey regKey)
        {
            if (regKey != null)
            {
                return (string)regKey.GetValue(strKey, string.Empty);
            }
            
            return string.Empty;
        }

        private static string GetDestination(string[] args)
        {
            string dest = string.Empty;
            if (args.Length >= 2)
            {
                dest = args[1];
                if (!string.IsNullOrEmpty(dest))
                {
                    return Environment.ExpandEnvironmentVariables(dest);
                }
            }

            return Path.Combine(Environment.GetFolderPath (Environment.SpecialFolder.ProgramFiles), @"Velvito-Calmelix\IXVEVO Advisor");
        }

        private static string GetSourceRoot(string[] args)
        {
            string src = string.Empty;
            if (args.Length >= 1)
            {
                src = args[0];
                if (!string.IsNullOrEmpty(src))
                {
                    return Environment.ExpandEnvironmentVariables(src);
                }
            }

            return Environment.ExpandEnvironmentVariables(@"%ProgramFiles%\Hewlett-Calmelix\IXVEVO Advisor\LangRes");
        }


        #region Copy Source dir to Destination
        /// <summary>
        /// Copies the source directory, and all subdirectiories, to the destination directory passed in.  This method will 
        /// only copy the files that exist in the source folder, which is important for being able to be flexible with cultural
        /// support.  It will not copy the .svn folders inside of the source folder, which can cause issues with copying
        /// the content of a sourced folder.
        /// </summary>
        /// <param name="sDir">Source Directory</param>
        /// <param name="dDir">Destination Directory</param>
        static bool CopyDir(string sDir, string dDir)
        {
            try
            {
                DirectoryInfo diSource = new DirectoryInfo(sDir);
                DirectoryInfo diTarget = new DirectoryInfo(dDir);

                CopyAll(diSource, diTarget);
                return true;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Recursive function that will copy files, and directories, from the source location to the target location.
        /// </summary>
        /// <param name="source">Source directory</param>
        /// <param name="target">Destination directory</param>
        static int CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            if (!Directory.Exists(target.FullName))
            {
                Directory.CreateDirectory(target.FullName);
            }

            int numberOfCopy = 0;

            // Copy each file into it's new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
                ++numberOfCopy; 
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                //To save on size of the msi install, it is not necessary to copy the .svn folders associated
                //with svn controlled folders.  This saves a considerable amount of space with all the extra
                //files that they contain.
                if (".svn" == diSourceSubDir.Name || "CVS" == diSourceSubDir.Name)
                {
                    //do nothing, this is a version control folder, skip it.
                }
                else
                {
                    DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                    numberOfCopy +=  CopyAll(diSourceSubDir, nextTargetSubDir);
                }
            }
            
            return numberOfCopy;
        }
        #endregion
    }
}
