/*
 * Serves messaging clients from one shared OLE DB connection to a message database whose stores
 * are separate tables. Client sessions are kept in a table keyed by client ID, and messages are
 * read through filters and stored, moved, deleted and updated. The constructor finds, copies or
 * creates the database and opens the connection. StartServices then starts the alert scheduler,
 * event dispatcher and wrapper manager on a background thread. Writes run in a transaction on that
 * connection, then queue an EventInfo for the dispatcher and, for the to-do store, notify the
 * scheduler unless the client ID is internal. Database work is serialized by reentrant monitors,
 * mostly on SHARED_ACCESS.
 */
#region USING DIRECTIVES

using System;
using DorreVan.Common.Messaging.Messages;
using DorreVan.Common.Messaging.Interface;
using System.Collections;
using System.Windows;
using System.Windows.Threading;
using System.Reflection;
using System.Threading;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Configuration;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;


#endregion End Of Using Directives

namespace DorreVan.Common.Messaging.Server
{
    /// <summary>
    /// Client requests arrive through the override members. The expiry and alert members near the
    /// end work on the to-do store alone and act as the client internal, which keeps their own
    /// changes from notifying the scheduler again.
    /// </summary>
    internal class AlertServiceImpl : IMessagingServer,ISchedulingService
    {
        #region Constants

        // Name of the Trace switch in the App.Config
        private const String SWITCH_NAME = "AdvisorTraceSwitch";
        #endregion

        #region Class Variables

        // Datasource string
        private String m_DataBase = null;

        //MessagesDB Connection Object shared by all the clients
        private OleDbConnection m_MessageListConnection = null;

        // Connected Clients List  Key=ClientName Session=ClientSession
        private Hashtable m_ConnectedClients = null;

        // Wrapper Manager Object 
        private WrapperManager m_WrapperMgr = null;

        // Alert service schedular object used to schedule alerts
        private AlertServiceScheduler m_scheduler;

        // EventDispatcher Object
        private EventDispatcher m_eventDispatcher;

        //lock object
        private const String SHARED_ACCESS = "MyLock";


        private static int STARTUP_POLL_HOUR = 0;
        private static int STARTUP_POLL_MIN = 0;
        private static int STARTUP_POLL_SEC = 40;

        /// <summary>
        /// Built on the first WriteTrace call, so the switch is read from configuration lazily and
        /// then reused for every later trace.
        /// </summary>
        TraceSwitch m_tSwitch = null;

        private static TimerCallback timerDelegate;
        private static Timer stateTimer;

        // Set once all the handlers have been started
        private bool started;

        // Set once the handler start has been requested
        private bool starting;

        #endregion


        #region Events

        // Internal Error Event
        private event InternalErrorDelegateType InternalErrorHandler = null;
        /// <summary>
        /// Subscriptions go to the private InternalErrorHandler event, which ErrorHandler raises
        /// for failures reported by the scheduler and the event dispatcher.
        /// </summary>
        public override event InternalErrorDelegateType InternalError
        {
            add
            {
                InternalErrorHandler += value;
            }

            remove
            {
                InternalErrorHandler -= value;
            }
        }

        #endregion

		#region Constructors

        // Constructor
        public AlertServiceImpl()
        {
            String provider;
            String dbPath;
            try
            {
                // Initialize the list variables 
                //MessagesDB
                provider = ConfigurationManager.AppSettings["dbProvider"];
                dbPath = ConfigurationManager.AppSettings["dbPath"];
                // A configured path may hold %NAME% environment references. A missing dbPath
                // setting makes this call throw, and the catch below passes that exception on
                // unchanged.
                dbPath = Environment.ExpandEnvironmentVariables(dbPath);

                // m_DataBase must be set before the existence check, because createDataBase opens
                // that same connection string. When the file is missing and neither copying nor
                // creating it works, the constructor returns early and leaves the connection,
                // client table, scheduler, dispatcher and wrapper manager null.
                m_DataBase = "Provider=" + provider + "; Data Source=" + dbPath;

                // Get the connection to the database
                //check existence of the database
                if (!checkDataBaseExistence(dbPath))
                    return;

                //check the integrity of dbase
                //if there is any problem with the dbase copy the dbase from the installation directory
                if (!checkDataBaseIntegrity(m_DataBase))
                    copyNewDataBase(dbPath);
                // Reached once the file exists. If checkDataBaseIntegrity could not open it, the
                // file is replaced by a copy and the copy's outcome is not checked. OpenConnection
                // either returns true or throws ASConnectionException, which leaves the
                // constructor.
                m_MessageListConnection = new OleDbConnection(m_DataBase);
                if (!OpenConnection()) return;

                // Connected Clients
                m_ConnectedClients = new Hashtable();

                // Start Alert Monitoring
                m_scheduler = new AlertServiceScheduler(this, ErrorHandler);

                // Initialize events 
                m_eventDispatcher = new EventDispatcher(ErrorHandler);

                // Initialize WrapperManager
                m_WrapperMgr = new WrapperManager(this);

                // Attach an event handler for the 
                // application exit
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send
                    ,new DispatcherOperationCallback(delegate
                {
                    // The subscription is queued to the application dispatcher's thread at Send
                    // priority instead of being made on the calling thread, so ExitHandler, and
                    // thus ShutDown, is attached only once that dispatcher runs the callback.
                    Application.Current.Exit += new
                    ExitEventHandler(ExitHandler);
                    // Returning null satisfies DispatcherOperationCallback, which must return an
                    // object.
                    return null; }), null);
                
                started = false;
            }
            catch
            {
                throw;
            }
        }

   
        /// <summary>
        /// Returns false only when the file is missing, the copy fails and creation fails. The
        /// &amp;&amp; chain short-circuits, so an existing file triggers neither step, and a
        /// successful copy skips creation.
        /// </summary>
        private bool checkDataBaseExistence(String dbPath)
        {
            FileInfo dbFile = new FileInfo(Environment.ExpandEnvironmentVariables(dbPath));
            if (!(dbFile.Exists) && !copyNewDataBase(dbPath) && !createDataBase())
                return false;
            return true;
        }

