// Stand-in for the Windows Update Agent (COM type library WUApiLib) whose automatic update
// settings the security monitor (014) reads. There is no update agent here: automatic updates
// are not configured, and the settings dialog cannot be shown (it says so in the trace output).
using System.Diagnostics;

namespace WUApiLib
{
    public enum AutomaticUpdatesNotificationLevel
    {
        aunlNotConfigured = 0,
        aunlDisabled = 1,
        aunlNotifyBeforeDownload = 2,
        aunlNotifyBeforeInstallation = 3,
        aunlScheduledInstallation = 4
    }

    public interface IAutomaticUpdatesSettings
    {
        AutomaticUpdatesNotificationLevel NotificationLevel { get; }
        void Refresh();
    }

    public class AutomaticUpdatesClass
    {
        private readonly Settings settings = new Settings();

        public IAutomaticUpdatesSettings Settings
        {
            get { return settings; }
        }

        public void ShowSettingsDialog()
        {
            Trace.WriteLine("Update agent stand-in: there are no automatic update settings to show.");
        }
    }

    internal class Settings : IAutomaticUpdatesSettings
    {
        public AutomaticUpdatesNotificationLevel NotificationLevel
        {
            get { return AutomaticUpdatesNotificationLevel.aunlNotConfigured; }
        }

        public void Refresh()
        {
        }
    }
}
