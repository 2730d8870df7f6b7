using System;
using System.Collections.Generic;

namespace DorreVan.Common.Interfaces
{
    /// <summary>What a user did with an element: it was shown, or clicked.</summary>
    public enum ActionType
    {
        show,
        click
    }

    /// <summary>One usage record: which element, of what type, what was done with it and when, and more as key and value.</summary>
    public class CTrackElementInfo
    {
        private readonly Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();

        public string ElementName { get; set; }

        public string ElementType { get; set; }

        public ActionType Action { get; set; }

        public DateTime TrackTimestamp { get; set; }

        public Dictionary<string, string> KeyValuePairs
        {
            get { return keyValuePairs; }
        }
    }

    /// <summary>Takes usage records to the usage log.</summary>
    public interface ICeementTracker
    {
        void TrackCeement(object trigger, CTrackElementInfo trackInfo, bool isAppending);
    }
}
