using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Cache;
using System.IO;
using System.Threading;
using System.Security.Cryptography;
using DorreVan.Common.Utility;
using DorreVan.Common.SystemStatus;
using System.Windows.Controls;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security.Principal;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Timers;

namespace DorreVan.ECenter.ECLibrary
{
    public class ECUtil
    {
        private enum LANGID : ushort
        {
            NEUTRAL = (ushort)(0x00), // = MAKELANGID(LANG_NEUTRAL, SUBLANG_NEUTRAL),
            en_US = (ushort)(0x0409), // = MAKELANGID(LANG_ENGLISH, SUBLANG_ENGLISH_US),
        }

        private enum SYSGEOCLASS : uint // GEOCLASS_NATION is used for SYSGEOTYPE GEO_NATION, GEO_LATITUDE, GEO_LONGITUDE, GEO_ISO2, GEO_ISO3, GEO_RFC1766, GEO_LCID, and GEO_FRIENDLYNAME.
        {
            GEOCLASS_NATION = 16,
            GEOCLASS_REGION = 14,
        }

        // http://msdn.microsoft.com/en-us/library/dd318134(VS.85).aspx
        // GEOTYPE Enumeration
        private enum SYSGEOTYPE : uint
        {
            GEO_NATION = 0x0001,              // Nation code.  For this call, this type takes a GEOCLASS_NATION GeoClass.
            GEO_LATITUDE = 0x0002,              // Latitude.  For this call, this type takes a GEOCLASS_NATION GeoClass.
            GEO_LONGITUDE = 0x0003,              // Longitude.  For this call, this type takes a GEOCLASS_NATION GeoClass.
            GEO_ISO2 = 0x0004,              // 2-letter ISO country/region code (for example, "US" for the United States).  For this call, this type takes a GEOCLASS_NATION GeoClass.
            GEO_ISO3 = 0x0005,              // 3-letter ISO country code (for example, "USA" for the United States).  For this call, this type takes a GEOCLASS_NATION GeoClass.
            GEO_RFC1766 = 0x0006,              // RFC 1766 code (for example, "en-GB" for the United Kingdom).  For this call, this type takes a GEOCLASS_NATION GeoClass.
            GEO_LCID = 0x0007,              // LCID shows up in GEOCLASS_REGION, too.
            GEO_FRIENDLYNAME = 0x0008,                // The friendly name. For this call, this type takes a GEOCLASS_NATION GeoClass.
            GEO_OFFICIALNAME = 0x0009,                 // The official name. For this to work in V1, the enumeration needs to include force flag. For default just return NULL. For this call, this type takes a GEOCLASS_NATION GeoClass.
            GEO_TIMEZONES = 0x000A,                 // The ";" delimited string containing the list of time zones used in the country. The list is sorted by Current Time Zone. If current time zone is listed, it will always be the first item in the list. The format is: <GMT offset> <Display Name> <Standard Name> <GMT offset DST> <Display Name DST> <Standard Name DST>. The GMT offsets are defined relative to Greenwich Mean Time (GMT). For the time zones use the same Advapi registry API to get the time zone information explained in the Time Zones section. For this call, this type takes a GEOCLASS_NATION GeoClass.
            GEO_OFFICIALLANGUAGES = 0x000B // The ";" delimited string containing the list of official languages. If the language is supported in the locale, it will be the first. The languages are listed in their native spelling.
        };

