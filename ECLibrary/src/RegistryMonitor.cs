/*
 * Watches one registry key and its subtree on a background thread and raises RegChanged after each
 * key or value change. The constructor splits the path into a hive handle and a subkey. Start
 * launches Watch, which opens the key, arms a one-shot change notification and then blocks until
 * either that notification or the stopping event fires. Stop signals the stopping event and joins
 * the thread, so the key is closed before Stop returns.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;

namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>
    /// Watches a registry key ("HKEY_LOCAL_MACHINE\…") and its subkeys on a thread of its own, and
    /// raises RegChanged when a key or value below it changes (the RegChangeNotifyFilter's Key and
    /// Value changes). AdditionalSam adds access rights to the watch, such as the 64-bit view.
    /// </summary>
    public class RegistryMonitor
    {
        /// <summary>
        /// The access right that RegNotifyChangeKeyValue needs on the opened key.
        /// </summary>
        private const int KEY_NOTIFY = 0x0010;
        /// <summary>
        /// The predefined Win32 hive handles; unchecked is needed because each value is above
        /// int.MaxValue.
        /// </summary>
        private static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
        private static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        private static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        private static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegOpenKeyEx(IntPtr hKey, string subKey, uint options, int samDesired, out IntPtr phkResult);

        [DllImport("advapi32.dll")]
        private static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool bWatchSubtree, RegChangeNotifyFilter dwNotifyFilter, IntPtr hEvent, bool fAsynchronous);

        [DllImport("advapi32.dll")]
        private static extern int RegCloseKey(IntPtr hKey);

        private readonly IntPtr hive;
        private readonly string subKey;
        private readonly ManualResetEvent stopping = new ManualResetEvent(false);
        private Thread thread;

        public event EventHandler RegChanged;

        public RegistryMonitor(string keyPath)
        {
            // "HKEY_CURRENT_USER\Software\X" gives hive HKCU and subKey "Software\X"; a path with
            // no backslash watches the hive itself with an empty subKey.
            int slash = keyPath.IndexOf('\\');
            string hiveName = slash < 0 ? keyPath : keyPath.Substring(0, slash);
            subKey = slash < 0 ? string.Empty : keyPath.Substring(slash + 1);
            switch (hiveName.ToUpperInvariant())
            {
                case "HKEY_CLASSES_ROOT": hive = HKEY_CLASSES_ROOT; break;
                case "HKEY_CURRENT_USER": hive = HKEY_CURRENT_USER; break;
                case "HKEY_USERS": hive = HKEY_USERS; break;
                // Any unrecognized hive name, including HKEY_LOCAL_MACHINE itself, maps here.
                default: hive = HKEY_LOCAL_MACHINE; break;
            }
        }

        /// <summary>Access rights added to the watch, such as KEY_WOW64_64KEY.</summary>
        public int AdditionalSam { get; set; }

        public void Start()
        {
            // A second Start while a thread exists is ignored, so only one watcher runs.
            if (thread != null)
            {
                return;
            }
            // Without this reset, a Start after Stop would see the event still set and the thread
            // would exit on its first wait.
            stopping.Reset();
            thread = new Thread(Watch);
            thread.IsBackground = true;
            thread.Name = "RegistryMonitor " + subKey;
            thread.Start();
        }

        public void Stop()
        {
            if (thread == null)
            {
                return;
            }
            stopping.Set();
            // Waits until Watch has closed the key.
            thread.Join();
            thread = null;
        }

        private void Watch()
        {
            IntPtr key;
            try
            {
                int result = RegOpenKeyEx(hive, subKey, 0, KEY_NOTIFY | AdditionalSam, out key);
                if (result != 0)
                {
                    throw new Win32Exception(result);
                }
            }
            catch (Exception ex)
            {
                // The thread ends here and RegChanged never fires, but the thread field stays set,
                // so Start does nothing until Stop is called.
                ECLogger.Log(ECLogger.Pri.ERROR, "RegistryMonitor", "Unable to watch " + subKey, ex);
                return;
            }

            try
            {
                using (AutoResetEvent changed = new AutoResetEvent(false))
                {
                    WaitHandle[] handles = { changed, stopping };
                    while (true)
                    {
                        // Each call reports only one change, so the notification is armed again on
                        // every pass.
                        RegNotifyChangeKeyValue(key, true, RegChangeNotifyFilter.Key | RegChangeNotifyFilter.Value, changed.SafeWaitHandle.DangerousGetHandle(), true);
                        // WaitAny returns the lowest signaled index, so a pending change is raised
                        // before the loop sees the stop; the manual-reset stop event is still set
                        // on the next wait.
                        if (WaitHandle.WaitAny(handles) == 1)
                        {
                            break;
                        }
                        // Handlers run on this watcher thread, not the caller's.
                        EventHandler handler = RegChanged;
                        if (handler != null)
                        {
                            handler(this, EventArgs.Empty);
                        }
                    }
                }
            }
            finally
            {
                // Runs on stop or when a handler throws.
                RegCloseKey(key);
            }
        }
    }
}
