using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using DorreVan.Common.Content;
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

        [Theory]
        [InlineData(SpaceStatus.CRITICAL, ModifierState.RED)]
        [InlineData(SpaceStatus.LOW, ModifierState.YELLOW)]
        [InlineData(SpaceStatus.READ_ONLY, ModifierState.NotAvailable)]
        public void DiskInformation_TurnsItsSpaceStatusIntoAState(SpaceStatus status, ModifierState state)
        {
            StorageMonitor monitor = new StorageMonitor();
            DiskInformation drive = monitor.MonitorStorage().First();
            string changed = null;
            drive.PropertyChanged += (sender, e) => changed = e.PropertyName;
            drive.SpaceAvailability = status == SpaceStatus.LOW ? SpaceStatus.CRITICAL : SpaceStatus.LOW;
            drive.SpaceAvailability = status;
            Assert.Equal(state, drive.ModifierState);
            Assert.Equal("SpaceAvailability", changed);
        }

        [Fact]
        public void InternetMonitor_FindsThePrimaryInterface()
        {
            NetworkInterface primary = InternetMonitor.GetPrimaryInterface();
            NetworkInterface expected = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.OperationalStatus == OperationalStatus.Up && n.GetIPProperties().GatewayAddresses.Count > 0);
            if (!NetworkInterface.GetIsNetworkAvailable()) expected = null;
            Assert.Equal(expected == null ? null : expected.Name, primary == null ? null : primary.Name);
        }

        [Fact]
        public void DorreVanInfo_TellsTheProgramsVersionLanguageAndCountry()
        {
            DorreVanInfo info = DorreVanInfo.GetInstance();
            Assert.Same(info, DorreVanInfo.GetInstance());
            Assert.Matches(@"^\d+\.\d+\.\d+\.\d+$", info.Version);
            Assert.Equal(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower(), info.getLanguage());
            Assert.Equal(RegionInfo.CurrentRegion.TwoLetterISORegionName, info.getCountry());
        }
   
        [Fact]
        public void DriveTypeFilter_PutsEachDriveInTheListOfItsType()
        {
            var filter = new DorreVan.PCHealthSecurity.Windows.DriveTypeFilter();
            var lists = new System.Collections.Generic.Dictionary<DriveType, Predicate<object>>
            {
                { DriveType.Fixed, filter.IsTypeFixed }, { DriveType.Removable, filter.IsTypeRemovable },
                { DriveType.CDRom, filter.IsTypeCDRom }, { DriveType.Network, filter.IsTypeNetwork },
                { DriveType.Ram, filter.IsTypeRam }, { DriveType.Unknown, filter.IsTypeUnknown },
                { DriveType.NoRootDirectory, filter.IsTypeNoRootDirectory }
            };
            foreach (DiskInformation drive in new StorageMonitor().MonitorStorage())
            {
                Assert.Equal(new[] { drive.Type }, lists.Where(list => list.Value(drive)).Select(list => list.Key).ToArray());
            }
        }
    }
}