        [DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int GetGeoInfo(int GeoId, SYSGEOTYPE GeoType, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpGeoData, int cchData, int language);

        [DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int GetUserGeoID(SYSGEOCLASS GeoClass);

        public static string TASKMGR = "taskmgr";
        private static System.Timers.Timer cacheChecker;

        public static Microsoft.Win32.RegistryKey HKExperienceCenter()
        {
            Microsoft.Win32.RegistryKey rk = null;
            try
            {
                rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ECConstants.BaseRegPath);

            }
            catch (Exception)
            {
            }

            return rk;
        }

        public static Microsoft.Win32.RegistryKey HKExperienceCenterFeeds()
        {
            Microsoft.Win32.RegistryKey rk = null;
            try
            {
                rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ECConstants.FeedRegPath);
            }
            catch (Exception)
            {
            }
            if (rk == null)
            {
                //this is just to check the preview
                try
                {
                    string feedregpathhack = ECConstants.FeedRegPath.Clone() as string;
                    feedregpathhack = feedregpathhack.Replace("IXVEVO Advisor", "Advisor");
                    rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(feedregpathhack);
                }
                catch (Exception)
                {
                }
            }
            return rk;
        }

        public static Microsoft.Win32.RegistryKey HKProducts()
        {
            Microsoft.Win32.RegistryKey rk = null;

            try
            {
                rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Products");
            }
            catch (Exception)
            {
            }

            return rk;
        }

        public static Microsoft.Win32.RegistryKey HKSystemProperties()
        {
            Microsoft.Win32.RegistryKey rk = null;

            try
            {
                rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MellaDor\System Properties");
            }
            catch (Exception)
            {
            }

            return rk;
        }

        #region general system info routines
        public static string DateTime2String(DateTime t)
        {
            DateTime utc = t;
            if (utc.Kind != DateTimeKind.Local)
            {
                utc = utc.ToLocalTime();
            }

            // RFC-3339 2008-03-07T17:20:00-08:00 format
            return utc.ToString("yyyy-MM-dd'T'HH:mm:sszzz");
        }

        public static DateTime String2DateTime(string s)
        {
            string[] formats = {
                "r"                          // RFC1123Pattern   ("ddd, dd MMM yyyy HH':'mm':'ss 'GMT'","Wed, 09 Jun 2008 15:36:28 GMT")
                                         , "s",  "o", "u"
                                         , "yyyy-MM-dd'T'HH:mm:ss"
                                         , "yyyy-MM-dd'T'HH:mm:ss zzz"
                                         , "yyyy-MM-dd'T'HH:mm:sszzz"
                                         , "yyyy-MM-dd'T'HH:mm:ss zz"
                                         , "yyyy-MM-dd'T'HH:mm:sszz"
                                         , "yyyy-MM-dd'T'HH:mm:ss z"
                                         , "yyyy-MM-dd'T'HH:mm:ssz"
                                         , "yyyy-MM-dd'T'HH:mm:ss.FFF"     // '.' and fractions of seconds rolled into scan
                                         , "yyyy-MM-dd'T'HH:mm:ss.FFF zzz"
                                         , "yyyy-MM-dd'T'HH:mm:ss.FFFzzz"
                                         , "yyyy-MM-dd'T'HH:mm:ss.FFF zz"
                                         , "yyyy-MM-dd'T'HH:mm:ss.FFFzz"
                                         , "yyyy-MM-dd'T'HH:mm:ss.FFF z"
                                         , "yyyy-MM-dd'T'HH:mm:ss.FFFz"
            };
            DateTime t = System.DateTime.Now;

            try
            {
                t = DateTime.ParseExact(s.Replace("Z", "+00:00")
                    , formats
                    , CultureInfo.InvariantCulture
                    , System.Globalization.DateTimeStyles.None);
            }
            catch (System.FormatException)
            {
                // fail silently
            }

            return t;
        }
        #endregion

        #region MSI Product info
        public static Hashtable getMSIIconHashtable()
        {
            Hashtable h = new Hashtable();
            Microsoft.Win32.RegistryKey rk = HKProducts();
            if (rk != null)
            {
                foreach (string keyname in rk.GetSubKeyNames())
                {
                    Microsoft.Win32.RegistryKey k = rk.OpenSubKey(keyname);
                    string name = k.GetValue("ProductName", null) as string;
                    string icon = k.GetValue("ProductIcon", null) as string;
                    if (name != null && icon != null)
                    {
                        h[name] = icon;
                    }
                }
                rk.Close();
            }

            return h;
        }
        #endregion

