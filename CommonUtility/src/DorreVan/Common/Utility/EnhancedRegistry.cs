using System;
using Microsoft.Win32;
using nsRegistry;

namespace DorreVan.Common.Utility
{
    /// <summary>
    /// Registry access across the 32- and 64-bit views.
    /// </summary>
    public static class EnhancedRegistry
    {
        public static bool Is64bitOS
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        /// <summary>The key at a full path ("HKEY_LOCAL_MACHINE\…"), in the 64-bit view when asked.</summary>
        public static RegistryKey Met_Wow64_GetRegKey(string regPath, bool access64Registry)
        {
            return new ClsRegistry().GetRegKey(regPath, access64Registry);
        }
    }
}
