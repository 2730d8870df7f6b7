using System;
using System.Collections.Generic;
using DorreVan.Common.Messaging.Messages;
using DorreVan.Common.Messaging.Interface;
using System.IO;
using System.Diagnostics;
using RulesEngineLib;
using DorreVan.Common.Utility;
using Microsoft.Win32;
using System.Threading;
using DorreVan.Common.ActionHandler;
using IXVEVO.DALRITO.DorreVan.Utility;

/// <summary>
/// Interacts with HPSU to download needed patches 
/// </summary>
namespace DorreVan.Common.Messaging.Clients
{
    public class HPSUWrapper:ActionHandlerBase,IMessagingClient
    {
        public static readonly string AppID = "HPSU";
        public static readonly string ACTION_TYPE = "HPSUCMD";

        private IMessagingServer sender;
        private string clientId;
        private FileSystemWatcher m_Watch; 
        private MessageAlert m_CallBack;
        private string m_Path;
        private string m_ContentsFile;
        private string SHARED_LOCK = "DKDKD";

        public HPSUWrapper()
        {

        }

        private RegistryKey GetHpsuRegistryKey()
        {
            RegistryKey hpsuKey = null;

            string psPath = @"SOFTWARE\MellaDor\IXVEVO Software Update";

            //The following check is required to make sure that we get to the HPSU reg setting and not some other virtual reg setting.
            if (EnhancedRegistry.Is64bitOS)
            {
                hpsuKey = EnhancedRegistry.Met_Wow64_GetRegKey(@"HKEY_LOCAL_MACHINE\" + psPath, true);
            }

            if (hpsuKey == null)
            {
                //IF we could not get the reg key, then try to get the reg setting using normal api
                hpsuKey = Registry.LocalMachine.OpenSubKey(psPath, true); 
            }

            return hpsuKey;
        }

        #region IMessagingClient methods
        ///<summary>
        ///Register as action handler for HPSU requests
        ///Tell server to connect
        ///</summary>
        public void start(IMessagingServer sender)
        {
            ActionManager.RegisterActionHandler(ActionType, this);
            this.sender = sender;
            clientId = sender.Connect();

            try
            {
                SetupHpsuAdvisorStartup();
            }
            catch (Exception)
            {
                
                
            }finally{
                m_Watch=null;
            }

            m_ContentsFile = "Contents.dat";
            if (this.m_Path != null && File.Exists(Path.Combine(m_Path,m_ContentsFile)))
            {
                m_CallBack = new MessageAlert(m_AlertService_MessageEvent);
                m_Watch = new FileSystemWatcher();
                m_Watch.Path = m_Path;

                /* Notify us about file changes only */
                m_Watch.NotifyFilter = NotifyFilters.LastWrite;
                
                /* Only watch Contents.dat*/
                m_Watch.Filter = m_ContentsFile;

                /* Add event handlers. */
                m_Watch.Changed += new FileSystemEventHandler(OnFileChanged);
                m_Watch.Created += new FileSystemEventHandler(OnFileChanged);
                m_Watch.Deleted += new FileSystemEventHandler(OnFileChanged);

                /* Begin watching. */
                m_Watch.EnableRaisingEvents = true;

                //force contents file to be read in case we missed an event
                OnFileChanged(null, new FileSystemEventArgs(WatcherChangeTypes.Changed, m_Path, m_ContentsFile));
            }
        }

        //Set HPSU registry keys so that HPSU goes into SUIL Mode. Also set HPSU's installation path
        private void SetupHpsuAdvisorStartup()
        {

            try
            {

                RegistryKey hpsuKey = GetHpsuRegistryKey();
                if (hpsuKey != null)
                {
                    m_Path = (String)hpsuKey.GetValue("Run");
                    hpsuKey.SetValue("SuppressNotify", 1);
                    hpsuKey.SetValue("notify", 2);
                }
            }
            catch
            {
                //Can't do much anyway

            }

        }

        //Set HPSU registry keys back to original settings. This is to be called on exit
        private void SetupHpsuAdvisorShutdown()
        {

            try
            {

                RegistryKey hpsuKey = GetHpsuRegistryKey(); 
                if (hpsuKey != null)
                {
                    m_Path = (String)hpsuKey.GetValue("Run");
                    hpsuKey.SetValue("SuppressNotify", 0);
                    hpsuKey.SetValue("notify", 0);
                }
            }
            catch
            {
                //Can't do much anyway

            }

        }

        ///<summary>
        ///Stop sync
        ///</summary>
        public void stop()
        {
            try
            {
                SetupHpsuAdvisorShutdown();
            }
            catch (Exception)
            {


            }
            finally
            {
                // the watcher stops raising events once it is released
                if (m_Watch != null)
                    m_Watch.Dispose();
                m_Watch = null;
            }

            //Need to set these back even if ChangeRegistrySettings fails
            try
            {

                RegistryKey hpsuKey = GetHpsuRegistryKey();
                if (hpsuKey != null)
                {
                    hpsuKey.SetValue("SuppressNotify", 0);
                    hpsuKey.SetValue("notify", 0);
                }
            }
            catch
            {
                //Can't do much anyway

            }
        }
        #endregion



        public override string ActionType
        {
            get
            {
                return HPSUWrapper.ACTION_TYPE;
            }
        }

        #region ActionHandlerBase Members

        ///<summary>
        ///Create content.dat file
        ///Download the new packages
        ///Launch HPSU to install it
        ///Assume that object being passed in is a string or list of strings
        ///</summary>
        public void CreateHpsuUpdateFile(Object Param)
        {
            List<string> packageIDs;
            if (Param.GetType().Equals(typeof(string)))
            {
                packageIDs = new List<string>();
                packageIDs.Add((String)Param);
            }
            else
            {
                packageIDs = (List<string>)Param;
            }
            ContentCollection col = ReadHPSUMsg();
            string delClsIDs = "";
            int delCnt=0;
            for(int i =1; i <= col.Count; i++)
            {
                bool found=false;
                for (int j=0; j<packageIDs.Count;j++)
                {
                    RulesEngineLib.Content co = (RulesEngineLib.Content) col[i];
                    if(co.PackageID.Equals(packageIDs[j]))
                    {
                        found=true;
                    }          
                }
                if(!found)
                {
                    RulesEngineLib.Content con = (RulesEngineLib.Content)col[i];
                    delClsIDs +=con.PackageID;
                    delCnt++;
                }
            }
                

            if (!(File.Exists(Path.Combine(m_Path, "Updates.dat"))))
            {
                //Launch HPWUCli so that the updates.dat file gets created
                UniversalLauncher.Instance.Launch(new[] { Path.Combine(m_Path, "HPWUCli.exe"), "/popup" }, true, -1);
            }
            int exitCode = 1;

            if (delCnt != 0)
            {

                Process proc = new Process();

                proc.StartInfo.FileName = "hpsudelpacks.exe";
                proc.StartInfo.Arguments = delCnt + " " +delClsIDs;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                /* Start the process */
                proc.Start();

                /* Wait for the package removal to finish. */
                proc.WaitForExit();

                exitCode = proc.ExitCode;
            }
            
            //Launch HPWUCli to download the packages, then synch messages right away
            if(exitCode==1)
                {
                    UniversalLauncher.Instance.Launch(new[] { Path.Combine(m_Path, "HPWUCli.exe"), "/download" }, true, -1);
                    SynchMessages();
                    OnFileChanged(null, new FileSystemEventArgs(WatcherChangeTypes.Changed, m_Path, m_ContentsFile));
                }
            
        }

        #region ActionHandlerBase Members

        /// <summary>
        /// Synch with all parties before doing anything in the queue
        /// </summary>
        /// <param name="parameter"></param>
        public override void Execute(object parameter)
        {
            lock (SHARED_LOCK)
            {

                CreateHpsuUpdateFile(parameter);
            }//lock


        }//Execute

        #endregion

        #endregion

        private void m_AlertService_MessageEvent(EventType Event, MessageList msg)
        {

        }

        ///<summary>
        ///Read Contents file and create collection
        ///</summary>
        private ContentCollection ReadHPSUMsg()
        {
            
            ContentCollection collection = new ContentCollectionClass();

            string full=Path.Combine(m_Path,m_ContentsFile);
            if(File.Exists(full))
            {

                bool bWriteCompleted = false;
                try
                {
                    while (!bWriteCompleted)
                    {
                        try
                        {
                            collection.LoadFromFile(full, 1);
                            bWriteCompleted = true;
                            break;
                        }
                        catch (FileLoadException)
                        {
                           //do nothing, just wait for HPSU to go away
                        }
                        Thread.Sleep(500);
                    }
                }catch (FileNotFoundException)
                {
                    //do nothing, just move on
                }
            }

            return collection;
        }

        ///<summary>
        ///Synch list of messages in HPSUAdvisor cache with the list of messages in HPSU contents
        ///</summary>
        private void SynchMessages()
        {

            MessageFilter filter = new MessageFilter("Test");
            filter.SetFilterMsgProperty(Message.APPID, AppID);
            filter.Store = Enum_Store.Alert;
            MessageList lst = sender.GetMessages(clientId, filter);
            ContentCollection col = ReadHPSUMsg();
            MessageList msgList= ConstructMessage(col);
            MessageList msgListnew = new MessageList();
            for(int i =0; i< msgList.Count; i++)
            {
                if(!lst.Contains(msgList[i]))
                {
                    lst.Add(msgList[i]);
                    msgListnew.Add(msgList[i]);
                }
            }
            sender.StoreMessage(clientId, msgListnew, Enum_Store.Alert);
            msgListnew.Clear();

            msgListnew = new MessageList();
 
            for (int i = 0; i < lst.Count; i++)
            {
                if(!msgList.Contains(lst[i]))
                {
                    //no way to just send list of IDs with this interface
                    msgListnew.Add(lst[i]);

                }
            }

            sender.DeleteSelectedMessages(clientId, msgListnew, Enum_Store.Alert);
            
        }

        private MessageList ConstructMessage(ContentCollection Collection)
        {
            MessageList hpsuMessages = new MessageList();

            for (int i = 1; i <= Collection.Count; i++)
            {
                RulesEngineLib.Content con=(RulesEngineLib.Content)Collection[i];
                Message m = new Message();
                m.ActionParameterList = con.PackageID;
                m.ActionType = ActionType;
                m.AppID = AppID;
                m.AppMsgID = con.PackageID;
                m.Id = "HPSU:" + con.ID;
                m.ReceivedOn = DateTime.Now;
                m.ExpiresOn = DateTime.MaxValue;
                m.ElevateSvrOn = DateTime.MinValue;
                m.BatchUpdateble = eBatchUpdateble.None;
                m.State = eState.Pending;
                m.Description = con.Description.Replace("<html>","").Replace("</html>","").Replace("<HTML>","").Replace("</HTML>","");
                m.DescriptionDisplayType = eDescriptionDisplayType.PlainText;
                m.Title = con.Title.Replace("<html>", "").Replace("</html>", "").Replace("<HTML>", "").Replace("</HTML>", "");
                m.Severity = eSeverity.Minor;
                m.Alert = true;
                hpsuMessages.Add(m);
            }
            return hpsuMessages;
        }

        ///<summary>
        ///Watchdog handler
        ///Called when HPSU contents file has changed
        ///</summary>
        private void OnFileChanged(Object source, FileSystemEventArgs e)
        {
            lock (SHARED_LOCK)
            {

                SynchMessages();
            }//lock
        }
    }
}