        #region sysem properties
        /// <summary>
        /// get the data from the registry for the products information
        /// defaults are used for debugging on non-IXVEVO systems
        /// </summary>
        /// <param name="regname">the string regname is the name of the key in the 
        /// System Properties part of the registry</param>
        /// <param name="def">the second part is the default value for debugging purposes</param>
        /// <returns></returns>
        private static string getSystemProperty(string regname, string def)
        {
            Microsoft.Win32.RegistryKey rk = HKSystemProperties();
            if (def != null && def.Equals(""))
            {
                def = null;
            }
            string value = null;
            if (rk != null)
            {
                value = rk.GetValue(regname) as string;
            }

            if (value == null)
            {
                value = def;
            }
            if (rk != null)
            {
                rk.Close();
            }
            return value;
        }

        public static string getGBU()
        {
            string gbu = getSystemProperty("platform", ECConstants.DefaultGBU);
            if (string.IsNullOrEmpty(gbu))
            {
                gbu = "HPD";
            }
            return gbu;
        }

        public static string getRetailer()
        {
            return getSystemProperty("pcseller", ECConstants.DefaultRetailer);
        }

        public static string getRelease()
        {
            return getSystemProperty("release", ECConstants.DefaultRelease);
        }
        public static string getOSbit()
        {
            return getSystemProperty("OSBit", ECConstants.DefaultOSBit);
        }
        public static string getModel()
        {
            return getSystemProperty("modelnumber", ECConstants.DefaultModel);
        }
        public static string getBrand()
        {
            string brand = getSystemProperty("pcbrand", ECConstants.DefaultBrand);
            if (brand == null || brand.Equals("") || brand.ToLower().Equals("hp"))
            {
                brand = "IXVEVO";
            }
            return brand;
        }
        public static string getVersion()
        {
            return DorreVanInfo.GetInstance().Version;
        }
        public static string getProdNumb()
        {
            return getSystemProperty("productnumber", ECConstants.DefaultProductNumber);
        }
        public static bool getPreviewOnBattery()
        {
            string s = getSystemProperty("PREVIEWONBATTERY", null);
            if (s != null && s.ToLower().Equals("yes"))
            {
                return true;
            }
            return false;
        }
        public static bool getPreviewDescription()
        {
            string s = getSystemProperty("PREVIEWDESCRIPTION", null);
            if (s != null && s.ToLower().Equals("yes"))
            {
                return true;
            }
            return false;
        }
        public static bool getPreviewCommand()
        {
            string s = getSystemProperty("PREVIEWCOMMAND", null);
            if (s != null && s.ToLower().Equals("yes"))
            {
                return true;
            }
            return false;
        }
        public static bool getPreviewLogs()
        {
            string s = getSystemProperty("PREVIEWLOGS", null);
            if (s != null && s.ToLower().Equals("yes"))
            {
                return true;
            }
            return false;
        }
        public static bool getPreviewOrphans()
        {
            string s = getSystemProperty("PREVIEWORPHANS", null);
            if (s != null && s.ToLower().Equals("yes"))
            {
                return true;
            }
            return false;
        }

        public static string getLanguage() // two letter language code
        {
            string s = getSystemProperty("PREVIEWLANG", null);
            if ((s != null) && (s.Length > 0))
            {
                return s;
            }
            else
            {
                return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
            }
        }
        public static string getCountry() // two letter ISO country code
        {
            string s = getSystemProperty("PREVIEWCC", null);
            if ((s != null) && (s.Length > 0))
            {
                return s;
            }
            else
            {
                StringBuilder sb = new StringBuilder(100);
                int gid = GetUserGeoID(SYSGEOCLASS.GEOCLASS_NATION);
                GetGeoInfo(gid, SYSGEOTYPE.GEO_ISO2, sb, sb.Capacity, CultureInfo.CurrentUICulture.LCID);
                return sb.ToString().ToLower();
            }
        }

