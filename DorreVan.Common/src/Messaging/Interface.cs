/*
 * Declares the message store's service as an abstract class, plus interfaces for parts the server
 * starts and stops and for its scheduler. Connect is the only member that returns a string, and
 * every member that acts for a client takes one as ClientID. Messages travel as MessageList values
 * or fill a caller's observable collection, and each write names the Enum_Store it targets.
 */
using System;
using DorreVan.Common.Messaging.Messages;

namespace DorreVan.Common.Messaging.Interface
{
    public delegate void InternalErrorDelegateType(Exception ex);

    /// <summary>
    /// The message store's service: clients connect, read, write and subscribe to changes.
    /// </summary>
    public abstract class IMessagingServer
    {
        /// <summary>
        /// Subscribers receive the Exception itself through InternalErrorDelegateType.
        /// </summary>
        public abstract event InternalErrorDelegateType InternalError;

        public abstract void StartServices();

        public abstract string Connect();

        public abstract void DisConnect(string ClientID);

        public abstract void SubscribeForEvents(string ClientID, MessageFilter MsgFilter, MessageAlert CallBack);

        /// <summary>
        /// Fills the caller's collection rather than returning one; the overloads below return a
        /// MessageList instead.
        /// </summary>
        public abstract void GetMessages(string ClientID, MessageObservableCollection ObsCol, MessageFilter MsgFilter);

        public abstract MessageCollectionView GetMessageCollectionView(string ClientID, MessageFilter MsgFilter);

        public abstract MessageList GetMessages(string ClientID, MessageFilter MsgFilter);

        public abstract MessageList GetMessages(string ClientID, MessageFilter MsgFilter, bool ReturnAll);

        public abstract void DeleteMessageBasedOnFilter(string ClientID, MessageFilter MsgFilter);

        /// <summary>
        /// The store is named explicitly because active and deleted messages are kept in different
        /// stores.
        /// </summary>
        public abstract void DeleteSelectedMessages(string ClientID, MessageList MsgList, Enum_Store Store);

        public abstract void MoveMessageBasedOnFilter(string ClientID, Enum_Store ToStore, MessageFilter MsgFilter);

        public abstract void MoveSelectedMessages(string ClientID, MessageList MsgList, Enum_Store FromStore, Enum_Store ToStore);

        public abstract void StoreMessage(string ClientID, MessageList MsgList, Enum_Store Store);

        public abstract void UpdateMessage(string ClientID, Message msg, Enum_Store Store);

        public abstract object GetWrapperByFullName(string name);
    }

    /// <summary>A part that the server starts with it and stops with it, and that talks to it.</summary>
    public interface IMessagingClient
    {
        /// <summary>
        /// The server passes itself in, so the client can call back into it.
        /// </summary>
        void start(IMessagingServer sender);

        void stop();
    }

    /// <summary>What the server's scheduler asks of the store.</summary>
    public interface ISchedulingService
    {
        void Lock();

        void UnLock();

        void DeleteExpiredMessages();

        void UpdateAlertProperties();

        DateTime GetMinExpireOnDate();

        DateTime GetMinNextAlertDate();
    }
}