        // Makes an empty database with the provider's catalog (ADOX) and runs the statements of
        // MessageStore.sql, shipped beside the program, in it.
        private bool createDataBase()
        {
            try
            {
                // The catalog is created late-bound through its ProgID. Create builds an empty
                // database for m_DataBase and returns an open ADO connection, which is closed
                // before OLE DB opens the file again.
                Type catalogType = Type.GetTypeFromProgID("ADOX.Catalog", true);
                object catalog = Activator.CreateInstance(catalogType);
                object connection = catalogType.InvokeMember("Create", BindingFlags.InvokeMethod, null, catalog, new object[] { m_DataBase });
                connection.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, connection, null);

                String schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MessageStore.sql"));
                using (OleDbConnection connectionEx = new OleDbConnection(m_DataBase))
                {
                    connectionEx.Open();
                    // Text from -- to the end of each line is dropped, then every semicolon ends a
                    // statement. Pieces left blank, such as whatever follows the last semicolon,
                    // are skipped. Any failure, including a missing script or a failing statement,
                    // makes the method return false.
                    foreach (String statement in Regex.Replace(schema, "--.*", "").Split(';'))
                    {
                        if (statement.Trim().Length > 0)
                            new OleDbCommand(statement, connectionEx).ExecuteNonQuery();
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private bool copyNewDataBase(String dbPath)
        {
            FileInfo fileInfo = new FileInfo(Environment.ExpandEnvironmentVariables(dbPath));
            try
            {

                DirectoryInfo info = fileInfo.Directory;
                if (!(info.Exists)) info.Create();
                // fileInfo.Name is the bare file name, so the source is resolved against the
                // current working directory. The copy overwrites any file at dbPath, the target
                // folder is created first when absent, and any exception yields false.
                File.Copy(fileInfo.Name, dbPath, true);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opening and closing a connection is the whole test. Only an OleDbException counts as a
        /// damaged database; other exceptions leave the method.
        /// </summary>
        private bool checkDataBaseIntegrity(String cnString)
        {
            try
            {
                using (OleDbConnection connectionEx = new OleDbConnection(cnString))
                {
                    connectionEx.Open();
                    connectionEx.Close();
                }
            }
            catch (OleDbException)
            {
                //for OleDB Exceptions
                return false;
            }
            return true;
        }


		#endregion End Of Constructors

        #region Interface Implementation

        public override void StartServices()
        { 
            try
            {
                Monitor.Enter(SHARED_ACCESS);
                // starting is checked and set under the lock, so only one starter thread is ever
                // launched however often this is called. started turns true later, on that thread.
                if (!starting)
                    {
                        Thread starter = new Thread(new ThreadStart(startHandlers));
                        starter.Start();
                        starting = true;
                    }
                
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);

            }

        }

        
        /// <summary>
        /// Runs on the starter thread. The nested finally blocks make each later start run even
        /// when an earlier one throws, and started is set in any case. An exception from a start is
        /// not caught here and leaves the thread after the remaining starts have run.
        /// </summary>
        private void startHandlers()
        {
            try
            {
                // start the scheduler
                m_scheduler.Start();
            }
            finally
            {
                try
                {
                    // Initialize events 
                    m_eventDispatcher.start();
                }
                finally
                {
                    try
                    {
                        // Initialize WrapperManager
                        m_WrapperMgr.start();

                    }
                    finally
                    {
                        started = true;
                    }
                }
            }
        }
        /// <summary>
        /// Hooked to Application.Exit in the constructor, so closing the application runs ShutDown.
        /// </summary>
        protected void ExitHandler(Object src, ExitEventArgs e)
        {
            ShutDown();
        }
        
        public void ShutDown()
        {
            try
            {
                Monitor.Enter(SHARED_ACCESS);
                // Handlers are stopped only after startHandlers has finished, in the order wrapper
                // manager, scheduler, dispatcher. An exception from any step is traced and
                // swallowed, but it also skips the steps after it, including closing the
                // connection.
                if (started)
                {
                    //stop wrapper manager
                    m_WrapperMgr.stop();

                    //stop the scheduler
                    m_scheduler.Stop();

                    //stop the event dispatcher
                    m_eventDispatcher.stop();
                }

                // Close all existing database connection
                CloseConnection();

            }
            catch (Exception exc)
            {
                WriteTrace(exc.ToString());
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
        }


        /// <summary>
        /// Sessions are stored without locking, and the Hashtable indexer replaces any entry with
        /// the same ID. The returned ID is the key every other client call passes back.
        /// </summary>
        public override String Connect()
        {
            // Create a New ClientSession Object
            ClientSession client = new ClientSession();
            
            // Add the Client to the Connected Clients List
            m_ConnectedClients[client.ClientID] = client;
            
            // Return the session id to the client
            return client.ClientID;
        }
       
        
        /// <summary>
        /// Hashtable.Remove ignores an unknown ID, so a second disconnect leaves the client table
        /// unchanged.
        /// </summary>
        public override void DisConnect(String ClientID)
        {
            // Unregister the client with the event dispatcher
            m_eventDispatcher.unregisterClientSession(ClientID);

            // Remove the Client from the Connected clients List
            m_ConnectedClients.Remove(ClientID);
        }

        /// <summary>
        /// The ID must come from Connect and still be connected; an unknown ID yields null from the
        /// table and the AddFilter call throws NullReferenceException. Each call adds one filter
        /// and callback pair and registers the session with the dispatcher again.
        /// </summary>
        public override void SubscribeForEvents(String ClientID, MessageFilter MsgFilter, MessageAlert CallBack)
        {

            //retrieve the client session information
            ClientSession csession = (ClientSession)m_ConnectedClients[ClientID];

            //populate the filter list and call back list of the client object
            csession.AddFilter(MsgFilter, CallBack);

            // Register the client for message alert based on the MessageFilter object
            m_eventDispatcher.registerClientSession(csession);

        }

        /// <summary>
        /// Fills ObsCol with every row of the filter's store that matches all filter properties,
        /// newest received first, with expired rows included. Rows are added as they are read, so a
        /// failure midway leaves the earlier ones in ObsCol before the ASReadException.
        /// </summary>
        public override void GetMessages(String ClientID, MessageObservableCollection ObsCol, MessageFilter MsgFilter)
        {
            WriteTrace("GetMessages is called");
            //Get the Messages based on the filter
            String query = "Select * from " + MessageUtil.GetMessageStoreTableName(MsgFilter.Store);

            // Pass down the in filter props to a String Array
            ArrayList FilterProps = MsgFilter.GetAllKeyNames();

            //Parametrized Query 
            try
            {
                // Monitor is reentrant, so PopulateMessage can take SHARED_ACCESS again on this
                // thread while the reader is open.
                Monitor.Enter(SHARED_ACCESS);

                //Add the Where Clause to the query if more than 0 Filter Criteria has been set
                if (FilterProps.Count != 0)
                {
                    query = query + " Where ";
                    for (int i = 0; i < FilterProps.Count; i++)
                    {
                        if (i != 0)
                        {
                            query = query + " AND ";
                        }
                        // Property names go into the SQL text and values become parameters. With
                        // the keys Sender and Priority, the clause reads Where Sender=? AND
                        // Priority=?.
                        query = query + " " + FilterProps[i] + "=?";
                    }


                }
                query = query + "  ORDER BY  " + Message.RECEIVEDON + " DESC ";

                //initialize the session
                OleDbCommand myCommand = new OleDbCommand(query, m_MessageListConnection);

                // Add all the message filter properties to the parametrized 
                // select statement.
                for (int i = 0; i < FilterProps.Count; i++)
                {
                    // OLE DB binds ? markers by position, not by name, so parameters are added in
                    // the same FilterProps order that built the WHERE clause.
                    myCommand.Parameters.AddWithValue(FilterProps[i].ToString(), MsgFilter.GetFilterMsgProperty(FilterProps[i].ToString()));
                }

                //execute the query; the reader is closed before the connection runs another command
                using (OleDbDataReader myReader = myCommand.ExecuteReader())
                {
                    //Populate the result of the query into the collection (observable collection)
                    if (myReader != null)
                    {
                        while (myReader.Read())
                        {
                            Message msg = PopulateMessage(ClientID, myReader);

                            ObsCol.Add(msg);
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                WriteTrace(exc.ToString());
                // Any error, including one from building the query or reading a row, is traced and
                // rethrown wrapped in ASReadException.
                throw new ASReadException(exc);
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
        }


        public override MessageCollectionView GetMessageCollectionView(string ClientID, MessageFilter MsgFilter)
        {
            MessageCollectionView msgCollView = null;
            // Blocks the caller until the starter thread sets started. StartServices launches that
            // thread only once, so repeat calls just wait, and their exceptions are ignored.
            while (started == false)
            {
                try
                {
                    StartServices();
                    Thread.Sleep(20);
                }
                catch (Exception)
                {
                }
            }
            try
            {
                Monitor.Enter(SHARED_ACCESS);
                bool ReturnAll = false;
                OleDbTransaction trans = null;


                // ReturnAll false limits the view to messages that have not yet expired.
                MessageList Msglist = GetMessages(ClientID, MsgFilter, ReturnAll, trans);
                msgCollView = new MessageCollectionViewImpl(ClientID, this, Msglist, MsgFilter);


            }

            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
            return msgCollView;

        }
        public override MessageList GetMessages(String ClientID, MessageFilter MsgFilter)
        {
            bool ReturnAll = true;
            OleDbTransaction trans = null;
            return GetMessages(ClientID, MsgFilter, ReturnAll, trans);
        }

        public override MessageList GetMessages(String ClientID, MessageFilter MsgFilter, bool ReturnAll)
        {
            OleDbTransaction trans = null;
            return GetMessages(ClientID, MsgFilter, ReturnAll, trans);
        }


        /// <summary>
        /// Shared by the public overloads and the write paths. transaction is null for plain reads
        /// and set when this runs inside a move or delete.
        /// </summary>
        private MessageList GetMessages(string ClientID, MessageFilter MsgFilter, bool ReturnAll, OleDbTransaction transaction)
        {
            //Get the Messages based on the filter
            String query = "Select * from " + MessageUtil.GetMessageStoreTableName(MsgFilter.Store);

            // Pass down the in filter props to a String Array
            ArrayList FilterProps = MsgFilter.GetAllKeyNames();

            MessageList Msglist = new MessageList();

            //Parametrized Query 
            try
            {
                Monitor.Enter(SHARED_ACCESS);

                //Add the Where Clause to the query if more than 0 Filter Criteria has been set
                if (FilterProps.Count != 0)
                {
                    query = query + " Where ";
                    for (int i = 0; i < FilterProps.Count; i++)
                    {
                        if (i != 0)
                        {
                            query = query + " AND ";
                        }
                        query = query + " " + FilterProps[i] + "=?";

                    }
                }
                if (!ReturnAll)
                {
                    if (FilterProps.Count == 0)
                        query += " Where ";
                    else
                        query += " AND ";

                    // The expiry test is written into the SQL as a #-delimited date literal in the
                    // en-US general pattern (month, day, year, then time), so the text does not
                    // depend on the machine's culture. With no filter keys it forms the whole
                    // WHERE clause; otherwise it is one more AND term.
                    query += "(((" + Message.EXPIRESON + ") > #" +
                        DateTime.Now.ToString(CultureInfo.CreateSpecificCulture("en-US").DateTimeFormat) + "#))";
                }
                    query = query + "  ORDER BY  " + Message.RECEIVEDON + " DESC ";

                //initialize the session
                OleDbCommand myCommand = new OleDbCommand(query, m_MessageListConnection);
                // A command on a connection with a pending transaction must carry that
                // transaction, or OLE DB refuses to run it.
                if (transaction != null)
                    myCommand.Transaction = transaction;
                // Add all the message filter properties to the parametrized 
                // select statement.
                for (int i = 0; i < FilterProps.Count; i++)
                {
                    myCommand.Parameters.AddWithValue(FilterProps[i].ToString(), MsgFilter.GetFilterMsgProperty(FilterProps[i].ToString()));
                }

                //execute the query; the reader is closed before the connection runs another command
                using (OleDbDataReader myReader = myCommand.ExecuteReader())
                {
                    //Populate the result of the query into the collection (observable collection)
                    if (myReader != null)
                    {
                        while (myReader.Read())
                        {
                            Message msg = PopulateMessage(ClientID, myReader);

                            Msglist.Add(msg);
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                WriteTrace(exc.ToString());
                throw new ASReadException(exc);
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }

            return Msglist;

        }

        public override void DeleteMessageBasedOnFilter(String ClientID, MessageFilter MsgFilter)
        {
            OleDbTransaction transaction = null;
            Enum_Store Store = MsgFilter.Store;

            try
            {
                Monitor.Enter(SHARED_ACCESS);
                // One transaction covers the read of the matching rows and their delete, so the
                // reported list and the deleted rows agree.
                transaction = m_MessageListConnection.BeginTransaction();

                MessageList selectedMsgList = DeleteMessageBasedOnFilter(ClientID, MsgFilter, transaction);
                // The scheduler notice and the event follow Commit. internal is the client ID the
                // expiry and alert members pass, so their changes do not notify the scheduler,
                // though dispatcher events are still queued for them.
                transaction.Commit();

                //Notify alertscheduler to acquire a fresh expiry and alert notification dates
                if (Store == Enum_Store.TODO_MESSAGE && String.Compare(ClientID, "internal", true) != 0)
                    m_scheduler.Notify();
                m_eventDispatcher.addEventInfo(new EventInfo(ClientID, selectedMsgList, EventType.MESSAGE_REMOVED, Store));
            }
            catch (Exception exc)
            {
                if (transaction != null)
                    transaction.Rollback();
                WriteTrace(exc.ToString());
                throw new ASUpdateException("error deleting a message", exc);
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
        }

        public override void DeleteSelectedMessages(String ClientID, MessageList MsgList, Enum_Store Store)
        {
            OleDbTransaction transaction = null;
            // An empty list returns before any lock, transaction or event.
            if (MsgList.Count == 0)
                return;
            try
            {
                Monitor.Enter(SHARED_ACCESS);
                transaction = m_MessageListConnection.BeginTransaction();

                // The event lists only the messages whose delete removed exactly one row, not
                // every message passed in.
                MessageList selectedMsgList = DeleteSelectedMessages(ClientID, MsgList, Store, transaction);

                transaction.Commit();

                //Notify alertscheduler to acquire a fresh expiry and alert notification dates
                if (Store == Enum_Store.TODO_MESSAGE && String.Compare(ClientID, "internal", true) != 0)
                    m_scheduler.Notify();
                m_eventDispatcher.addEventInfo(new EventInfo(ClientID, selectedMsgList, EventType.MESSAGE_REMOVED, Store));

            }
            catch (Exception exc)
            {
                if (transaction != null)
                    transaction.Rollback();
                WriteTrace(exc.ToString());
                throw new ASUpdateException("error deleting a message", exc);
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
        }


        public override void MoveMessageBasedOnFilter(String ClientID, Enum_Store ToStore, MessageFilter MsgFilter)
        {
            OleDbTransaction transaction = null;
            try
            {
                Monitor.Enter(SHARED_ACCESS);
                transaction = m_MessageListConnection.BeginTransaction();

                //Get the list of messages to be returned into a list
                //Obtain the values of all system fields
                bool returnAll = true;
                // Expired rows are included because the delete below uses the same filter without
                // an expiry test. The delete reads again and throws if its count differs from the
                // rows removed, which rolls the whole move back.
                MessageList selectedMsgList = GetMessages(ClientID, MsgFilter, returnAll, transaction);

                //Store the messages
                MessageList storedMsgList = StoreMessage(ClientID, selectedMsgList, ToStore, transaction);


                //Delete the original messages from their original location
                MessageList deletedMsgList = DeleteMessageBasedOnFilter(ClientID, MsgFilter, transaction);

                transaction.Commit();
                //Notify alertscheduler to acquire a fresh expiry and alert notification dates
                if (ToStore == Enum_Store.TODO_MESSAGE || MsgFilter.Store == Enum_Store.TODO_MESSAGE)
                    if (String.Compare(ClientID, "internal", true) != 0)
                        m_scheduler.Notify();
                // Two events follow: a stored event for the target store with the inserted copies,
                // then a removed event for the source store.
                m_eventDispatcher.addEventInfo(new EventInfo(ClientID, storedMsgList, EventType.MESSAGE_STORED, ToStore));
                m_eventDispatcher.addEventInfo(new EventInfo(ClientID, deletedMsgList, EventType.MESSAGE_REMOVED, MsgFilter.Store));

            }
            catch (Exception exc)
            {
                if (transaction != null)
                    transaction.Rollback();
                throw new ASUpdateException("unable to move messages based on filter", exc);
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
        }


        public override void MoveSelectedMessages(String ClientID, MessageList MsgList, Enum_Store FromStore, Enum_Store ToStore)
        {
            OleDbTransaction transaction = null;
            if (MsgList.Count == 0)
                return;
            try
            {
                Monitor.Enter(SHARED_ACCESS);
                transaction = m_MessageListConnection.BeginTransaction();

                // Insert comes before delete in one transaction. A failure in either rolls both
                // back, so both stores are left as they were.
                MessageList storedMsgList = StoreMessage(ClientID, MsgList, ToStore, transaction);
                MessageList deletedMsgList = DeleteSelectedMessages(ClientID, MsgList, FromStore, transaction);

                transaction.Commit();
                //Notify alertscheduler to acquire a fresh expiry and alert notification dates
                if (FromStore == Enum_Store.TODO_MESSAGE || ToStore == Enum_Store.TODO_MESSAGE)
                    if (String.Compare(ClientID, "internal", true) != 0)
                        m_scheduler.Notify();
                m_eventDispatcher.addEventInfo(new EventInfo(ClientID, storedMsgList, EventType.MESSAGE_STORED, ToStore));
                m_eventDispatcher.addEventInfo(new EventInfo(ClientID, deletedMsgList, EventType.MESSAGE_REMOVED, FromStore));

            }
            catch (Exception exc)
            {

                if (transaction != null)
                    transaction.Rollback();
                throw new ASUpdateException("unable to move selected messages", exc);
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
        }

        public override void StoreMessage(String ClientID, MessageList MsgList, Enum_Store Store)
        {
            OleDbTransaction transaction = null;
            if (MsgList.Count == 0)
                return;
            try
            {
                Monitor.Enter(SHARED_ACCESS);
                transaction = m_MessageListConnection.BeginTransaction();
                MessageList newMsgList = StoreMessage(ClientID, MsgList, Store, transaction);

                transaction.Commit();
                //Notify alertscheduler to acquire a fresh expiry and alert notification dates
                if (Store == Enum_Store.TODO_MESSAGE && String.Compare(ClientID, "internal", true) != 0)
                    m_scheduler.Notify();
                m_eventDispatcher.addEventInfo(new EventInfo(ClientID, newMsgList, EventType.MESSAGE_STORED, Store));

            }
            catch (Exception exc)
            {

                if (transaction != null)
                    transaction.Rollback();
                WriteTrace(exc.ToString());
                throw new ASUpdateException("error storing messages", exc);
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
        }

        public override void UpdateMessage(String ClientID, Message msg, Enum_Store Store)
        {
            try
            {
                Monitor.Enter(SHARED_ACCESS);

                // Runs outside any transaction; the update statement comes from MessageUtil for
                // the given store.
                String query = MessageUtil.GetMessageUpdateStmt(Store);

                OleDbCommand myCommand = new OleDbCommand(query, m_MessageListConnection);

                IEnumerator keyNames = Message.getPropertyNames();
                String propName;
                Object propValue;
                while (keyNames.MoveNext())
                {
                    propName = (String)keyNames.Current;
                    propValue = msg.getProperty(propName);
                    // Every property except ID is bound in getPropertyNames order, with ID added
                    // last. OLE DB binds by position, so the placeholders of GetMessageUpdateStmt
                    // have to follow that order and end with the ID condition.
                    if (!propName.Equals(Message.ID))
                    {
                        // DateTime values are passed as text formatted by the current culture, not
                        // as date parameters.
                        if (propValue is DateTime)
                            propValue = propValue.ToString();
                        myCommand.Parameters.AddWithValue(propName, propValue);

                    }
                }

                myCommand.Parameters.AddWithValue(Message.ID, msg.getProperty(Message.ID));

                //execute the update query
                int recordsAffected = myCommand.ExecuteNonQuery();

                //Notify only on an successful update
                if (recordsAffected == 1)
                {
                    // The notice and event follow only when exactly one row changed. An ID absent
                    // from the store updates nothing and raises no event, and no error is
                    // reported.
                    if (Store == Enum_Store.TODO_MESSAGE && String.Compare(ClientID, "internal", true) != 0)
                        m_scheduler.Notify();
                    MessageList updatedMsgList = new MessageList();
                    updatedMsgList.Add(msg);
                    m_eventDispatcher.addEventInfo(new EventInfo(ClientID, updatedMsgList, EventType.MESSAGE_UPDATED, Store));
                }

            }
            catch (Exception exc)
            {
                WriteTrace(exc.ToString());
                throw new ASUpdateException("error updating a message", exc);
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }


        }

        public override Object GetWrapperByFullName(String name)
        {
            return m_WrapperMgr.GetWrapperByFullName(name);
        }
        #endregion End Of Public Method Implementations

        #region Private Methods

        // Opens the database connection
        private bool OpenConnection()
        {
            try
            {
                // Only a Closed connection is opened; any other state is left as it is. The method
                // returns true or throws ASConnectionException, never false.
                if (m_MessageListConnection.State == ConnectionState.Closed)
                {
                    m_MessageListConnection.Open();
                }
            }
            catch (Exception exc)
            {
                WriteTrace(exc.ToString());
                throw new ASConnectionException(exc);
            }
            return true;
        }


        // Closes the Connection
        private void CloseConnection()
        {
            // The field is null when the constructor returned before creating the connection.
            if (m_MessageListConnection == null) return;

            try
            {
                if (m_MessageListConnection.State == ConnectionState.Open)
                {
                    m_MessageListConnection.Close();
                }

            }
            catch (Exception exc)
            {
                WriteTrace(exc.ToString());
            }
        }

        #region Message methods

        //Get the Specified Message from the Database
        private Message GetMessage(String ClientID, String MsgIdentifier, Enum_Store FromStore)
        {
            Message msg = null;

            // Design Choice forSelected store to select or not to select
            // Apparently similar messages can be in two different stores
            String query = "Select * from " + MessageUtil.GetMessageStoreTableName(FromStore) +
                                           "  Where " + Message.ID + "=?";

            //Parametrized Query 
            try
            {
                // Holds sharedaccess to the db while in the block
                Monitor.Enter(SHARED_ACCESS);

                OleDbCommand myCommand = new OleDbCommand(query, m_MessageListConnection);
                myCommand.Parameters.AddWithValue(Message.ID, (Object)MsgIdentifier ?? DBNull.Value);
                using (OleDbDataReader dataReader = myCommand.ExecuteReader())
                {
                    if (dataReader != null)
                    {
                        while (dataReader.Read())
                        {
                            msg = PopulateMessage(ClientID, dataReader);

                        }
                    }
                }

            }
            catch (Exception exc)
            {
                WriteTrace(exc.ToString());
                throw new ASReadException(exc);
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }

            return msg;
        }


        // Populates the Retrieved Message 
        private Message PopulateMessage(String ClientID, OleDbDataReader dr)
        {
            // Instance of a message retrieved from Server
            Message message = new Message();

            try
            {
                Monitor.Enter(SHARED_ACCESS);

                // Each message property is read as text from the column of the same name and
                // converted to the property's type. Enums go through Enum.Parse, which accepts
                // names and numeric text such as 3. Other types go through Convert.ChangeType with
                // the current culture.
                IEnumerator keyNames = Message.getPropertyNames();
                String propName;
                Type propType;
                Object propValue;
                Boolean resetHistory = false;

                while (keyNames.MoveNext())
                {
                    propName = (String)keyNames.Current;
                    propType = Message.getPropertyType(propName);
                    // A NULL column leaves the property at its default.
                    propValue = dr[propName] is DBNull ? null : dr[propName].ToString();
                    if (propValue != null)
                    {
                        if (!propType.BaseType.FullName.CompareTo("System.Enum").Equals(0))
                            message.setProperty(propName, Convert.ChangeType(propValue, propType), resetHistory);
                        else
                            message.setProperty(propName, Enum.Parse(propType, propValue.ToString()), resetHistory);
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure, such as a missing column or a bad conversion, is traced and
                // swallowed. Properties set before it stay and the rest keep their defaults, so
                // callers get a partly filled message rather than an exception.
                WriteTrace(exc.ToString());
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }

            return message;
        }

        //Delete all the messages based on the filter criteria
        private MessageList DeleteMessageBasedOnFilter(String ClientID, MessageFilter MsgFilter, OleDbTransaction transaction)
        {
            MessageList selectedMsgList = null;
            try
            {
                // Holds sharedaccess to the db while in the block
                Monitor.Enter(SHARED_ACCESS);

                Enum_Store Store = MsgFilter.Store;
                bool ReturnAll = true;
                // The rows are read first, expired ones included, so the caller can report exactly
                // what the delete removed.
                selectedMsgList = GetMessages(ClientID, MsgFilter, ReturnAll, transaction);


                // With no filter keys there is no WHERE clause, and the DELETE empties the whole
                // store.
                String query = "DELETE FROM  " + MessageUtil.GetMessageStoreTableName(Store);
                ArrayList FilterProps = MsgFilter.GetAllKeyNames();

                //Add the Where Clause to the query if more than 0 Filter Criteria has been set
                if (FilterProps.Count != 0)
                {
                    query = query + " Where ";
                    for (int i = 0; i < FilterProps.Count; i++)
                    {
                        if (i != 0)
                        {
                            query = query + " AND ";
                        }
                        query = query + " " + FilterProps[i] + "=?";

                    }
                }

                //initialize the session
                OleDbCommand myCommand = new OleDbCommand(query, m_MessageListConnection);
                myCommand.Transaction = transaction;

                // Add all the message filter properties to the parametrized 
                // select statement.
                for (int i = 0; i < FilterProps.Count; i++)
                {
                    myCommand.Parameters.AddWithValue(FilterProps[i].ToString(), MsgFilter.GetFilterMsgProperty(FilterProps[i].ToString()));
                }

                int recordsAffected = myCommand.ExecuteNonQuery();
                // A mismatch between rows read and rows deleted throws; the callers catch it and
                // roll back their transaction.
                if (selectedMsgList.Count != recordsAffected)
                    throw new Exception("Error deleting using filter: couldn't delete all the messages");
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
            return selectedMsgList;
        }

        //Delete the selected messages
        private MessageList DeleteSelectedMessages(String ClientID, MessageList MsgList, Enum_Store Store, OleDbTransaction transaction)
        {
            string st;
            String query = "DELETE FROM  " + MessageUtil.GetMessageStoreTableName((Enum_Store)Store) + "  WHERE ";

            String subQuery = "";
            Object idValue = null;
            MessageList returnedMsgList = new MessageList();

            try
            {
                Monitor.Enter(SHARED_ACCESS);

                if (MsgList.Count != 0)
                {
                    // Each message gets its own DELETE ... WHERE ID=? in the caller's transaction.
                    // A message joins the result only when exactly one row went, so IDs not
                    // present in the store drop out of the result without an error.
                    for (int i = 0; i < MsgList.Count; i++)
                    {
                        Message msg = (Message)MsgList[i];
                        if (msg.Id != null)
                        {
                            st = Message.ID + " =?";
                            subQuery = query + st;
                            idValue = msg.Id;
                        }

                        OleDbCommand myCommand = new OleDbCommand(subQuery, m_MessageListConnection);
                        myCommand.Transaction = transaction;
                        if (idValue != null)
                            myCommand.Parameters.AddWithValue(Message.ID, idValue);
                        int recordsAffected = myCommand.ExecuteNonQuery();
                        if (recordsAffected == 1)
                            returnedMsgList.Add(msg);

                    }
                }
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }

            return returnedMsgList;

        }


        // Store the message into the specified storage location
        private MessageList StoreMessage(String ClientID, MessageList MsgList, Enum_Store Store, OleDbTransaction transaction)
        {
            MessageList storedMsgList = null;
            try
            {
                Monitor.Enter(SHARED_ACCESS);

                storedMsgList = new MessageList();

                if (MsgList.Count != 0)
                {
                    //Parametrized Query 
                    String query = MessageUtil.GetMessageInsertStmt(Store);

                    Message storedMsg = null;
                    foreach (Message msg in MsgList)
                    {
                        // Each message gets a fresh command in the caller's transaction.
                        // Parameters follow getPropertyNames order with ID included, so the insert
                        // statement's placeholders have to use that same order.
                        OleDbCommand myCommand = new OleDbCommand(query, m_MessageListConnection);
                        myCommand.Transaction = transaction;
                        storedMsg = new Message();
                        IEnumerator keyNames = Message.getPropertyNames();
                        String propName;
                        Object propValue;
                        while (keyNames.MoveNext())
                        {
                            propName = (String)keyNames.Current;
                            propValue = msg.getProperty(propName);
                            // The returned list holds new Message objects filled from the same
                            // property values, not the objects that were passed in.
                            storedMsg.setProperty(propName, propValue, false);
                            // DateTime values are bound as current-culture text, as in
                            // UpdateMessage.
                            if (propValue is DateTime)
                                propValue = propValue.ToString();
                            myCommand.Parameters.AddWithValue(propName, propValue);

                        }
                        // Rows affected are not checked; only an exception from the insert stops
                        // the loop and reaches the caller's rollback.
                        myCommand.ExecuteNonQuery();

                        storedMsgList.Add(storedMsg);
                    }
                }
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
            return storedMsgList;
        }

        private void DeleteExpiredMessages(String ClientId)
        {
            // Expired means EXPIRESON at or before now, the complement of the ReturnAll false test
            // in GetMessages. The table name is written here directly rather than taken from
            // MessageUtil.
            String query = "SELECT * FROM ToDoMessages" +
                                        " WHERE (((" + Message.EXPIRESON + ") <= #" + DateTime.Now.ToString(CultureInfo.CreateSpecificCulture("en-US").DateTimeFormat) + "#))";

            try
            {
                Monitor.Enter(this);

                OleDbCommand myCommand = new OleDbCommand(query, m_MessageListConnection);
                MessageList msgList = new MessageList();
                // the reader is closed before the delete runs on the same connection
                using (OleDbDataReader myReader = myCommand.ExecuteReader())
                {
                    while (myReader.Read())
                    {
                        Message expiredMsg = PopulateMessage(ClientId, myReader);
                        msgList.Add(expiredMsg);


                    }
                }
                // The public DeleteSelectedMessages opens its own transaction and, with the
                // internal client ID, queues a removed event without notifying the scheduler.
                if (msgList.Count > 0)
                    DeleteSelectedMessages(ClientId, msgList, Enum_Store.TODO_MESSAGE);

            }
            catch (Exception exc)
            {
                throw new ASUpdateException("error deleting expired messages", exc);
            }
            finally
            {
                Monitor.Exit(this);
            }
            return;

        }
        #endregion End Of Message Methods

         #endregion end private methods
        #region Helper functions

        /// <summary>
        /// Passed to the scheduler and dispatcher as their error callback. sender is dropped, and
        /// the exception goes to the InternalError subscribers, or nowhere when there are none.
        /// </summary>
        private void ErrorHandler(Object sender, Exception e)
        {
            if (InternalErrorHandler != null)
                InternalErrorHandler(e);
        }
        #endregion

        #region Local Trace

        private void WriteTrace(string msg)
        {
            if (m_tSwitch == null)
            {
                m_tSwitch = new TraceSwitch(SWITCH_NAME, SWITCH_NAME);
            }


            // Any level other than Off writes the message, and each write is flushed at once.
            if (!m_tSwitch.Level.Equals(TraceLevel.Off))
            {
                Trace.WriteLine(msg);
                Trace.Flush();
            }
        }
        #endregion
        #region INFRAFUNCTIONS

        // gets a lock on the shared data
        public void Lock()
        {
            // Exposes the same monitor the database methods use. Each Lock must be matched by
            // UnLock on the same thread, since Monitor.Exit from a thread that does not own the
            // lock throws.
            Monitor.Enter(SHARED_ACCESS);
        }
        
        // unlocks the shared data
        public void UnLock()
        {
            Monitor.Exit(SHARED_ACCESS);
        }

        public void DeleteExpiredMessages()
        {
            DeleteExpiredMessages("internal");
        }

        /// <summary>
        /// Due alerts are to-do messages with alerts left and a NEXTALERTTIME at or before now,
        /// where now is passed as current-culture text.
        /// </summary>
        public void UpdateAlertProperties()
        {
            string qry, clientID; Enum_Store toStore; 
            Message msg;

            clientID = "internal";
            toStore = Enum_Store.TODO_MESSAGE;


            StringBuilder query = new StringBuilder();

            query.Append("SELECT * FROM ").Append(MessageUtil.GetMessageStoreTableName(Enum_Store.TODO_MESSAGE));
            query.Append(" WHERE ").Append(Message.REMAININGALERTS).Append(">0 AND ");
            query.Append(Message.NEXTALERTTIME).Append(" <= ?");

            qry = query.ToString();

            try
            {
                Monitor.Enter(SHARED_ACCESS);

                OleDbCommand myCommand = new OleDbCommand(qry, m_MessageListConnection);
                myCommand.Parameters.AddWithValue(Message.NEXTALERTTIME, DateTime.Now.ToString());
                MessageList dueList = new MessageList();
                // the due alerts are read first; the updates run once the reader is closed
                using (OleDbDataReader myReader = myCommand.ExecuteReader())
                {
                    if (myReader != null)
                    {
                        while (myReader.Read())
                        {
                            msg = PopulateMessage(clientID, myReader);
                            msg.Alert = true;
                            // The next time advances from the old scheduled time, not from now.
                            // NextAlertTime 9:00, AlertFrequency 15 and RemaingAlerts 3 become
                            // 9:15 and 2; if it is already 10:00, the message is still due and is
                            // picked up again on a later call.
                            msg.NextAlertTime = msg.NextAlertTime.AddMinutes(msg.AlertFrequency);
                            msg.RemaingAlerts = msg.RemaingAlerts - 1;

                            dueList.Add(msg);
                        }
                    }
                }
                // Each change goes through UpdateMessage as internal, so a MESSAGE_UPDATED event
                // is queued but the scheduler is not notified. UpdateMessage takes SHARED_ACCESS
                // again on this thread, which the reentrant monitor allows.
                foreach (Message due in dueList)
                {
                    this.UpdateMessage(clientID, due, toStore);
                }
            }
            catch (Exception excp)
            {
                throw new ASUpdateException("unable to update alert properties", excp);
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
        }

        public DateTime GetMinExpireOnDate()
        {
            String qry;
            DateTime returnDate;

            qry = "SELECT MIN(" + Message.EXPIRESON + ") FROM " + MessageUtil.GetMessageStoreTableName(Enum_Store.TODO_MESSAGE);

            try
            {
                Monitor.Enter(this);

                OleDbCommand myCommand = new OleDbCommand(qry, m_MessageListConnection);
                Object obj = myCommand.ExecuteScalar();
                // MIN over an empty to-do store is NULL, which is returned as DateTime.MaxValue so
                // callers see no pending expiry. Otherwise the value is parsed back from text with
                // the current culture.
                if(System.Convert.IsDBNull(obj))
                    returnDate = DateTime.MaxValue;
                else
                    returnDate = DateTime.Parse(obj.ToString());
            }
            catch (Exception excp)
            {
                throw new ASReadException("unable to get min. expiry date", excp);
            }
            finally
            {
                Monitor.Exit(this);
            }
            return returnDate;
        }

        public DateTime GetMinNextAlertDate()
        {
            String qry;
            DateTime returnDate;

            // Only messages with alerts left count. When there are none, the result is
            // DateTime.MaxValue, as in GetMinExpireOnDate.
            qry = "SELECT MIN(" + Message.NEXTALERTTIME + ") FROM " + MessageUtil.GetMessageStoreTableName(Enum_Store.TODO_MESSAGE) +
                    " WHERE " + Message.REMAININGALERTS + ">0";

            try
            {
                Monitor.Enter(this);

                OleDbCommand myCommand = new OleDbCommand(qry, m_MessageListConnection);
                Object obj = myCommand.ExecuteScalar();
                if (Convert.IsDBNull(obj))
                    returnDate = DateTime.MaxValue;
                else
                    returnDate = DateTime.Parse(obj.ToString());

            }
            catch (Exception excp)
            {
                throw new ASReadException("unable to get min. next alert date", excp);
            }
            finally
            {
                Monitor.Exit(this);
            }
            return returnDate;
        }
        #endregion
    }
}
