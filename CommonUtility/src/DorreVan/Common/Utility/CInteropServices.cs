/*
 * Declares two Windows API functions for managed callers: reading a key from an INI-format profile
 * file, and moving a window to the foreground.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DorreVan.Common.Utility
{
    /// <summary>
    /// Windows calls the monitors make.
    /// </summary>
    public static class CInteropServices
    {
        /// <summary>
        /// Unicode form; size is the StringBuilder's capacity.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder returnedString, int size, string filePath);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
