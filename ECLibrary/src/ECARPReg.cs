using System.Collections.Generic;
using DorreVan.Common.Utility;
using Microsoft.Win32;

namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>
    /// The installed programs as Add/Remove Programs lists them: each has an uninstall key (its
    /// "wuk") under Uninstall, in the 64-bit view of the registry or in this program's own, and
    /// may have a record in the ARPCache.
    /// </summary>
    public static class ECARPReg
    {
        private const string UninstallPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string ArpCachePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Management\ARPCache";

        /// <summary>The uninstall key names of every installed program.</summary>
        public static string[] allwuks()
        {
            List<string> wuks = new List<string>();
            foreach (RegistryKey uninstall in new[] { Uninstall64(), Registry.LocalMachine.OpenSubKey(UninstallPath) })
            {
                if (uninstall == null)
                {
                    continue;
                }
                foreach (string wuk in uninstall.GetSubKeyNames())
                {
                    if (!wuks.Contains(wuk))
                    {
                        wuks.Add(wuk);
                    }
                }
                uninstall.Close();
            }
            return wuks.ToArray();
        }

        /// <summary>The program's uninstall key; null when there is none.</summary>
        public static RegistryKey regfromwuk(string wuk)
        {
            RegistryKey uninstall = Uninstall64();
            RegistryKey key = uninstall == null ? null : uninstall.OpenSubKey(wuk);
            if (uninstall != null)
            {
                uninstall.Close();
            }
            return key ?? Registry.LocalMachine.OpenSubKey(UninstallPath + "\\" + wuk);
        }

        /// <summary>The program's ARPCache key; null when there is none.</summary>
        public static RegistryKey arpcachefromwuk(string wuk)
        {
            return Registry.LocalMachine.OpenSubKey(ArpCachePath + "\\" + wuk);
        }

        private static RegistryKey Uninstall64()
        {
            return EnhancedRegistry.Is64bitOS ? EnhancedRegistry.Met_Wow64_GetRegKey(@"HKEY_LOCAL_MACHINE\" + UninstallPath, true) : null;
        }
    }
}
