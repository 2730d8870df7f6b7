using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DorreVan.Common.SystemStatus;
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
            monitor.PropertyChanged += (sender, e) => ready |= e.PropertyName == "ReadyToBind" && monitor.ReadyToBind;
            ObservableCollection<DiskInformation> drives = monitor.MonitorStorage();
            Assert.True(ready);

            DriveInfo[] machine = DriveInfo.GetDrives();
            Assert.Equal(machine.Select(d => d.Name), drives.Select(d => d.Name));
            foreach (DiskInformation drive in drives)
            {
                DriveInfo info = machine.First(d => d.Name == drive.Name);
                SpaceStatus expected;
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

            DiskInformation root = Assert.Single(drives, d => d.SystemDrive);
            Assert.Equal("/", root.Name);
            ObservableCollection<DiskInformation> top = monitor.MonitorTopDevices(2);
            Assert.Equal(Math.Min(2, drives.Count), top.Count);
            Assert.Same(root, top[0]);
        }
    }
}
