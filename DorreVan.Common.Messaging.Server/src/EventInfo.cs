using DorreVan.Common.Messaging.Messages;

namespace DorreVan.Common.Messaging.Server
{
    /// <summary>A change to the store: which client made it, to which messages of which store.</summary>
    public class EventInfo
    {
        public EventInfo(string clientID, MessageList messages, EventType eventType, Enum_Store store)
        {
            ClientID = clientID;
            Messages = messages;
            EventType = eventType;
            Store = store;
        }

        public string ClientID { get; private set; }

        public MessageList Messages { get; private set; }

        public EventType EventType { get; private set; }

        public Enum_Store Store { get; private set; }
    }
}
