using System.Globalization;
using System.Reflection;

namespace DorreVan.Common.SystemStatus
{
    /// <summary>
    /// Facts about the running program: its version, and the user's language and country as
    /// two-letter codes.
    /// </summary>
    public class DorreVanInfo
    {
        private static readonly DorreVanInfo instance = new DorreVanInfo();

        private DorreVanInfo()
        {
        }

        public static DorreVanInfo GetInstance()
        {
            return instance;
        }

        /// <summary>The version of the program that runs (DorreVan.exe).</summary>
        public string Version
        {
            get
            {
                Assembly program = Assembly.GetEntryAssembly() ?? typeof(DorreVanInfo).Assembly;
                return program.GetName().Version.ToString();
            }
        }

        /// <summary>The language of the user's interface, such as "en".</summary>
        public string getLanguage()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
        }

        /// <summary>The user's country, such as "US".</summary>
        public string getCountry()
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
    }
}
