/*
 * Polls the backup program's registry state on a one-shot timer and copies it into a single
 * BackupStatus, whose setters raise PropertyChanged. That status is then mapped to a content
 * category whose action launches a backup. No refresh happens until MonitorBackupSystem arms the
 * first tick. After that, each Refresh rearms the next tick while the mode is not Off. A
 * BackupLauncher built from the registry's run command either hands that command to the exe action
 * or, when the program is not configured, raises BackupMisconfigured.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Timers;
using DorreVan.Common.ActionHandler;
using DorreVan.Common.Content;
using DorreVan.Common.SystemStatus.Properties;
using Microsoft.Win32;

namespace DorreVan.Common.SystemStatus
{
    /// <summary>
    /// Watches the machine's backup program through the state it keeps in the registry
    /// (BackupStateKey): whether it is configured, when it last backed up and with what result,
    /// when it will next, and the command that runs a backup. The state is read InitialRefreshDelay
    /// after MonitorBackupSystem, then every RefreshDelay while monitoring is not Off.
    /// </summary>
    public class BackupManager : IPerfMonitor
    {
        /// <summary>HKEY_LOCAL_MACHINE key of the backup program's state.</summary>
        public const string BackupStateKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsBackup";

        private readonly BackupMonitorConfig config = BackupMonitorConfig.Default;
        /// <summary>
        /// The one status object every caller gets. Refresh updates it in place from the timer's
        /// Elapsed handler, so bindings learn of changes only through PropertyChanged.
        /// </summary>
        private readonly BackupStatus status = new BackupStatus();
        private readonly Timer timer = new Timer();
        /// <summary>
        /// Loaded from config.ContentFile on the first GetAssociatedContent call and kept. Its
        /// categories are then changed in place.
        /// </summary>
        private CategoryCollection content;
        private MonitoringMode mode;
        /// <summary>
        /// Set by the first MonitorBackupSystem call. Until then, SetMode only records the mode and
        /// never enables the timer.
        /// </summary>
        private bool started;

        public BackupManager()
        {
            // One-shot: Refresh rearms the timer itself after reading, so reads never overlap, and
            // Off ends the cycle simply by not rearming.
            timer.AutoReset = false;
            timer.Elapsed += delegate { Refresh(); };
        }

        public BackupStatus MonitorBackupSystem()
        {
            // Only the first call arms the timer, with the initial delay; later calls just return
            // the same status. If the mode is Off at this point, a later SetMode starts the
            // countdown.
            if (!started)
            {
                started = true;
                timer.Interval = config.InitialRefreshDelay;
                timer.Enabled = mode != MonitoringMode.Off;
            }
            return status;
        }

        /// <summary>
        /// The content for the backup's state: NoSolution, NotSet (not configured, or no backup yet),
        /// Unknown, Failed or OK. While there is a backup program, the block's action runs a backup.
        /// </summary>
        public ContentCategory GetAssociatedContent()
        {
            if (content == null)
            {
                content = CategoryCollection.Load(config.ContentFile);
            }
            string state;
            // First match wins, so with no run command the state is NoSolution even when the
            // registry says configured. Example: configured, last backup differs from last
            // success, and nothing running gives Failed; the same values with BackupInProgress set
            // give OK.
            if (status.RunBackup == null) state = "NoSolution";
            else if (!status.Configured || status.LastBackupDate == DateTime.MinValue) state = "NotSet";
            else if (status.ConfiguredExternally) state = "Unknown";
            else if (status.LastBackupDate != status.LastSuccessfulBackup && !status.BackupInProgress) state = "Failed";
            else state = "OK";
            ContentCategory category = content.GetCategory(state);
            if (status.RunBackup != null)
            {
                // Puts the current launcher on the first action of the category's first item. The
                // category is the cached one, so the change stays for later calls. Every category
                // except NoSolution needs at least one item with one action.
                category.Items[0].Actions[0].Action = status.RunBackup;
            }
            return category;
        }

        public void SetMode(MonitoringMode newMode)
        {
            mode = newMode;
            // Enabling restarts the countdown with the interval last set: the initial delay before
            // the first refresh, RefreshDelay after it.
            timer.Enabled = started && mode != MonitoringMode.Off;
        }

        public MonitoringMode GetCurrentMode()
        {
            return mode;
        }

        private void Refresh()
        {
            // A missing key gives null, so every flag reads false, every date reads MinValue and
            // RunBackup is null.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(BackupStateKey))
            {
                string runCommand = key == null ? null : key.GetValue("RunCommand") as string;
                status.CanBackup = !string.IsNullOrEmpty(runCommand);
                // 1.Equals matches only a boxed int 1, as a DWORD value reads. A string "1" or any
                // other number counts as false.
                status.Configured = key != null && 1.Equals(key.GetValue("Configured"));
                // A new launcher on each refresh, carrying this read's Configured value. RunBackup
                // raises no change event.
                status.RunBackup = status.CanBackup ? new BackupLauncher(runCommand, status.Configured) : null;
                status.ConfiguredExternally = key != null && 1.Equals(key.GetValue("ConfiguredExternally"));
                status.BackupInProgress = key != null && 1.Equals(key.GetValue("BackupInProgress"));
                status.LastSuccessfulBackup = Date(key, "LastSuccessfulBackup");
                status.NextScheduledBackup = Date(key, "NextScheduledBackup");
                status.LastBackupDate = Date(key, "LastBackupDate");
            }
            // Set only after all values are read, so a binding that waits for it sees a complete
            // first state.
            status.ReadyToBind = true;
            timer.Interval = config.RefreshDelay;
            // Rearms with the regular delay. In Off mode the cycle stops here until SetMode
            // enables the timer again.
            timer.Enabled = mode != MonitoringMode.Off;
        }

        private static DateTime Date(RegistryKey key, string name)
        {
            DateTime date;
            // Only string values are parsed; a missing value, a non-string value or text that does
            // not parse gives MinValue. Invariant culture makes the parse independent of the
            // user's locale.
            string text = key == null ? null : key.GetValue(name) as string;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date) ? date : DateTime.MinValue;
        }
    }

    /// <summary>What the backup program reports; dates it has none of are DateTime.MinValue.</summary>
    public class BackupStatus : INotifyPropertyChanged
    {
        private bool readyToBind, canBackup, configured, configuredExternally, backupInProgress;
        private DateTime lastBackupDate, lastSuccessfulBackup, nextScheduledBackup;
        private IActionHandler runBackup;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ReadyToBind { get { return readyToBind; } set { Set(ref readyToBind, value, "ReadyToBind"); } }
        /// <summary>A backup program is there to run.</summary>
        public bool CanBackup { get { return canBackup; } set { Set(ref canBackup, value, "CanBackup"); } }
        public bool Configured { get { return configured; } set { Set(ref configured, value, "Configured"); } }
        public bool ConfiguredExternally { get { return configuredExternally; } set { Set(ref configuredExternally, value, "ConfiguredExternally"); } }
        public bool BackupInProgress { get { return backupInProgress; } set { Set(ref backupInProgress, value, "BackupInProgress"); } }
        public DateTime LastBackupDate { get { return lastBackupDate; } set { Set(ref lastBackupDate, value, "LastBackupDate"); } }
        public DateTime LastSuccessfulBackup { get { return lastSuccessfulBackup; } set { Set(ref lastSuccessfulBackup, value, "LastSuccessfulBackup"); } }
        public DateTime NextScheduledBackup { get { return nextScheduledBackup; } set { Set(ref nextScheduledBackup, value, "NextScheduledBackup"); } }
        /// <summary>Runs a backup; null when there is no backup program.</summary>
        public IActionHandler RunBackup { get { return runBackup; } set { runBackup = value; } }

        /// <summary>
        /// Assigns and raises PropertyChanged only when object.Equals says the value differs, so a
        /// refresh that reads the same value raises nothing. The handler is copied first, so an
        /// unsubscribe between the check and the call cannot leave a null.
        /// </summary>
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

    /// <summary>
    /// Carries the backup program's run command as Detail when a launch is refused.
    /// </summary>
    public class BackupMisconfiguredEventArgs : EventArgs
    {
        public BackupMisconfiguredEventArgs(string detail)
        {
            Detail = detail;
        }

        public string Detail { get; private set; }
    }

    public delegate void BackupMisconfiguredEventHandler(object sender, BackupMisconfiguredEventArgs e);

    /// <summary>
    /// Runs the backup program's backup command through the "exe" action. While the program is
    /// not configured, it tells BackupMisconfigured instead.
    /// </summary>
    public class BackupLauncher : ActionHandlerBase
    {
        public const string ACTION_TYPE = "backup";

        private readonly string runCommand;
        private readonly bool configured;

        /// <summary>
        /// Static: one subscription hears refusals from every launcher.
        /// </summary>
        public static event BackupMisconfiguredEventHandler BackupMisconfigured;

        public BackupLauncher(string runCommand, bool configured)
        {
            this.runCommand = runCommand;
            this.configured = configured;
        }

        public override string ActionType
        {
            get { return ACTION_TYPE; }
        }

        public override void Execute(object parameter)
        {
            // The parameter is ignored. When not configured, subscribers get the run command and
            // nothing is launched; with no subscriber the call does nothing at all.
            if (!configured)
            {
                BackupMisconfiguredEventHandler handler = BackupMisconfigured;
                if (handler != null)
                {
                    handler(this, new BackupMisconfiguredEventArgs(runCommand));
                }
                return;
            }
            // Hands the command to whatever handler ActionManager holds for the exe action type.
            ActionManager.GetActionHandler(CExeActionHandler.ACTION_TYPE).Execute(runCommand);
        }
    }
}