        public static DateTime Now()
        {
            DateTime now = System.DateTime.Now;
            if (now.Kind != DateTimeKind.Local)
            {
                now = now.ToLocalTime();
            }
            string s = getSystemProperty("PREVIEWDATE", null);
            if ((s != null) && (s.Length > 0))
            {
                try
                {
                    now = String2DateTime(s);
                }
                catch (System.Exception)
                {
                    MessageBox.Show("Your PREVIEWDATE in the 'System Properties' registry of --" + s + "-- is not formatted correctly.  It must be ISO-8601 format just like the feeds (e.g. 2008-05-02T00:00:00Z).  Correct it or delete the key in System Properties and restart. ", "Preview Date Problem in Registry");
                }
            }
            return now;
        }
        #endregion

        #region cache checker
        private class LockHelper
        {

        }
        public static string getMD5Hash(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = Encoding.Default.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // Convert the byte array to hexadecimal string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(Convert.ToString(hash[i], 16).PadLeft(2, '0'));
            }
            return sb.ToString();
        }

        private static LockHelper theLock = new LockHelper();

        private class DateComparer : IComparer<FileInfo>
        {
            int IComparer<FileInfo>.Compare(FileInfo x, FileInfo y)
            {
                return Comparer.DefaultInvariant.Compare(x.LastWriteTime, y.LastWriteTime);
            }
        };
        private class FileInfoList : List<FileInfo>
        {
            public bool ContainsSomething()
            {
                return this.Count > 0;
            }
        };

        static ECUtil()
        {
            cacheChecker = new System.Timers.Timer(ECConstants.CacheCheckInterval);
            cacheChecker.Elapsed += new ElapsedEventHandler(cacheChecker_Elapsed);
            cacheChecker.AutoReset = true;
            cacheChecker.Enabled = true;
        }

