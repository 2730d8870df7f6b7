using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace DorreVan.Common.Messaging.Messages
{
    /// <summary>
    /// A live view of the messages a filter chooses, kept up to date with the store. Besides the
    /// collection's own notifications, it tells its users of each change (MsgCollectionChanged, with
    /// CurrentItem the message of that change) and of each change to one of its messages
    /// (MsgPropertyChanged, sent by the message).
    /// </summary>
    public abstract class MessageCollectionView : ObservableCollection<Message>
    {
        public event NotifyCollectionChangedEventHandler MsgCollectionChanged;

        public event PropertyChangedEventHandler MsgPropertyChanged;

        /// <summary>The message that the latest change was about.</summary>
        public object CurrentItem { get; protected set; }

        /// <summary>True when a message of the view is chosen for the next batch.</summary>
        public abstract bool HasCheckedBatchUpdatable { get; }

        protected void OnMsgCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler handler = MsgCollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void OnMsgPropertyChanged(Message message, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = MsgPropertyChanged;
            if (handler != null)
            {
                handler(message, e);
            }
        }
    }
}
