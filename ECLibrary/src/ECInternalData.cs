using System;
using System.Collections.Generic;

namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>
    /// What the experience centre remembers between runs (ECInternalDataPersistence keeps it in
    /// _HPECinfo.xml): the categories the user hid, the experiences the user removed, when each
    /// feed may be read again, and other settings by name. It also counts each feed's failed
    /// reads in this run, and all of them under "All".
    /// </summary>
    public class ECInternalData
    {
        private const string NetworkApprovedConfig = "NetworkApproved";

        private readonly List<string> hiddenCategories = new List<string>();
        private readonly List<string> excludedExperiences = new List<string>();
        private readonly Dictionary<string, DateTime> urlReloadTimes = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, string> otherConfig = new Dictionary<string, string>();
        private readonly Dictionary<string, int> urlFailures = new Dictionary<string, int>();

        /// <summary>True when the data file did not exist and was made for this run.</summary>
        public bool NewConfigFile { get; set; }

        public string CreateDate { get; set; }

        public string ModifyDate { get; set; }

        public string Language { get; set; }

        /// <summary>The user's consent to read feeds over the network, kept among the other settings.</summary>
        public bool NetworkApproved
        {
            get
            {
                string value;
                return otherConfig.TryGetValue(NetworkApprovedConfig, out value) && bool.TrueString.Equals(value, StringComparison.OrdinalIgnoreCase);
            }
            set { otherConfig[NetworkApprovedConfig] = value.ToString(); }
        }

        public IList<string> HiddenCategories
        {
            get { return hiddenCategories.AsReadOnly(); }
        }

        public IList<string> ExcludedExperiences
        {
            get { return excludedExperiences.AsReadOnly(); }
        }

        public Dictionary<string, DateTime> UrlReloadTimes
        {
            get { return urlReloadTimes; }
        }

        public Dictionary<string, string> OtherConfig
        {
            get { return otherConfig; }
        }

        public void clearHiddenCategories()
        {
            hiddenCategories.Clear();
        }

        public void addHiddenCategory(string id)
        {
            if (!hiddenCategories.Contains(id))
            {
                hiddenCategories.Add(id);
            }
        }

        public void removeHiddenCategory(string id)
        {
            hiddenCategories.Remove(id);
        }

        public bool isHiddenCategory(string id)
        {
            return hiddenCategories.Contains(id);
        }

        public void clearExcludedExperiences()
        {
            excludedExperiences.Clear();
        }

        public void addExcludedExperience(string id)
        {
            if (!excludedExperiences.Contains(id))
            {
                excludedExperiences.Add(id);
            }
        }

        public bool isExcludedExperience(string id)
        {
            return excludedExperiences.Contains(id);
        }

        public void clearUrlReloadTimes()
        {
            urlReloadTimes.Clear();
        }

        public void addUrlReloadTime(string url, DateTime time)
        {
            urlReloadTimes[url] = time;
        }

        /// <summary>When the feed may be read again; a feed not read yet may be read at once.</summary>
        public DateTime getUrlReloadTime(string url)
        {
            DateTime time;
            return urlReloadTimes.TryGetValue(url, out time) ? time : DateTime.MinValue;
        }

        public void addUrlFailure(string url)
        {
            urlFailures[url] = getUrlFailures(url) + 1;
        }

        public void clrUrlFailure(string url)
        {
            urlFailures.Remove(url);
        }

        public int getUrlFailures(string url)
        {
            int failures;
            return urlFailures.TryGetValue(url, out failures) ? failures : 0;
        }
    }
}
