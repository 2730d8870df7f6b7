using System;

namespace DorreVan.Common.Messaging.Messages
{
    // The writers and readers of the store name the same things differently; each enum gives them
    // one value, so that what one part writes is what another reads.

    /// <summary>The store (table) a message is kept in.</summary>
    public enum Enum_Store
    {
        /// <summary>The messages shown to the user, with their alert schedule.</summary>
        eActive = 0,
        /// <summary>The messages the user deleted.</summary>
        eDeleted = 1,
        TODO_MESSAGE = eActive,
        Alert = eActive,
        LongTerm = eActive
    }

    public enum eSeverity
    {
        eCritical = 0,
        eRecommended = 1,
        eCoolThings = 2,
        Critical = eCritical,
        Alert = eCritical,
        Recommended = eRecommended,
        Warning = eRecommended,
        Minor = eRecommended,
        Cool = eCoolThings,
        Information = eCoolThings
    }

    public enum eState
    {
        Unread = 0,
        Read = 1,
        Pending = 2
    }

    /// <summary>Whether a message's action can run with others in one batch, and whether it is chosen to.</summary>
    public enum eBatchUpdateble
    {
        /// <summary>Runs on its own only.</summary>
        Non_Batchable = 0,
        /// <summary>Can run in a batch, and is not chosen.</summary>
        Batchable = 1,
        /// <summary>Chosen to run in the next batch.</summary>
        Selected = 2,
        /// <summary>A software update: it joins the next batch unless the user leaves it out.</summary>
        None = Selected,
        NoDuplication = Non_Batchable,
        eYes = Selected
    }

    public enum eDescriptionDisplayType
    {
        Text = 0,
        /// <summary>The description is the address of a page to show.</summary>
        URL = 1,
        PlainText = Text
    }

    /// <summary>What happened to the messages of a store.</summary>
    public enum EventType
    {
        eNewMessage = 0,
        eMessageDeleted = 1,
        eMessageUpdated = 2,
        MESSAGE_STORED = eNewMessage,
        MESSAGE_REMOVED = eMessageDeleted,
        MESSAGE_UPDATED = eMessageUpdated
    }

    /// <summary>Tells a subscriber what happened to which messages.</summary>
    public delegate void MessageAlert(EventType Event, MessageList Messages);

    [Serializable]
    public class ASReadException : Exception
    {
        public ASReadException(Exception inner) : base("The message store could not be read.", inner) { }

        public ASReadException(string message, Exception inner) : base(message, inner) { }
    }

    [Serializable]
    public class ASUpdateException : Exception
    {
        public ASUpdateException(string message, Exception inner) : base(message, inner) { }
    }

    [Serializable]
    public class ASConnectionException : Exception
    {
        public ASConnectionException(Exception inner) : base("The message store could not be opened.", inner) { }
    }
}
