/*
 * Tests the status monitors in-process: each drive's storage status and the top-drive list, the
 * internet monitor's connection tracking, the firewall fallback, the rule that sets a connection's
 * state, and the backup manager. Several monitors update on timers or through events, so tests
 * shorten the library's settings with Setting and then wait with WaitUntil or, for collection
 * changes raised through a dispatcher, by pushing a DispatcherFrame. Expected values are worked
 * out from the machine itself through DriveInfo and the primary interface.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using DorreVan.Common.SystemStatus;
using Microsoft.Win32;
using Xunit;

namespace DorreVan.Tests
{
    /// <summary>The system status monitors (014) that run without WPF.</summary>
    public class SystemStatusTests
    {
        [Fact]
        public void StorageMonitor_GivesEachDriveItsSpaceStatusFromTheThresholds()
        {
            StorageMonitor monitor = new StorageMonitor();
            bool ready = false;
            // ready records whether ReadyToBind was true at any change, and MonitorStorage is
            // expected to raise that before it returns.
            monitor.PropertyChanged += (sender, e) => ready |= e.PropertyName == "ReadyToBind" && monitor.ReadyToBind;
            ObservableCollection<DiskInformation> drives = monitor.MonitorStorage();
            Assert.True(ready);

            // The monitor must list the same drives, in the same order, as DriveInfo.GetDrives.
            DriveInfo[] machine = DriveInfo.GetDrives();
            Assert.Equal(machine.Select(d => d.Name), drives.Select(d => d.Name));
            foreach (DiskInformation drive in drives)
            {
                DriveInfo info = machine.First(d => d.Name == drive.Name);
                SpaceStatus expected;
                // Works out each drive's status again: a CD-ROM is read only, zero capacity is NA,
                // and otherwise free space over capacity at or below 0.05 is critical and at or
                // below 0.3 low. Example: 4 GB free of 100 GB is 0.04, critical; 20 of 100 is 0.2,
                // low; 50 of 100 is OK.
                if (info.DriveType == DriveType.CDRom) expected = SpaceStatus.READ_ONLY;
                else if (drive.Capacity <= 0) expected = SpaceStatus.NA;
                else
                {
                    double free = (double)drive.FreeSpace / drive.Capacity;
                    expected = free <= 0.05 ? SpaceStatus.CRITICAL : free <= 0.3 ? SpaceStatus.LOW : SpaceStatus.OK;
                }
                Assert.Equal(expected, drive.SpaceAvailability);
                Assert.Equal(info.DriveType, drive.Type);
            }

            // Exactly one drive is the system drive, and here it is the root, /.
            DiskInformation root = Assert.Single(drives, d => d.SystemDrive);
            Assert.Equal("/", root.Name);
            ObservableCollection<DiskInformation> top = monitor.MonitorTopDevices(2);
            Assert.Equal(Math.Min(2, drives.Count), top.Count);
            // The top list holds at most the count asked for, with the system drive first.
            Assert.Same(root, top[0]);
        }

        static void Setting(string settings, string name, object value)
        {
            // Finds the library's settings class by name through reflection and sets one property
            // on its Default instance; the change applies to every monitor created later in the
            // process.
            object config = typeof(StorageMonitor).Assembly.GetType("DorreVan.Common.SystemStatus.Properties." + settings).GetProperty("Default").GetValue(null);
            config.GetType().GetProperty(name).SetValue(config, value);
        }

        static void WaitUntil(Func<bool> condition)
        {
            // Polls every 50 ms up to 200 times, about ten seconds, then checks once more so that
            // a timeout fails the test.
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void StorageMonitor_KeepsOneTopListThatFollowsTheDrives()
        {
            // A 100 ms update interval keeps the rescan short.
            Setting("StorageMonitorConfig", "UpdateFrequency", 100);
            StorageMonitor monitor = new StorageMonitor();
            ObservableCollection<DiskInformation> drives = monitor.MonitorStorage();
            ObservableCollection<DiskInformation> top = monitor.MonitorTopDevices(1);
            // Asking again for the same count returns the same collection instance.
            Assert.Same(top, monitor.MonitorTopDevices(1));
            DiskInformation root = top[0];

            // the system drive is gone from the list; the next reading of the machine finds it again
            drives.Remove(root);
            // Runs a nested dispatcher loop until the top list changes or five seconds pass, so
            // the monitor's update on the dispatcher can run while the test waits.
            DispatcherFrame frame = new DispatcherFrame();
            top.CollectionChanged += delegate { frame.Continue = false; };
            DispatcherTimer timeout = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            timeout.Tick += delegate { frame.Continue = false; };
            timeout.Start();
            Dispatcher.PushFrame(frame);
            timeout.Stop();

            DiskInformation found = Assert.Single(drives, d => d.SystemDrive);
            // The rescan is expected to add a new object for the system drive rather than the
            // removed one, and the top list to hold only that new object.
            Assert.NotSame(root, found);
            Assert.Same(found, Assert.Single(top));
        }

        // The monitors' content (007 Content) needs PresentationCore to load, which Mono lacks: these
        // two follow the monitors up to the content they choose.
        [Fact]
        public void InternetMonitor_TakesTheMachinesPrimaryInterfaceAndMeasuresItsTraffic()
        {
            // A 200 ms refresh makes the bandwidth samples arrive quickly.
            Setting("InternetMonitorConfig", "BandwidthRefreshInterval", 200L);
            InternetMonitor monitor = new InternetMonitor();
            ConnectionInfo connection = monitor.GetMonitoredPrimaryConnection();
            // as the internet tile and the experience centre attach them
            connection.PerformanceMetrics = InternetMonitor.MonitorSpeed(connection);
            // Whether a primary interface exists decides what Connected must become; the 500 ms
            // pause then checks that it stays that way.
            bool connected = InternetMonitor.GetPrimaryInterface() != null;
            WaitUntil(() => connection.Connected == connected);
            Thread.Sleep(500);
            Assert.Equal(connected, connection.Connected);
            if (connected)
            {
                // the bytes of each interval give the bandwidth
                WaitUntil(() => connection.PerformanceMetrics.DownloadBPS > 0);
            }
            // Load gives no categories here (no PresentationCore), as for a missing states file: the monitor offers the empty fallback
            Assert.Equal("critical", monitor.GetAssociatedContent().Id);
            monitor.SetMode(MonitoringMode.Off);
        }

        [Fact]
        public void Firewall_FallsBackToTheWindowsFirewallWhereWmiKnowsNone()
        {
            // as SecurityManager starts it without the vendor's status server; here WMI has no
            // security centre and no firewall manager is registered, so the fallback finds nothing
            Firewall firewall = new Firewall();
            firewall.Initialize(null);
            // With nothing found, both Status and State are expected to read ATTENTION.
            Assert.Equal(AppStatus.ATTENTION, firewall.Status);
            Assert.Equal(AppStatus.ATTENTION, firewall.State);
        }

        [Fact]
        public void ConnectionInfo_TakesItsStateFromTheQualityOfItsMetrics()
        {
            // Built with null, this connection serves only to check the state rule.
            ConnectionInfo connection = new ConnectionInfo(null);
            ConnectionPerformance metrics = new ConnectionPerformance();
            connection.PerformanceMetrics = metrics;
            // A quality of 50 with no warning level set is expected to be broadband OK.
            metrics.QualityIndex = 50;
            Assert.Equal(NetworkState.BROAD_OK, connection.NetworkState);

            // a quality below the level it warns at is fair
            metrics.WarnAtQuality = 60;
            metrics.QualityIndex = 55;
            // Example: with the warning level at 60, a quality of 55 is below it, so the state is
            // fair.
            Assert.Equal(NetworkState.BROAD_FAIR, connection.NetworkState);

            // metrics that were replaced no longer count, and none at all is allowed
            connection.PerformanceMetrics = new ConnectionPerformance();
            // Changing the old metrics after they were replaced must not affect the state, which
            // stays fair.
            metrics.QualityIndex = 0;
            Assert.Equal(NetworkState.BROAD_FAIR, connection.NetworkState);
            connection.PerformanceMetrics = null;
            Assert.Null(connection.PerformanceMetrics);
        }

        [Fact]
        public void BackupManager_RunsTheBackupItHandsToItsContent()
        {
            // BackupProgram.exe sits beside the test assembly, and chmod lets it be started
            // directly.
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackupProgram.exe");
            Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
            try
            {
                // The program is run with /install and then with /configure, each waited for,
                // before the manager starts checking.
                Process.Start(program, "/install").WaitForExit();
                Process.Start(program, "/configure").WaitForExit();
                // A 200 ms refresh delay keeps the status updates quick.
                Setting("BackupMonitorConfig", "RefreshDelay", 200L);
                BackupManager manager = new BackupManager();
                BackupStatus status = manager.MonitorBackupSystem();
                WaitUntil(() => status.ReadyToBind);
                // configured, and no backup yet: NotSet
                Assert.True(status.Configured);
                Assert.Equal(DateTime.MinValue, status.LastBackupDate);

                // RunBackup is expected to start a backup whose completion sets both dates to the
                // same value.
                status.RunBackup.Execute(null);
                WaitUntil(() => status.LastBackupDate != DateTime.MinValue);
                Assert.Equal(status.LastBackupDate, status.LastSuccessfulBackup);
                manager.SetMode(MonitoringMode.Off);
            }
            finally
            {
                // Removes the key named by BackupStateKey from HKEY_LOCAL_MACHINE even when an
                // assertion failed.
                Registry.LocalMachine.DeleteSubKeyTree(BackupManager.BackupStateKey, false);
            }
        }
    }
}
