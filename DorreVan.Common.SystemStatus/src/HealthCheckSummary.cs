/*
 * Tracks system health as reported by the installed health-check tool and exposes it as bindable
 * properties for a GUI. The constructor finds the tool in the registry and arms a one-shot timer.
 * Each timer pass connects to the alert service once and reads the tool's status through
 * ActiveSupportLibrary. It maps that status to a HealthStatus and a ModifierState, requests a scan
 * when results are missing or invalid, and mirrors the scan findings into the message store. After
 * every pass the default action is taken from the content category matching the status, and the
 * timer is re-armed with the refresh delay. SetMode switches the timer on and off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;
using DorreVan.Common.ActionHandler;
using HP.ActiveSupportLibrary;
using System.Timers;
using DorreVan.Common.Content;
using DorreVan.Common.SystemStatus.Properties;
using System.Collections;
using DorreVan.Common.Messaging.Interface;
using DorreVan.Common.Messaging.Messages;
using DorreVan.Common.Messaging.Server;

namespace DorreVan.Common.SystemStatus
{
	/// <summary>
	/// This class represents the overall status of the system in relation to the Health Check utility.
	/// It provides updated status information, the Health Check scan date, and the results of that scan.
	/// </summary>
	public class HealthCheckSummary: INotifyPropertyChanged, IPerfMonitor
	{
		/// <summary>
		/// Represents possible states of the Health Check summary
		/// </summary>
		public enum HealthStatus
		{
			NOT_INSTALLED,
			UNKNOWN,
			OK,
			WARN,
			CRITICAL
		}

		/// <summary>
		/// This is the implmentation of the INotifyPropertyChanged interface
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		// Backing variables for the properties of this class
		private HealthStatus status;
		private DateTime lastScanDate;
		private ObservableCollection<HealthCheckProblem> detectedProblems;
		private IActionHandler launchScan;
		private IActionHandler launchDetailUI;
		private IActionHandler installHealthCheck;
		private ModifierState modifierState = ModifierState.Unknown;
		private ActionBundle defaultAction;
		private bool readyToBind;

		/// <summary>
		/// Configuration of the health monitor
		/// </summary>
		private HealthMonitorConfig cfg;
		private CategoryCollection content;
		private System.Timers.Timer timerRefresh;
		private string executable;
		private IMessagingServer msgServer;
		private string msgClientId;
		private bool firstLaunch = true;
		private MonitoringMode mode;

		/// <summary>
		/// C'tor, initializes to default values and starts the refresh timer
		/// </summary>
		public HealthCheckSummary()
		{
			// Writes the status field directly rather than through the Status setter, so no
			// PropertyChanged fires here and ModifierState stays Unknown until a pass changes
			// Status.
			CheckForHealthCheck();

			// No scanning until the user is interested
			ReadyToBind = false;
			cfg = HealthMonitorConfig.Default;

			// set up a timer to refresh the data
			timerRefresh = new System.Timers.Timer();
			timerRefresh.Elapsed += new ElapsedEventHandler(HealthCheckHandler);
			timerRefresh.Interval = cfg.InitialRefreshDelay;
			// AutoReset false makes the timer fire once; the handler re-arms it itself at the end
			// of each pass.
			timerRefresh.AutoReset = false;
			// The first pass runs after InitialRefreshDelay; Elapsed is raised on a thread-pool
			// thread, so every PropertyChanged from a pass arrives off the UI thread.
			timerRefresh.Enabled = true;

			msgServer = null;
		}

		private bool CheckForHealthCheck()
		{
			// The native key is checked before the WOW6432Node key, so when both carry a Version
			// value the native HPHC path wins. With neither, status becomes NOT_INSTALLED and
			// executable holds whatever the native key gives, which is empty when the key or value
			// is absent.
			if (IsHealthCheck32Installed())
			{
				executable = HealthCheck32Path();
				status = HealthStatus.UNKNOWN;
				return true;
			}

			if (IsHealthCheck64Installed())
			{
				executable = HealthCheck64Path();
				status = HealthStatus.UNKNOWN;
				return true;
			}

			executable = HealthCheck32Path();
			status = HealthStatus.NOT_INSTALLED;
			return false;
		}

		private bool IsHealthCheckInstalled()
		{
			if (IsHealthCheck32Installed())
			{
				return true;
			}

			if (IsHealthCheck64Installed())
			{
				return true;
			}

			return false;
		}

		private bool IsHealthCheck32Installed()
		{
			bool installed = false;

			// The tool counts as installed only when this key exists and carries a Version value;
			// the content of that value is not checked.
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MellaDor\HPActiveSupport");

			if (key != null && null != key.GetValue("Version"))
			{
				installed = true;
			}

			return installed;
		}

		private bool IsHealthCheck64Installed()
		{
			bool installed = false;

			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\MellaDor\HPActiveSupport");

			if (key != null && null != key.GetValue("Version"))
			{
				installed = true;
			}

			return installed;
		}

		private string HealthCheck32Path()
		{
			string ret = string.Empty;

			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MellaDor\HPActiveSupport");

			if (key != null)
			{
				// Returns the HPHC value as text, or an empty string when the key or the value is
				// missing, which later keeps SyncHCMessages from being called.
				object val = key.GetValue("HPHC");
				if (val != null)
				{
					ret = val.ToString();
				}
			}

			return ret;
		}

		private string HealthCheck64Path()
		{
			string ret = string.Empty;

			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\MellaDor\HPActiveSupport");

			if (key != null)
			{
				object val = key.GetValue("HPHC");
				if (val != null)
				{
					ret = val.ToString();
				}
			}

			return ret;
		}
		/// <summary>
		/// Notifies all the observers of the PropertyChanged event
		/// </summary>
		/// <param name="name">Name of the property that changed</param>
		private void NotifyPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Overall status of the system, this property is not binable
		/// </summary>
		public HealthStatus Status 
		{
			get
			{
				return status;
			}
			protected set
			{
				if (status != value)
				{
					status = value;

					// NOT_INSTALLED, UNKNOWN and WARN all map to Concerned, OK maps to Happy, and
					// CRITICAL or any other value maps to Mad; ModifierState raises its own event
					// before Status does.
					switch (status)
					{
					case HealthStatus.NOT_INSTALLED:
						ModifierState = ModifierState.Concerned;
						break;
					case HealthStatus.UNKNOWN:
						ModifierState = ModifierState.Concerned;
						break;
					case HealthStatus.OK:
						ModifierState = ModifierState.Happy;
						break;
					case HealthStatus.WARN:
						ModifierState = ModifierState.Concerned;
						break;
					case HealthStatus.CRITICAL:
						ModifierState = ModifierState.Mad;
						break;
					default:
						ModifierState = ModifierState.Mad;
						break;
					}
					NotifyPropertyChanged("Status");
				}
			}
		}

		/// <summary>
		/// Date in which the system has been scanned by Health Check.
		/// </summary>
		public DateTime LastScanDate 
		{ 
			get
			{
				return lastScanDate;
			}
			protected set
			{
				if (lastScanDate != value)
				{
					lastScanDate = value;
					NotifyPropertyChanged("LastScanDate");
				}
			}
		}

		/// <summary>
		/// Collection of problems detected by a health check scan
		/// </summary>
		public ObservableCollection<HealthCheckProblem> DetectedProblems 
		{ 
			get
			{
				return detectedProblems;
			}
			protected set
			{
				if (detectedProblems != value)
				{
					detectedProblems = value;
					NotifyPropertyChanged("DetectedProblems");
				}
			}
		}

		/// <summary>
		/// Action to start a scan
		/// </summary>
		public IActionHandler LaunchScan
		{
			get
			{
				return launchScan;
			}
			set
			{
				if (launchScan != value)
				{
					launchScan = value;
					NotifyPropertyChanged("LaunchScan");
				}
			}
		}

		/// <summary>
		/// Action to launch Health Check
		/// </summary>
		public IActionHandler LaunchDetailUI
		{
			get
			{
				return launchDetailUI;
			}
			set
			{
				if (launchDetailUI != value)
				{
					launchDetailUI = value;
					NotifyPropertyChanged("LaunchDetailUI");
				}
			}
		}

		/// <summary>
		/// Installs Health Check
		/// </summary>
		public IActionHandler InstallHealthCheck
		{
			get
			{
				return installHealthCheck;
			}
			set
			{
				if (installHealthCheck != value)
				{
					installHealthCheck = value;
					NotifyPropertyChanged("InstallHealthCheck");
				}
			}
		}

		/// <summary>
		/// Modifier state that reflects the current health status
		/// </summary>
		public ModifierState ModifierState
		{
			get
			{
				return modifierState;
			}
			set
			{
				if (modifierState != value)
				{
					modifierState = value;
					NotifyPropertyChanged("ModifierState");
				}
			}
		}

		/// <summary>
		/// This is an alias to the important ActionBundle in the content privided,
		/// retained so that it does not necessaryly be part of that content
		/// </summary>
		public ActionBundle DefaultAction
		{
			get
			{
				return defaultAction;
			}
			set
			{
				if (defaultAction != value)
				{
					defaultAction = value;
					NotifyPropertyChanged("DefaultAction");
				}
			}
		}


		/// <summary>
		/// Determines when all the child properties of this class has been initialized witch mean
		/// that it is ready to bind data to its GUI (WPF). Please note that once this property becomes
		/// true (ie: once all the children properties has been initialized) it will never go back to false.
		/// Hence the WPF GUI will not need to toggle its visibility, but just set it to true.
		/// </summary>
		public bool ReadyToBind 
		{ 
			get
			{
				return readyToBind;
			}
			set
			{
				if (readyToBind != value)
				{
					readyToBind = value;
					NotifyPropertyChanged("ReadyToBind");
				}
			}
		}

		/// <summary>
		/// Timer handler that refreshes the Health Check status
		/// </summary>
		private void HealthCheckHandler(object src, ElapsedEventArgs e)
		{
			// This return happens before the try block, so the finally block is skipped and the
			// timer stays stopped until SetMode enables it again.
			if (mode == MonitoringMode.Off)
			{
				return;
			}

			try
			{
				try
				{
					// The alert-service connection is made once, on the first pass that reaches
					// here and connects, and its client id is reused by every later sync.
					if (msgServer == null || msgClientId == null)
					{
						msgServer = AlertServiceManager.GetAlertService();
						msgClientId = msgServer.Connect();
					}

					ReadASLStatus();
				}
				catch
				{
					// Any exception from connecting, reading the library or syncing messages is
					// reported as NOT_INSTALLED, and the finally block still runs.
					Status = HealthStatus.NOT_INSTALLED;
				}
			}
			finally
			{
				// Set the DefaultAction to be the first one of the first category
				DefaultAction = GetAssociatedContent().Contents[0].Actions[0];

				// Make sure it will be displayed - the GUI (WPF) will use this property to toggle it's
				// visibility from hidden to shown.
				ReadyToBind = true;

				// Re-fresh after the configured delay if this is a background check and not just first run
				if (src != null)
				{
					// A timer callback always passes the timer as src, so a direct call with a
					// null src refreshes once without re-arming; later passes wait RefreshDelay
					// instead of InitialRefreshDelay.
					timerRefresh.Interval = this.cfg.RefreshDelay;
					timerRefresh.Start();
				}

				// Only reset first launch after exception and first try, not with every call
				firstLaunch = false;
			}
		}

		/// <summary>
		/// If not already running, spawn HPHC to perform a scan
		/// </summary>
		/// <param name="objASL"></param>
		/// <returns></returns>
		private bool spawnHPHC(ActiveSupportLibrary objASL)
		{
			// Returns true only when a scan was requested; a null library object or a scan that is
			// already running yields false and requests nothing.
			if (objASL == null)
			{
				return false;
			}

			if (objASL.isHCRunning())
			{
				return false;
			}

			objASL.runHealthCheckScan(CultureInfo.CurrentUICulture.Name);
			return true;
		}

		/// <summary>
		/// Populated environmental values into the object
		/// </summary>
		private void ReadASLStatus()
		{
			// Each early return leaves the message store untouched: a missing install gives
			// NOT_INSTALLED, and a stopped library service gives UNKNOWN.
			if (!IsHealthCheckInstalled())
			{
				this.Status = HealthStatus.NOT_INSTALLED;
				return;
			}

			ActiveSupportLibrary objASL = new ActiveSupportLibrary();

			if (!objASL.isASLServiceStarted())
			{
				this.Status = HealthStatus.UNKNOWN;
				return;
			}

			// Check to see if no scans have occurred
			// and launch it if not, as long as HPHC path was not invalid
			string scanDate = objASL.getHCScanDate();
			DateTime scanned;
			if (DateTime.TryParse(scanDate, out scanned))
			{
				LastScanDate = scanned;
			}

			// An empty scan date means no scan has run; a scan is only requested from the second
			// pass on, because firstLaunch is still true during the first.
			if (string.IsNullOrEmpty(scanDate) && !firstLaunch)
			{
				spawnHPHC(objASL);
			}

			// Check to see if scan results are stale
			// and launch it if so
			string healthCheckStatus = objASL.getHCStatus();

			// An empty status or the literal Invalid also requests a scan after the first pass, so
			// one pass may call spawnHPHC twice.
			if (string.IsNullOrEmpty(healthCheckStatus) || "Invalid" == healthCheckStatus)
			{
				if (!firstLaunch)
				{
				spawnHPHC(objASL);
			}
			}

			// Populate health status based on results.
			if (string.Equals(healthCheckStatus, "Good"))
			{
				// The comparisons are ordinal and case-sensitive: Good, Fair and Poor map to OK,
				// WARN and CRITICAL, while good, Invalid, empty or any other text gives UNKNOWN.
				Status = HealthStatus.OK;
			}
			else if (string.Equals(healthCheckStatus, "Fair"))
			{
				Status = HealthStatus.WARN;
			}
			else if (string.Equals(healthCheckStatus, "Poor"))
			{
				Status = HealthStatus.CRITICAL;
			}
			else 
			{
				Status = HealthStatus.UNKNOWN;
			}

			// Traverse all problems and populate the ObservableCollection
			// if we have a valid app path to use
			HCResults[] resultsarray = objASL.getHealthCheckResults();

			// Without a path the sync is skipped, so messages already in the store stay as they
			// are.
			if (!string.IsNullOrEmpty(executable))
			{
				SyncHCMessages(resultsarray, executable);
			}
		}

		/// <summary>
		/// Synchronizes the health check results with the messages held by the messaging server
		/// </summary>
		/// <param name="results"></param>
		/// <param name="appPath"></param>
		private void SyncHCMessages(IEnumerable<HCResults> results, string appPath)
		{
			// Builds one message per result and keeps the stored messages that still match a
			// result. Stored messages that no longer match are deleted, and only new messages are
			// stored. The connection made by HealthCheckHandler must already exist.
			MessageFilter read;
			MessageFilter delete;

			// Client id
			string appID = "HPHC";

			// Create a message filter to match the app type
			read = new MessageFilter("HPHCMessage");

			// Create a message filter to match all of HPHC
			read.SetFilterMsgProperty(Message.APPID, appID);
			// Reads only long-term HPHC messages, which is the same store the new messages are
			// written to at the end.
			read.Store = Enum_Store.LongTerm;

			// Pick up all HPHC results and create messages in the perlimentary list
			MessageList existingMsgs = msgServer.GetMessages(msgClientId, read, true);

			MessageList msgsToKeep = new MessageList();

			foreach (HCResults result in results)
			{
				Message m = new Message();

				m.Title = result.HealthCheckCategory;
				m.Description = result.Symptom;
				m.DescriptionDisplayType = eDescriptionDisplayType.Text;

				// The severity text maps Critical to Alert with the alert flag set and Recommended
				// to Warning; anything else, null included, maps to Information.
				if ("Critical".Equals(result.Severity))
				{
					m.Severity = eSeverity.Alert;
					m.Alert = true;
				}
				else if ("Recommended".Equals(result.Severity))
				{
					m.Severity = eSeverity.Warning;
				}
				else
				{
					m.Severity = eSeverity.Information;
				}

				m.AppID = appID;
				m.AppMsgID = result.Guid;
				// The id joins the app id and the result Guid, so a result with Guid abc becomes
				// message HPHC-abc, and the same finding keeps the same id across passes.
				m.Id = m.AppID + "-" + m.AppMsgID;
				m.ReceivedOn = DateTime.Now;
				// Messages never expire by date; they leave the store only when a later sync no
				// longer finds their result.
				m.ExpiresOn = DateTime.MaxValue;
				m.ActionType = "exe";
				// The path is wrapped in double quotes so that a path containing spaces stays one
				// argument.
				m.ActionParameterList = "\"" + appPath + "\"";
				m.BatchUpdateble = eBatchUpdateble.NoDuplication;

				msgsToKeep.Add(m);
			}

			// Remove all stale messages; messages already stored are not stored again.
			foreach (Message m in existingMsgs)
			{
				// A stored message found among the new ones is dropped from msgsToKeep so it is
				// not stored twice; what counts as found depends on how MessageList.Contains
				// compares messages.
				if (msgsToKeep.Contains(m))
				{
					msgsToKeep.Remove(m);
				}
				else
				{
					try
					{
						// Delete it
						delete = new MessageFilter("delete HPHC");
						delete.SetFilterMsgProperty(Message.ID, m.Id);
						// A failed delete is ignored, so the remaining stale messages are still
						// processed.
						msgServer.DeleteMessageBasedOnFilter(msgClientId, delete);
					}
					catch
					{
					}
				}
			}

			// Save new HPHC messages
			msgServer.StoreMessage(msgClientId, msgsToKeep, Enum_Store.LongTerm);
		}

		/// <summary>
		/// Gets a health check summary
		/// </summary>
		/// <returns></returns>
		public ContentCategory GetAssociatedContent()
		{
			// The content file is loaded once, on first use, and cached for all later calls.
			if (content == null)
			{
				content = CategoryCollection.Load(this.cfg.ContentFile);
			}

			// The category name is the status enum name, so WARN looks up WARN; a name with no
			// category falls back to the NOT_INSTALLED category.
			ContentCategory cat = content.GetCategory(this.getCatForState(this.status));

			if (cat == null)
			{
				cat = content.GetCategory(getCatForState(HealthStatus.NOT_INSTALLED));
			}

			return cat;
		}

		/// <summary>
		/// Gets the current mode in which the object is.
		/// </summary>
		/// <returns></returns>
		public MonitoringMode GetCurrentMode()
		{
			return mode;
		}

		/// <summary>
		/// Turn the monitor off and on.
		/// </summary>
		public void SetMode(MonitoringMode newMode)
		{
			// Off disables the timer, while Interactive and Background enable it with its current
			// interval; any other value changes only the stored mode.
			mode = newMode;

			switch (mode)
			{
				case MonitoringMode.Off:
					this.timerRefresh.Enabled = false;
					break;
				case MonitoringMode.Interactive:
					this.timerRefresh.Enabled = true;
					break;
				case MonitoringMode.Background:
					this.timerRefresh.Enabled = true;
					break;
			}
		}

		private string getCatForState(HealthStatus st)
		{
			// Returns the enum member name, for example CRITICAL for HealthStatus.CRITICAL.
			return st.ToString();
		}
	}
}