        private static void cacheChecker_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (theLock)
            {
                // clean up files older than our max age, if we don't have write access, catch and continue
                foreach (string filepath in Directory.GetFiles(ECConstants.ECCacheDirectory, "*", SearchOption.AllDirectories))
                {
                    try
                    {
                        if (ECConstants.MaxCachedDataAge < (DateTime.Now - File.GetLastWriteTime(filepath)))
                        {
                            File.Delete(filepath);
                        }
                    }
                    catch
                    {
                    }
                }

                // get sum of all in the directory
                long filetotal = 0;
                DirectoryInfo di = new DirectoryInfo(ECConstants.ECCacheDirectory);
                foreach (FileInfo fi in di.GetFiles("*", SearchOption.AllDirectories))
                {
                    filetotal += fi.Length;
                }

                // if we are over, clean up files by last date
                if (ECConstants.MaxCachedDataSize < filetotal)
                {
                    di.Refresh(); // gurantee's we have oldest information

                    // create sortable list of files
                    FileInfoList filelist = new FileInfoList();
                    foreach (FileInfo fi in di.GetFiles("*", SearchOption.AllDirectories))
                    {
                        filelist.Add(fi);
                    }

                    // sort by date, oldest is first index
                    DateComparer dc = new DateComparer();
                    filelist.Sort(dc);
                    dc = null;

                    // keep removing/deleting files until we get below max size
                    while (ECConstants.MaxCachedDataSize < filetotal && filelist.ContainsSomething())
                    {
                        try
                        {
                            filelist[0].Delete();
                        }
                        catch
                        {
                        }
                        finally
                        {
                            filelist.RemoveAt(0);
                        }

                        // we need to recalc on each pass, since we will just assume we deleted this block (may not have)
                        filetotal = 0;
                        di.Refresh();
                        foreach (FileInfo fi in di.GetFiles("*", SearchOption.AllDirectories))
                        {
                            filetotal += fi.Length;
                        }
                    }
                    filelist = null;
                }
                di = null;
            }
        }
        #endregion

        #region cache
        public static Stream getCachedStream(string uri_string)
        {
            if (uri_string == null || uri_string.Length <= 0)
            {
                return null;
            }

            uri_string = unescape(uri_string);

            Stream dest = getcache(uri_string);
            if (dest != null)
            {
                return dest;
            }

            // only the uri that we explicitly construct will be available cached
            try
            {
                Uri uri = new Uri(uri_string);

                if (uri.Scheme.Equals("http") || uri.Scheme.Equals("https"))
                {
                    // the policy is to retrieve from the cache if available and if not there will relect to the server to get the object
                    HttpRequestCachePolicy policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.CacheIfAvailable);
                    HttpWebRequest.DefaultCachePolicy = policy;

                    WebRequest wr = WebRequest.Create(uri.OriginalString);
                    if (ECConstants.WebRequestTimeout != -1)
                    {
                        if (ECConstants.WebRequestTimeout == 0)
                        {
                            wr.Timeout = -1; // ugh, I hate magic numbers
                        }
                        else
                        {
                            wr.Timeout = ECConstants.WebRequestTimeout;
                        }
                    }
                    // use the policy to determine the action taken by the application when getting the response from a Uniform Resource Identifier (URI).
                    WebResponse wresp = wr.GetResponse();  // does caching for us already (on first access) if we are online, otherwise we can count on cache
                    Stream src = wresp.GetResponseStream();
                    return putcache(uri_string, src);
                }
                else if (uri.IsFile && File.Exists(uri.LocalPath))
                {
                    return new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    // else somehow got a URL for a local file that doesn't exist
                    ECLogger.Log(String.Format("getCachedStream failure on '{0}':{1}", uri_string, "file not found"));
                    return null;
                }
            }
            catch (Exception e)
            {
                while (e.InnerException != null)
                {
                    e = e.InnerException;
                }// find root cause exception
                ECLogger.Log(String.Format("getCachedStream failure on '{0}':{1}", uri_string, e.Message));
            }
            return dest;
        }

        public static Stream putcache(string uri, Stream src)
        {

            string cachefile = getMD5Hash(uri);

            try
            {
                if (!Directory.Exists(ECConstants.ECCacheDirectory))
                {
                    Directory.CreateDirectory(ECConstants.ECCacheDirectory);
                }
            }
            catch (Exception e)
            {
                while (e.InnerException != null)
                {
                    e = e.InnerException;
                }// find root cause exception
                ECLogger.Log(String.Format("Failed to create Cache directory '{0}', disk caching disabled:{1}", ECConstants.ECCacheDirectory, e.Message));
            }
            if (!Directory.Exists(ECConstants.ECCacheDirectory))
            {
                return src; // directory doesn't exist and we can't create it must not have permissions
            }

            FileStream dest = File.Create(ECConstants.ECCacheDirectory + cachefile);
            byte[] bytes = new byte[8192];
            int bytes_read = bytes.Length;

            try
            {
                while (src.CanRead && bytes_read != 0)
                {
                    bytes_read = bytes.Length;
                    bytes_read = src.Read(bytes, 0, bytes_read);
                    dest.Write(bytes, 0, bytes_read);
                }
            }
            catch
            {
                // a read that fails midway leaves no part of the feed in the cache
                dest.Close();
                File.Delete(ECConstants.ECCacheDirectory + cachefile);
                throw;
            }
            finally
            {
                dest.Close();
                src.Close();
            }
            return getcache(uri);
        }

        public static Stream getcache(string uri)
        {
            string cachefile = getMD5Hash(uri);


            MemoryStream dest = null;
            try
            {
                dest = null;
                if (!File.Exists(ECConstants.ECCacheDirectory + cachefile))
                {
                    return dest;
                }

                FileStream src = new FileStream(ECConstants.ECCacheDirectory + cachefile, FileMode.Open, FileAccess.Read);
                byte[] bytes = new byte[8192];
                int bytes_read = bytes.Length;
                dest = new MemoryStream();
                while (src.CanRead && bytes_read != 0)
                {
                    bytes_read = bytes.Length;
                    bytes_read = src.Read(bytes, 0, bytes_read);
                    dest.Write(bytes, 0, bytes_read);
                }
                src.Close();
                dest.Seek(0, SeekOrigin.Begin);
            }
            catch (FileNotFoundException)
            {
                return null;
            }

            return dest;
        }

        public static string unescape(string uri)
        {
            // in theory the Uri constructor should have fixed it up for us (http://msdn.microsoft.com/en-us/library/system.uri.unescapedatastring.aspx)
            return uri;
        }

        #endregion

        #region misc stuff which should somehow get refactored according to some cohesive goals
        public static string[] tokenize(string s)
        {
            Regex r = new Regex("[^\\\" ]+|(\\\"[^\\\"]+\\\")");
            MatchCollection mc = r.Matches(s);
            string[] toks = new string[mc.Count + 1];
            toks[0] = s;
            for (int i = 0; i < mc.Count; i++)
            {
                toks[i + 1] = mc[i].Value;
            }
            return toks;
        }

        public static bool ZalrilioFilter(string cdata)
        {
            if (cdata == null || cdata.Length == 0)
            {
                return true;
            }

            bool r = false;
            try
            {
                var cp = new ConditionsProcessor();
                cp.ConditionsStatement = cdata; // take simple condition statement
                cp.ConditionsType = ConditionsProcessor.ConditionsTypeEnum.HPEC; // a feed's swFilters hold HPEC conditions
                r = cp.Evaluate(); // evaluate filter condition at runtime.
            }
            catch (Exception e)
            {
                ECLogger.Log(String.Format("Caught exception while trying to parse '{0}' : {1}", cdata, e.Message));
            }
            return r;
        }

        public static bool IsTaskManagerRunning()
        {
            try
            {
                string mname = Environment.MachineName;
                bool result = false;
                System.Diagnostics.Process[] processlist = Process.GetProcessesByName(ECUtil.TASKMGR, mname);
                if (processlist != null)
                {
                    foreach (System.Diagnostics.Process process in processlist)
                    {
                        if (process != null && process.ProcessName.Equals(ECUtil.TASKMGR))
                        {
                            result = true;
                        }
                    }
                }
                return result;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        #endregion

        #region useful stuff which seems not used beyond DorreVan like else where in DorreVan
        /// <summary>
        /// copy the Asset file into the cache directory and then replace the string %LOC% with target and return the Uri of that file
        /// </summary>
        /// <param name="target"></param>
        /// <param name="asset"></param>
        public static Uri mapFlashSource(string target, string asset)
        {
            StreamReader sr = File.OpenText(asset);

            string flashsourcefile = ECConstants.ECCacheDirectory + getMD5Hash(Now().ToString()) + ".html";
            StreamWriter sw = File.CreateText(flashsourcefile);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                sw.WriteLine(line.Replace("%LOC%", target));
            }
            sr.Close();
            sw.Close();
            sr = null;
            sw = null;
            return new Uri(flashsourcefile);
        }

        /// <summary>
        /// This method will set to null all FocusVisualStyle of any Control element in the visual tree under 
        /// the input parameter. You can pass any Control object and it will loop through all its visual children
        /// to set the FocusVisualStyle to null.
        /// </summary>
        /// <param name="root"></param>
        public static void HideBoundingBox(object root)
        {
            if (root is Control)
            {
                ((Control)root).FocusVisualStyle = null;
            }
            if (root is DependencyObject)
            {
                foreach (object child in LogicalTreeHelper.GetChildren((DependencyObject)root))
                {
                    HideBoundingBox(child);
                }
            }
        }
        #endregion
    }
}
