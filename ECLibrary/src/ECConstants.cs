/*
 * Holds shared settings as public static fields: file names, folder paths under the PROGRAMDATA
 * folder, XML element and attribute names, default profile values, registry key paths and cache
 * limits. The path fields are built by joining earlier fields when the class is first used, so
 * their values are fixed from then on. Every field is writable, so any caller can overwrite one,
 * but the paths built from it will not change.
 */
using System;

namespace DorreVan.ECenter.ECLibrary
{
    public class ECConstants
    {
        public static string default_ECInternalDataFileName = "_HPECinfo.xml";
        public static string default_ECInternalLogFileName = "_HPEC.log";
        /// <summary>
        /// This is null when the variable is unset, and the concatenations below then treat it as
        /// empty, giving paths that begin with a backslash.
        /// </summary>
        public static string PROGRAMDATA = Environment.GetEnvironmentVariable("PROGRAMDATA");
        public static string PROGRAMFILES = Environment.GetEnvironmentVariable("ProgramFiles");
        public static string HP_ADVISOR_PILLAR_LOCATION = "MellaDor\\IXVEVO Advisor\\Pillars";
        public static string HP_ADVISOR_PILLAR_ECENTER_LOCATION = "ECenter";
        /// <summary>
        /// Static initializers run in text order, so the fields joined here must stay declared
        /// above. If they were moved below, they would still be null here and drop out of the path.
        /// </summary>
        public static string default_ECInternalDataDirectory = PROGRAMDATA + "\\" + HP_ADVISOR_PILLAR_LOCATION + "\\" + HP_ADVISOR_PILLAR_ECENTER_LOCATION;
        public static string default_ECInternalDataURL = default_ECInternalDataDirectory + "\\" + default_ECInternalDataFileName;
        public static string default_ECInternalLogDirectory = PROGRAMDATA + "\\" + HP_ADVISOR_PILLAR_LOCATION + "\\" + HP_ADVISOR_PILLAR_ECENTER_LOCATION;
        /// <summary>
        /// Unlike the other directory fields, this one ends with a separator, so a file name can be
        /// appended to it directly.
        /// </summary>
        public static string ECCacheDirectory = PROGRAMDATA + "\\" + HP_ADVISOR_PILLAR_LOCATION + "\\" + HP_ADVISOR_PILLAR_ECENTER_LOCATION + "\\Cache\\";
        public static string default_ECInternalLogFile = default_ECInternalLogDirectory + "\\" + default_ECInternalLogFileName;
        public static string ECAlternateFeedSuffix = "-Alternate";
        // The experiences for the user, kept for the dock's popup (ECDataSerializer)
        public static string ECForYouFile = System.IO.Path.Combine(DorreVan.Common.Utility.HPCultureInfo.appDataFolder, "ECForYou.xml");
        /// <summary>
        /// This equals 1024 * 1024.
        /// </summary>
        public static int default_MaximumLogFileSize = 1048576;

        public static string DelimiterString = " ";
        /// <summary>
        /// Either a space or a comma separates items. For example, "a, b" splits into "a", "" and
        /// "b", because the comma and the space each make a cut.
        /// </summary>
        public static char[] DelimiterSplit = new char[] { ' ', ',' };
        public static char[] CommaSplit = new char[] { ',' };
        public static int WebRequestTimeout = 6000;

        //XML element names
        public static string EC_INTERNAL_DATA_ELEMENT_NAME = "ECInternalData";
        public static string EC_INTERNAL_DATA_MODIFY_DATE_ATTRIBUTE_NAME = "ModifyDate";
        public static string EC_INTERNAL_DATA_CREATE_DATE_ATTRIBUTE_NAME = "CreateDate";
        public static string EC_INTERNAL_DATA_LANGUAGE_ATTRIBUTE_NAME = "Language";
        public static string EC_INTERNAL_DATA_HIDDEN_CAT_ELEMENT_NAME = "HiddenECCategories";
        public static string EC_INTERNAL_DATA_EXCLUDED_EXP_ELEMENT_NAME = "ExcludedECExperiences";
        public static string EC_INTERNAL_DATA_RELOAD_TIME_ELEMENT_NAME = "URLReloadTimes";
        public static string EC_INTERNAL_DATA_OTHER_CONFIG_ELEMENT_NAME = "OtherConfig";
        public static string ECCATEGORY_ELEMENT_NAME = "ECCategory";
        public static string ECEXPERIENCE_ELEMENT_NAME = "ECExperience";
        public static string ECRELOAD_ELEMENT_NAME = "ECReload";

        public static string EC_INTERNAL_DATA_ID_ATTRIBUTE_NAME = "id";
        public static string EC_INTERNAL_DATA_URL_ATTRIBUTE_NAME = "url";
        public static string EC_INTERNAL_DATA_TIME_ATTRIBUTE_NAME = "time";

        public static string DefaultLanguage = "en-us";
        public static string DefaultBrand = "IXVEVO";
        public static string DefaultGBU = "HPD";
        public static string DefaultOSBit = "32";
        /// <summary>
        /// These four defaults start as null rather than as a value.
        /// </summary>
        public static string DefaultModel = null;
        public static string DefaultRelease = null;
        public static string DefaultRetailer = null;
        public static string DefaultProductNumber = null;
        public static string DefaultTouchpoint = "EC";
        public static string NewCategoryID = "_new";
        public static string OrphanCategoryID = "_orphans";

        public static int WhatsNewWindow = 30;

        public static int MinimumTTL = 180;
        public static string GadgetRegPath = @"Software\MellaDor\IXVEVO Advisor\ExperienceCenter\Gadget";
        public static string BaseRegPath = @"SOFTWARE\MellaDor\IXVEVO Advisor\ExperienceCenter";
        public static string FeedRegPath = BaseRegPath + @"\Feeds";

        //Cached data max size and age
        public static TimeSpan MaxCachedDataAge = new TimeSpan(90, 0, 0, 0); //90 days
        /// <summary>
        /// The product is computed in int arithmetic as 104,857,600 and then widened to long. It
        /// fits within the int range.
        /// </summary>
        public static long MaxCachedDataSize = 1024 * 1024 * 100; //100M
        /// <summary>
        /// This comes to 86,400,000, which is within the int range.
        /// </summary>
        public static int CacheCheckInterval = 1000 * 60 * 60 * 24;  //1 day

        public static string HPRedirectHostURL = "http://redirect.example/redirect?targetUrl=";
    }
}
