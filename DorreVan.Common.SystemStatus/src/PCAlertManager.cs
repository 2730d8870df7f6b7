/*
 * Keeps one shared connection to the alert messaging server and exposes three live views of active
 * messages: critical, recommended and cool-things severity. GetInstance creates the manager on
 * first use. The constructor connects, keeps the returned client id for every later server call,
 * and then init starts the server services and builds the views. Edits made to a message inside
 * any view are written back to the active store, and the views' batch-update flags are merged into
 * one HasCheckedBatchUpdatable property. Callers can add a message once, move messages to the
 * deleted store, or run message actions through handlers looked up by action type.
 */
using DorreVan.Common.Interfaces;
using DorreVan.Common.Messaging.Interface;
using DorreVan.Common.Messaging.Messages;
using DorreVan.Common.Messaging.Server;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using DorreVan.Common.ActionHandler;


namespace DorreVan.Common.SystemStatus
{
    /// <summary>
    /// The constructor is private, so GetInstance is the only way to obtain a manager.
    /// </summary>
    public class PCAlertManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Server connection shared by every method; each call passes along m_msgClientId, which
        /// Connect returned.
        /// </summary>
        IMessagingServer m_msgServer;
        string m_msgClientId;
	    /// <summary>
	    /// Set by GetInstance on the first call whose setup succeeds, and returned after that.
	    /// </summary>
	    static PCAlertManager m_instance; 
        /// <summary>
        /// Live views created in init, one per severity; the three Get...Messages methods hand
        /// these same objects out directly.
        /// </summary>
        MessageCollectionView m_critList;
        MessageCollectionView m_recList;
        MessageCollectionView m_coolList;
        /// <summary>
        /// Cached OR of the three views' HasCheckedBatchUpdatable flags; init sets it and
        /// PropertyChangedHandler keeps it current.
        /// </summary>
        bool m_hasCheckedBatchUpdatable = false;

