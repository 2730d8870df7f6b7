using System;
using System.Collections;
using System.Collections.Generic;

namespace DorreVan.Common.Messaging.Messages
{
    /// <summary>
    /// Chooses messages: those of one store (eActive unless set) whose properties equal every
    /// property the filter names. For a subscription it also names the events wanted; with none
    /// named, every event is.
    /// </summary>
    [Serializable]
    public class MessageFilter
    {
        private readonly Hashtable properties = new Hashtable();
        private readonly ArrayList keyNames = new ArrayList();
        private readonly List<EventType> events = new List<EventType>();

        public MessageFilter()
            : this(string.Empty)
        {
        }

        /// <param name="name">What the filter is for; it is not compared.</param>
        public MessageFilter(string name)
        {
            Store = Enum_Store.eActive;
        }

        public Enum_Store Store { get; set; }

        public void SetFilterMsgProperty(string propertyName, object value)
        {
            if (!properties.ContainsKey(propertyName))
            {
                keyNames.Add(propertyName);
            }
            properties[propertyName] = value;
        }

        public object GetFilterMsgProperty(string propertyName)
        {
            return properties[propertyName];
        }

        /// <summary>The names of the properties the filter compares, in the order they were set.</summary>
        public ArrayList GetAllKeyNames()
        {
            return new ArrayList(keyNames);
        }

        public void SetFilterEvent(EventType eventType)
        {
            if (!events.Contains(eventType))
            {
                events.Add(eventType);
            }
        }

        public bool Matches(EventType eventType, Enum_Store store)
        {
            return store == Store && (events.Count == 0 || events.Contains(eventType));
        }

        public bool Matches(Message message)
        {
            foreach (string propertyName in keyNames)
            {
                if (!object.Equals(message.getProperty(propertyName), properties[propertyName]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
