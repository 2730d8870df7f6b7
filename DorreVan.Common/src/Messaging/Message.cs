using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace DorreVan.Common.Messaging.Messages
{
    /// <summary>
    /// A message of the store. Its properties are the store's columns, named by the constants and
    /// in the order getPropertyNames gives. Two messages are the same message when their Ids are.
    /// </summary>
    [Serializable]
    public class Message : INotifyPropertyChanged
    {
        public const string ID = "Id";
        public const string APPID = "AppID";
        public const string APPMSGID = "AppMsgID";
        public const string SEVERITY = "Severity";
        public const string BATCHUPDATEABLE = "BatchUpdateble";
        public const string EXPIRESON = "ExpiresOn";
        public const string RECEIVEDON = "ReceivedOn";
        public const string NEXTALERTTIME = "NextAlertTime";
        public const string REMAININGALERTS = "RemaingAlerts";

        private static readonly string[] propertyNames =
        {
            ID, APPID, APPMSGID, "Title", "Description", "DescriptionDisplayType", "ActionType", "ActionParameterList",
            SEVERITY, "State", BATCHUPDATEABLE, "Alert", RECEIVEDON, EXPIRESON, "ElevateSvrOn", NEXTALERTTIME,
            REMAININGALERTS, "AlertFrequency"
        };

        private string id, appID, appMsgID, title, description, actionType, actionParameterList;
        private eDescriptionDisplayType descriptionDisplayType;
        private eSeverity severity;
        private eState state;
        private eBatchUpdateble batchUpdateble;
        private bool alert;
        // A new message was received now, never expires, is never elevated and has no alert due.
        private DateTime receivedOn = DateTime.Now, expiresOn = DateTime.MaxValue, elevateSvrOn = DateTime.MaxValue, nextAlertTime = DateTime.MaxValue;
        private int remaingAlerts, alertFrequency;

        [NonSerialized]
        private bool inUpdateMode;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get { return id; } set { Set(ref id, value, ID); } }
        public string AppID { get { return appID; } set { Set(ref appID, value, APPID); } }
        public string AppMsgID { get { return appMsgID; } set { Set(ref appMsgID, value, APPMSGID); } }
        public string Title { get { return title; } set { Set(ref title, value, "Title"); } }
        public string Description { get { return description; } set { Set(ref description, value, "Description"); } }
        public eDescriptionDisplayType DescriptionDisplayType { get { return descriptionDisplayType; } set { Set(ref descriptionDisplayType, value, "DescriptionDisplayType"); } }
        public string ActionType { get { return actionType; } set { Set(ref actionType, value, "ActionType"); } }
        public string ActionParameterList { get { return actionParameterList; } set { Set(ref actionParameterList, value, "ActionParameterList"); } }
        public eSeverity Severity { get { return severity; } set { Set(ref severity, value, SEVERITY); } }
        public eState State { get { return state; } set { Set(ref state, value, "State"); } }
        public eBatchUpdateble BatchUpdateble { get { return batchUpdateble; } set { Set(ref batchUpdateble, value, BATCHUPDATEABLE); } }
        public bool Alert { get { return alert; } set { Set(ref alert, value, "Alert"); } }
        public DateTime ReceivedOn { get { return receivedOn; } set { Set(ref receivedOn, value, RECEIVEDON); } }
        public DateTime ExpiresOn { get { return expiresOn; } set { Set(ref expiresOn, value, EXPIRESON); } }
        public DateTime ElevateSvrOn { get { return elevateSvrOn; } set { Set(ref elevateSvrOn, value, "ElevateSvrOn"); } }
        public DateTime NextAlertTime { get { return nextAlertTime; } set { Set(ref nextAlertTime, value, NEXTALERTTIME); } }
        public int RemaingAlerts { get { return remaingAlerts; } set { Set(ref remaingAlerts, value, REMAININGALERTS); } }
        public int AlertFrequency { get { return alertFrequency; } set { Set(ref alertFrequency, value, "AlertFrequency"); } }

        /// <summary>The names of the properties that are kept in the store, in the store's column order.</summary>
        public static IEnumerator getPropertyNames()
        {
            return propertyNames.GetEnumerator();
        }

        public static Type getPropertyType(string name)
        {
            return typeof(Message).GetProperty(name).PropertyType;
        }

        public object getProperty(string name)
        {
            return typeof(Message).GetProperty(name).GetValue(this, null);
        }

        /// <summary>
        /// Sets a property by name. With <paramref name="resetHistory"/> the value is one the
        /// store already holds: while it is set, InUpdateMode is true, so the change is shown but
        /// not written back.
        /// </summary>
        public void setProperty(string name, object value, bool resetHistory)
        {
            inUpdateMode = resetHistory;
            try
            {
                typeof(Message).GetProperty(name).SetValue(this, value, null);
            }
            finally
            {
                inUpdateMode = false;
            }
        }

        /// <summary>True while a value from the store is being set (setProperty with resetHistory).</summary>
        public bool InUpdateMode()
        {
            return inUpdateMode;
        }

        public override bool Equals(object obj)
        {
            Message other = obj as Message;
            return other != null && string.Equals(id, other.id);
        }

        public override int GetHashCode()
        {
            return id == null ? 0 : id.GetHashCode();
        }

        private void Set<T>(ref T field, T value, string name)
        {
            if (!Equals(field, value))
            {
                field = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
        }
    }

    [Serializable]
    public class MessageList : ArrayList
    {
    }

    /// <summary>Messages as a collection a view can bind to.</summary>
    public class MessageObservableCollection : System.Collections.ObjectModel.ObservableCollection<Message>
    {
    }
}