        private PCAlertManager()
        {
	        // Connect has to come before init, because init and every later call need the client
	        // id it returns.
	        try
	        {
		        m_msgServer = AlertServiceManager.GetAlertService();
                m_msgClientId = m_msgServer.Connect();
		        init();
	        }
	        catch(Exception e)
	        {
		        // Walks the whole InnerException chain so each nested cause gets its own message
		        // box. The error is then rethrown, so GetInstance keeps no half-made manager and
		        // the next call tries again.
		        for(Exception ex=e; ex!=null; ex=ex.InnerException)
			        MessageBox.Show("Msg:"+ex.Message+"\nStack:"+ex.StackTrace, "Crash! Burn!");
		        throw;
	        }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Subscribed in init to each view's MsgPropertyChanged, so any change to a message shown
        /// in one of the three views is saved back to the active store under this client.
        /// </summary>
        protected void HandleMessageChanged(object sender, PropertyChangedEventArgs args)
        {
		        // The sender is the changed message itself, not the view that raised the event.
		        Message msg = (Message)sender;
                if (!msg.InUpdateMode()) //If we are already handling update mode we do not want to handle change in flags
                    m_msgServer.UpdateMessage(m_msgClientId, msg, Enum_Store.eActive);           
        } 

        /// <summary>
        /// Stores msg in the active store only when no stored message has the same AppID and
        /// AppMsgID.
        /// </summary>
        public void EnsureMessagePresent(Message msg)
        {
	        MessageFilter filter = new MessageFilter();
	        filter.SetFilterMsgProperty(Message.APPID, msg.AppID);
	        filter.SetFilterMsgProperty(Message.APPMSGID, msg.AppMsgID);
	        MessageList msgList = m_msgServer.GetMessages(m_msgClientId, filter);
	        // The second query reuses the same filter against the deleted store, so a message the
	        // user already deleted is not added back. Calling this twice with the same message
	        // stores it once.
	        filter.Store = Enum_Store.eDeleted;
	        MessageList msgList2 = m_msgServer.GetMessages(m_msgClientId, filter);

	        
	        if(msgList.Count == 0 && msgList2.Count == 0)
	        {
		        MessageList newMsgs = new MessageList();
		        newMsgs.Add(msg);
		        m_msgServer.StoreMessage(m_msgClientId, newMsgs, Enum_Store.eActive);	
	        }
        }

        public MessageCollectionView GetCriticalMessages()
        {
          return m_critList;        
        }
        public MessageCollectionView GetRecommendedMessages()
        { 
	        return m_recList;
        }
        public MessageCollectionView GetCoolMessages()
        {
            return m_coolList;
        }
        /// <summary>
        /// Deleting moves the message from the active store to the deleted store rather than
        /// erasing it, which is what lets EnsureMessagePresent recognise it later. Server failures
        /// are rethrown as HPApplicationException with Information severity and the original as
        /// inner exception.
        /// </summary>
        public void DeleteMessage(Message msg)
        {
            MessageList msgs = new MessageList();
            msgs.Add(msg);
            try
            {
                m_msgServer.MoveSelectedMessages(m_msgClientId, msgs, Enum_Store.eActive, Enum_Store.eDeleted);
            }
            catch (Exception e)
            {
                throw new HPApplicationException("Error deleting a message", "Error deleting a message", ExceptionSeverity.Information, e);
            }
        }
        /// <summary>
        /// List form of DeleteMessage; all the messages move in one server call.
        /// </summary>
        public void DeleteMessage(MessageList msgs)
        {
            try
            {
                m_msgServer.MoveSelectedMessages(m_msgClientId, msgs, Enum_Store.eActive, Enum_Store.eDeleted);
            }
            catch (Exception e)
            {
                throw new HPApplicationException("Error deleting messages", "Error deleting messages", ExceptionSeverity.Information, e);
            }
        }
        /// <summary>
        /// Resolves the handler registered for the message's ActionType and runs it as an ICommand.
        /// Unregistered types and any other failure reach the caller as HPApplicationException.
        /// </summary>
        public void ActOn(Message msg)
        {
            try
            {
                IActionHandler handler = ActionManager.GetActionHandler(msg.ActionType);
                // For this action type the raw ActionParameterList string is passed on unchanged.
                if (msg.ActionType == "HPSUCMD")
                {
                    ((System.Windows.Input.ICommand)handler).Execute(msg.ActionParameterList);                    
                    return;               
                }
                string ps = msg.ActionParameterList;
                // Other types split their parameters on double quotes and drop only empty pieces.
                // For example, "a" "b" (quotes included) gives three pieces: a, the single space
                // between the quoted parts, and b.
                string[] pars = ps.Split(new char[] { '\"' }, StringSplitOptions.RemoveEmptyEntries);
                ((System.Windows.Input.ICommand)handler).Execute(ActionManager.CreateParamArray(pars));
            }
            catch (ActionHandlerNotRegistered e)
            {
                throw new HPApplicationException("Unknown action type", "Unknown action type", ExceptionSeverity.Information, e);
            }
            catch (HPApplicationException hpe)
            {
                // Already in the wrapped form, so it is passed on instead of being wrapped a
                // second time.
                throw hpe;
            }
            catch (Exception e)
            {
                throw new HPApplicationException("Error occured while handling a message", "Error occured while handling a message", ExceptionSeverity.Information, e);
            }
        }
        /// <summary>
        /// Runs the actions of all batch-updatable active messages, executing each action type's
        /// handler once with a List&lt;string&gt; of raw parameter strings. For example, messages
        /// of types A, B, A with parameters p1, p2, p3 give A the list [p1, p3] and B the list
        /// [p2]. When no message matches, nothing runs.
        /// </summary>
        public void ActOnSelected()
        {
            try
            {
                MessageList msgs = GetBatchUpdatebleMessages();
                Hashtable msgOrder = new Hashtable();
                List<String> parlist = null;
                foreach (Message msg in msgs)
                {
                    parlist = (List<string>) msgOrder[msg.ActionType];
                    if (parlist == null)
                    {
                        parlist = new List<string>();
                        msgOrder[msg.ActionType] = parlist;
                    }
                    parlist.Add(msg.ActionParameterList);
                }

                // Hashtable key order is not defined, so handlers for different types may run in
                // any order. Within one type, the parameters keep message order.
                IEnumerator e = msgOrder.Keys.GetEnumerator();
                while (e.MoveNext())
                {
                    String type = (String) e.Current;
                    IActionHandler handler = ActionManager.GetActionHandler(type);
                    if (type == "HPSUCMD")
                    {
                        // the software update handler runs the chosen updates as one batch
                        ((System.Windows.Input.ICommand)handler).Execute((List<String>) msgOrder[type]);
                        continue;
                    }
                    // the other handlers take one message's parameters at a time, as ActOn gives them
                    foreach (string ps in (List<String>) msgOrder[type])
                    {
                        ((System.Windows.Input.ICommand)handler).Execute(ActionManager.CreateParamArray(ps.Split(new char[] { '\"' }, StringSplitOptions.RemoveEmptyEntries)));
                    }
                }
            }
            catch (ActionHandlerNotRegistered e)
            {
                throw new HPApplicationException("Unable to find handler for messages", "Unable to find handler for messages", ExceptionSeverity.Information, e);
            }
            catch (ASReadException e2)
            {
                throw new HPApplicationException("Error reading list of selected message", "Error reading list of selected message", ExceptionSeverity.Information, e2);
            }
            catch (Exception e3)
            {
                throw new HPApplicationException("error handling messages", "error handling messages", ExceptionSeverity.Information, e3);
            }
        }

        /// <summary>
        /// Reads active messages whose BATCHUPDATEABLE property is eYes; any read failure comes
        /// back as HPApplicationException.
        /// </summary>
        public MessageList GetBatchUpdatebleMessages()
        {
            try
            {
                MessageFilter filter = new MessageFilter("ActedOn");
                filter.SetFilterMsgProperty(Message.BATCHUPDATEABLE, eBatchUpdateble.eYes);
                filter.Store = Enum_Store.eActive;

                return m_msgServer.GetMessages(m_msgClientId, filter);
            }
            catch (ASReadException e)
            {
                throw new HPApplicationException("Error reading list of selected message", "Error reading list of selected message", ExceptionSeverity.Information, e);
            }
            catch (Exception e)
            {
                throw new HPApplicationException("error handling messages", "error handling messages", ExceptionSeverity.Information, e);
            }
        }

        /// <summary>
        /// True when at least one of the three views reports HasCheckedBatchUpdatable. Listeners
        /// get PropertyChanged with this name only when the merged value flips.
        /// </summary>
        public bool HasCheckedBatchUpdatable
        {
            get
            {
                return m_hasCheckedBatchUpdatable;
            }
        }
        /// <summary>
        /// StartServices runs before any view is requested. Each view is built the same way: a
        /// filter on update, new and delete events, one severity and the active store. Message
        /// edits are then routed to HandleMessageChanged and view property changes to
        /// PropertyChangedHandler. A failure in one view throws at once, so the views after it are
        /// not created.
        /// </summary>
        private void init()
	    {
            m_msgServer.StartServices(); 
            //Critical Messages
		    MessageFilter cmFilter = new MessageFilter("CriticalMessage");
		    cmFilter.SetFilterEvent(EventType.eMessageUpdated);
		    cmFilter.SetFilterEvent(EventType.eNewMessage);
		    cmFilter.SetFilterEvent(EventType.eMessageDeleted);
		    cmFilter.SetFilterMsgProperty(Message.SEVERITY, eSeverity.eCritical);
		    cmFilter.Store = Enum_Store.eActive;       
            try
            {
                m_critList = m_msgServer.GetMessageCollectionView(m_msgClientId, cmFilter);
                m_critList.MsgPropertyChanged += new PropertyChangedEventHandler(HandleMessageChanged);
                ((INotifyPropertyChanged)m_critList).PropertyChanged += new PropertyChangedEventHandler(PropertyChangedHandler);
            }
            catch (Exception e)
            {
                throw new HPApplicationException("Error getting critical messages", "Error getting critical messages", ExceptionSeverity.Information, e);
            }

		    //Recommended Messages
		    MessageFilter rmFilter = new MessageFilter("RecommendedMessage");
		    rmFilter.SetFilterEvent(EventType.eMessageUpdated);
		    rmFilter.SetFilterEvent(EventType.eNewMessage);
		    rmFilter.SetFilterEvent(EventType.eMessageDeleted);
		    rmFilter.SetFilterMsgProperty(Message.SEVERITY, eSeverity.eRecommended);
		    rmFilter.Store = Enum_Store.eActive;       
            try
            {
                m_recList = m_msgServer.GetMessageCollectionView(m_msgClientId, rmFilter);
                m_recList.MsgPropertyChanged += new PropertyChangedEventHandler(HandleMessageChanged);
                ((INotifyPropertyChanged)m_recList).PropertyChanged += new PropertyChangedEventHandler(PropertyChangedHandler);
            }
            catch (Exception e)
            {
                throw new HPApplicationException("Error getting recommended messages", "Error getting recommended messages", ExceptionSeverity.Information, e);
            }

		    //Cool Messages
		    MessageFilter coolFilter = new MessageFilter("CoollMessage");
		    coolFilter.SetFilterEvent(EventType.eMessageUpdated);
		    coolFilter.SetFilterEvent(EventType.eNewMessage);
		    coolFilter.SetFilterEvent(EventType.eMessageDeleted);
		    coolFilter.SetFilterMsgProperty(Message.SEVERITY, eSeverity.eCoolThings);
		    coolFilter.Store = Enum_Store.eActive;       
            try
            {
                m_coolList = m_msgServer.GetMessageCollectionView(m_msgClientId, coolFilter);
                m_coolList.MsgPropertyChanged += new PropertyChangedEventHandler(HandleMessageChanged);
                ((INotifyPropertyChanged)m_coolList).PropertyChanged += new PropertyChangedEventHandler(PropertyChangedHandler);
            }
            catch (Exception e)
            {
                throw new HPApplicationException("Error getting cool messages", "Error getting cool messages", ExceptionSeverity.Information, e);
            }

            // Reads all three views, so it relies on all three having been created above. The
            // initial value is set without raising PropertyChanged.
            if (m_critList.HasCheckedBatchUpdatable || m_recList.HasCheckedBatchUpdatable || m_coolList.HasCheckedBatchUpdatable)
            {
                m_hasCheckedBatchUpdatable = true;
            }
            else
            {
                m_hasCheckedBatchUpdatable = false;
            }
        }
        /// <summary>
        /// Recomputes the merged flag whenever a view reports a change to HasCheckedBatchUpdatable;
        /// other property names are ignored.
        /// </summary>
        private void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            bool res = false;
            if (e.PropertyName == "HasCheckedBatchUpdatable")
            {
                if (m_critList.HasCheckedBatchUpdatable || m_recList.HasCheckedBatchUpdatable || m_coolList.HasCheckedBatchUpdatable)
                {
                    res = true;
                }
                else
                {
                    res = false;
                }
                // Raises only on a real change. If one view turns its flag off while another still
                // has it on, no event fires.
                if (m_hasCheckedBatchUpdatable != res)
                {
                    m_hasCheckedBatchUpdatable = res;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("HasCheckedBatchUpdatable"));
                    }
                }
            }
        }

        /// <summary>
        /// Created on the first call; every later call returns the same object.
        /// </summary>
        public static PCAlertManager GetInstance()
	    {
		    if(m_instance == null)
			    m_instance = new PCAlertManager();
		    return m_instance;	
	    }
    }
}
