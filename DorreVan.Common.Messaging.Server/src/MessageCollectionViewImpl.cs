/*
 * The view fills itself from the messages it is given, hooks each message's PropertyChanged, and
 * then subscribes to the server under the filter. Store changes reach OnStoreChanged on the
 * dispatcher's thread. They are queued with BeginInvoke onto the Dispatcher captured at
 * construction, so the object has to be built on the UI thread. Apply then adds, removes or
 * updates items and raises matching collection events. HasCheckedBatchUpdatable is computed from
 * the items, and its change is announced only when it flips.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;
using DorreVan.Common.Messaging.Interface;
using DorreVan.Common.Messaging.Messages;

namespace DorreVan.Common.Messaging.Server
{
    /// <summary>
    /// The live view the server gives: it starts with the messages read for the filter, subscribes
    /// to the store's changes under that filter, and applies them on the thread that created it
    /// (the UI's), so the view can be bound.
    /// </summary>
    internal class MessageCollectionViewImpl : MessageCollectionView
    {
        /// <summary>
        /// CurrentDispatcher belongs to the constructing thread, which is why every Apply runs on
        /// that thread.
        /// </summary>
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        public MessageCollectionViewImpl(string clientID, IMessagingServer server, MessageList messages, MessageFilter filter)
        {
            foreach (Message message in messages)
            {
                Watch(message);
                Items.Add(message);
            }
            server.SubscribeForEvents(clientID, filter, OnStoreChanged);
        }

        /// <summary>
        /// Scans every item on each read, so the cost grows with the number of items. It is true as
        /// soon as one message is eYes.
        /// </summary>
        public override bool HasCheckedBatchUpdatable
        {
            get
            {
                foreach (Message message in Items)
                {
                    if (message.BatchUpdateble == eBatchUpdateble.eYes)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private void OnStoreChanged(EventType eventType, MessageList messages)
        {
            // BeginInvoke doesn't block the dispatching thread. Calls queued at the same priority
            // run in the order they arrive.
            dispatcher.BeginInvoke(new Action(() => Apply(eventType, messages)));
        }

        private void Apply(EventType eventType, MessageList messages)
        {
            // The value is taken before any change so that the property event is raised only on a
            // real flip.
            bool hadChecked = HasCheckedBatchUpdatable;
            foreach (Message changed in messages)
            {
                int index = IndexOf(changed);
                NotifyCollectionChangedEventArgs args = null;
                // A new message goes to the top, at index 0. A "new" event for a message that
                // IndexOf already finds is ignored.
                if (eventType == EventType.eNewMessage && index < 0)
                {
                    Watch(changed);
                    Insert(0, changed);
                    CurrentItem = changed;
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, changed, 0);
                }
                else if (eventType == EventType.eMessageDeleted && index >= 0)
                {
                    Message removed = this[index];
                    // Unhooking stops a removed message from raising events through this view.
                    removed.PropertyChanged -= OnMessageChanged;
                    RemoveAt(index);
                    CurrentItem = removed;
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed, index);
                }
                else if (eventType == EventType.eMessageUpdated && index >= 0)
                {
                    Message shown = this[index];
                    // Copying each property into the shown instance keeps the same object, so
                    // bindings on it stay live. That is why the Replace event has it as both the
                    // old and the new item.
                    IEnumerator names = Message.getPropertyNames();
                    while (names.MoveNext())
                    {
                        string name = (string)names.Current;
                        shown.setProperty(name, changed.getProperty(name), true);
                    }
                    CurrentItem = shown;
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, shown, shown, index);
                }
                // Deletes or updates of messages not shown raise nothing.
                if (args != null)
                {
                    OnMsgCollectionChanged(args);
                }
            }
            // Example: the only eYes item is deleted; hadChecked is true and the new value is
            // false, so the event fires.
            if (hadChecked != HasCheckedBatchUpdatable)
            {
                OnPropertyChanged(new PropertyChangedEventArgs("HasCheckedBatchUpdatable"));
            }
        }

        private void Watch(Message message)
        {
            message.PropertyChanged += OnMessageChanged;
        }

        private void OnMessageChanged(object sender, PropertyChangedEventArgs e)
        {
            OnMsgPropertyChanged((Message)sender, e);
            // This fires on every change to a message's batch-update flag, even when the aggregate
            // stays the same.
            if (e.PropertyName == Message.BATCHUPDATEABLE)
            {
                OnPropertyChanged(new PropertyChangedEventArgs("HasCheckedBatchUpdatable"));
            }
        }
    }
}
