/*
 * Each session gets a fresh GUID as its id and keeps its (filter, callback) pairs in the order
 * they were added; duplicates are allowed. When the dispatcher hands it a change, every
 * subscription is checked in turn. Its callback gets only the messages its filter picks.
 */
using System;
using System.Collections.Generic;
using DorreVan.Common.Messaging.Messages;

namespace DorreVan.Common.Messaging.Server
{
    /// <summary>A connected client: its id, and the filters it subscribed with and their callbacks.</summary>
    public class ClientSession
    {
        private readonly string clientID = Guid.NewGuid().ToString();
        private readonly List<KeyValuePair<MessageFilter, MessageAlert>> subscriptions = new List<KeyValuePair<MessageFilter, MessageAlert>>();

        public string ClientID
        {
            get { return clientID; }
        }

        public void AddFilter(MessageFilter filter, MessageAlert callBack)
        {
            lock (subscriptions)
            {
                subscriptions.Add(new KeyValuePair<MessageFilter, MessageAlert>(filter, callBack));
            }
        }

        /// <summary>Tells each subscription of the event the messages its filter chooses, if any.</summary>
        internal void Notify(EventInfo eventInfo)
        {
            List<KeyValuePair<MessageFilter, MessageAlert>> current;
            lock (subscriptions)
            {
                // Callbacks run on a copy, outside the lock. That way AddFilter can be called
                // during a callback without breaking the enumeration.
                current = new List<KeyValuePair<MessageFilter, MessageAlert>>(subscriptions);
            }
            foreach (KeyValuePair<MessageFilter, MessageAlert> subscription in current)
            {
                // The first test rejects the whole event by its type and store, before any message
                // is looked at.
                if (!subscription.Key.Matches(eventInfo.EventType, eventInfo.Store))
                {
                    continue;
                }
                MessageList chosen = new MessageList();
                foreach (Message message in eventInfo.Messages)
                {
                    if (subscription.Key.Matches(message))
                    {
                        chosen.Add(message);
                    }
                }
                // A subscription whose filter picks no messages is not called at all.
                if (chosen.Count > 0)
                {
                    subscription.Value(eventInfo.EventType, chosen);
                }
            }
        }
    }
}
