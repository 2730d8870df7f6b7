/*
 * Keeps an observable list of the machine's drives, each with its type, label, size, free space
 * and space status, plus a second list of the first few drives in display order. The first
 * MonitorStorage call reads the drives and starts the dispatcher timer, and each tick calls
 * Refresh. Refresh updates the drive objects in place, drops drives that are gone, and then
 * reorders the short list through RefreshTop. SetMode can stop the timer or allow it to run, but
 * it cannot start it before the first read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Threading;
using DorreVan.Common.SystemStatus.Properties;

namespace DorreVan.Common.SystemStatus
{
    /// <summary>
    /// The drives of this machine, each with its space status against StorageMonitorConfig's
    /// thresholds (free space at or below CriticalAtPercent is CRITICAL, at or below WarnAtPercent
    /// LOW). The first MonitorStorage reads them; while monitoring is not Off they are read again
    /// every UpdateFrequency milliseconds on the thread that created the monitor.
    /// </summary>
    public class StorageMonitor : IPerfMonitor, INotifyPropertyChanged
    {
        /// <summary>
        /// Read once: the thresholds and the update interval come from the shared settings
        /// instance.
        /// </summary>
        private readonly StorageMonitorConfig config = StorageMonitorConfig.Default;
        private readonly ObservableCollection<DiskInformation> drives = new ObservableCollection<DiskInformation>();
        /// <summary>
        /// The list returned by MonitorTopDevices; it holds the same DiskInformation objects as
        /// drives, not copies.
        /// </summary>
        private readonly ObservableCollection<DiskInformation> top = new ObservableCollection<DiskInformation>();
        /// <summary>
        /// Zero until MonitorTopDevices sets it, so RefreshTop leaves top empty until then.
        /// </summary>
        private int topCount;
        private readonly DispatcherTimer timer;
        private MonitoringMode mode;
        private bool readyToBind;

        public event PropertyChangedEventHandler PropertyChanged;

        public StorageMonitor()
        {
            // The interval is read from the settings only here, so a later change to
            // UpdateFrequency does not reach a monitor already built. A DispatcherTimer ticks on
            // the dispatcher of the thread that creates it, so both collections are changed on
            // that thread.
            timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(config.UpdateFrequency) };
            timer.Tick += delegate { Refresh(); };
        }

        public bool ReadyToBind
        {
            get { return readyToBind; }
            private set
            {
                // PropertyChanged is raised only on a real change, so bindings hear it once, when
                // the first MonitorStorage call sets it.
                if (readyToBind != value)
                {
                    readyToBind = value;
                    PropertyChangedEventHandler handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs("ReadyToBind"));
                    }
                }
            }
        }

        /// <summary>All the drives, kept up to date.</summary>
        public ObservableCollection<DiskInformation> MonitorStorage()
        {
            // ReadyToBind records that the first read has happened, so later calls return the same
            // collection without reading again.
            if (!ReadyToBind)
            {
                Refresh();
                // A mode chosen earlier through SetMode only takes effect here, because SetMode
                // does not start the timer before the first read.
                timer.IsEnabled = mode != MonitoringMode.Off;
                ReadyToBind = true;
            }
            return drives;
        }

        /// <summary>
        /// The <paramref name="count"/> drives to show first: the system drive, the user's drive, then
        /// the others in order. One list, kept up to date with the drives.
        /// </summary>
        public ObservableCollection<DiskInformation> MonitorTopDevices(int count)
        {
            MonitorStorage();
            // Each call replaces the count, and every caller gets the same top collection, so the
            // last count given applies to all of them.
            topCount = count;
            RefreshTop();
            return top;
        }

        public void SetMode(MonitoringMode newMode)
        {
            mode = newMode;
            // Before the first MonitorStorage call the timer stays off, whatever the mode.
            timer.IsEnabled = ReadyToBind && mode != MonitoringMode.Off;
        }

        public MonitoringMode GetCurrentMode()
        {
            return mode;
        }

        private static int Rank(DiskInformation drive)
        {
            // A drive that is both the system drive and the user's drive gets rank 0.
            return drive.SystemDrive ? 0 : (drive.UserDrive ? 1 : 2);
        }

        private void RefreshTop()
        {
            List<DiskInformation> ordered = new List<DiskInformation>(drives);
            // List.Sort is not stable, so ties are broken by position in drives to keep the order
            // in which the drives were found. For example, [D:\, C:\ (system), E:\] sorts to [C:\,
            // D:\, E:\].
            ordered.Sort((a, b) => Rank(a) != Rank(b) ? Rank(a).CompareTo(Rank(b)) : drives.IndexOf(a).CompareTo(drives.IndexOf(b)));
            int count = Math.Min(topCount, ordered.Count);
            for (int i = 0; i < count; i++)
            {
                // top is edited in place rather than rebuilt, so a bound view sees only the
                // positions that changed.
                if (i == top.Count)
                {
                    top.Add(ordered[i]);
                }
                else if (top[i] != ordered[i])
                {
                    top[i] = ordered[i];
                }
            }
            // Removes the extra entries when there are fewer drives now or the count went down.
            while (top.Count > count)
            {
                top.RemoveAt(top.Count - 1);
            }
        }

        private void Refresh()
        {
            string userFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
            // The root of the system folder, for example C:\ for C:\Windows\System32. If the
            // system folder path is empty, the root of the user profile is used instead.
            string systemRoot = Path.GetPathRoot(systemFolder.Length > 0 ? systemFolder : userFolder);
            List<string> present = new List<string>();

            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                present.Add(driveInfo.Name);
                DiskInformation drive = Find(driveInfo.Name);
                // Existing objects are reused by name, so bindings to them keep working and only
                // their properties change.
                bool added = drive == null;
                if (added)
                {
                    drive = new DiskInformation { Name = driveInfo.Name };
                }

                drive.Type = driveInfo.DriveType;
                drive.SystemDrive = string.Equals(driveInfo.Name, systemRoot, StringComparison.OrdinalIgnoreCase);
                // True for the drive whose name begins the profile path, for example C:\ for
                // C:\Users\name. A name of one character or less is never matched.
                drive.UserDrive = driveInfo.Name.Length > 1 && userFolder.StartsWith(driveInfo.Name, StringComparison.OrdinalIgnoreCase);
                try
                {
                    drive.Label = driveInfo.VolumeLabel;
                    drive.Capacity = driveInfo.TotalSize;
                    drive.FreeSpace = driveInfo.TotalFreeSpace;
                    drive.SpaceAvailability = GetSpaceStatus(driveInfo.DriveType, drive.Capacity, drive.FreeSpace);
                }
                catch (IOException)
                {
                    drive.SpaceAvailability = SpaceStatus.NA;
                }
                catch (UnauthorizedAccessException)
                {
                    drive.SpaceAvailability = SpaceStatus.NA;
                }

                // A new drive joins the collection only after its fields are set, so a view never
                // sees a half-filled entry.
                if (added)
                {
                    drives.Add(drive);
                }
            }

            // Walks backward so that removing an entry does not shift the entries still to be
            // checked.
            for (int i = drives.Count - 1; i >= 0; i--)
            {
                if (!present.Contains(drives[i].Name))
                {
                    drives.RemoveAt(i);
                }
            }
            // Runs after every refresh so that top follows added, removed or reranked drives.
            RefreshTop();
        }

        /// <summary>The space status of a drive of <paramref name="capacity"/> bytes with <paramref name="freeSpace"/> free.</summary>
        private SpaceStatus GetSpaceStatus(DriveType type, long capacity, long freeSpace)
        {
            // Optical drives are READ_ONLY whatever their size or free space.
            if (type == DriveType.CDRom)
            {
                return SpaceStatus.READ_ONLY;
            }
            // Keeps the division below from dividing by a zero or negative size.
            if (capacity <= 0)
            {
                return SpaceStatus.NA;
            }
            // free is a fraction from 0 to 1, and the thresholds are compared to it as fractions.
            // For example, 5 GB free of 100 GB gives 0.05, which is CRITICAL if CriticalAtPercent
            // is 0.05 or more.
            double free = (double)freeSpace / capacity;
            if (free <= config.CriticalAtPercent)
            {
                return SpaceStatus.CRITICAL;
            }
            // A value between the two thresholds is LOW, and anything above WarnAtPercent is OK.
            return free <= config.WarnAtPercent ? SpaceStatus.LOW : SpaceStatus.OK;
        }

        private DiskInformation Find(string name)
        {
            foreach (DiskInformation drive in drives)
            {
                // Exact, case-sensitive match on the name that DriveInfo reported.
                if (drive.Name == name)
                {
                    return drive;
                }
            }
            return null;
        }
    }
}
