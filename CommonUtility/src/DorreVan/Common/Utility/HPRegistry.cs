/*
 * Answers yes-or-no questions about the Windows registry: whether a key exists, whether a named
 * value exists under it, and whether that value equals a given string, int or long. Each path is
 * split at its first backslash into a hive name, mapped by OpenBaseRegistryKey, and a subkey path.
 * NameExist and the DataExist overloads read through GetRegData. Failures such as an unknown hive,
 * a missing key or a missing value all come back as false, except the one KeyExist case noted
 * below.
 */
using Microsoft.Win32;
using System;

namespace DorreVan.Common.Utility
{
    /// <summary>
    /// Summary description for Registry.
    /// </summary>
    public class HPRegistry
    {
        public HPRegistry()
        {
        }
        /// <summary>
        /// For "HKEY_LOCAL_MACHINE\SOFTWARE\X" the hive is "HKEY_LOCAL_MACHINE" and the subkey is
        /// "SOFTWARE\X". A path without a backslash makes Remove(-1) throw before the try, so that
        /// exception reaches the caller.
        /// </summary>
        public bool KeyExist(string registryKey)
        {
            // Separate the registry key into its base and the rest
            string sBaseRegistry = registryKey.Remove(registryKey.IndexOf("\\", 0));
            string sSubKey = registryKey.Substring((registryKey.IndexOf("\\", 0)) + 1);
            bool keyExist = false;
            try
            {
                // Open the desired registry key
                RegistryKey rkReg = OpenBaseRegistryKey(sBaseRegistry);
                // An unrecognized hive leaves rkReg null; the resulting NullReferenceException is
                // caught, and the method returns false.
                RegistryKey rkData = rkReg.OpenSubKey(sSubKey);
                // Return true or false
                keyExist = false;
                if (rkData != null)
                {
                    keyExist = true;
                    rkData.Close();
                }
            }
            catch (Exception)
            {
            }
            return keyExist;

        }
        /// <summary>
        /// Returns null when the hive is unknown, the key or value is missing, or any call inside
        /// the try throws. Callers treat null as not found.
        /// </summary>
        private Object GetRegData(string registryKey, string registryName)
        {
            // Separate the registry key into its base and the rest
            string sBaseRegistry = registryKey.Remove(registryKey.IndexOf("\\", 0));
            string sSubKey = registryKey.Substring((registryKey.IndexOf("\\", 0)) + 1);

            // Return value
            Object oRetVal = null;

            try
            {
                // Open the desired registry key
                RegistryKey rkReg = OpenBaseRegistryKey(sBaseRegistry);
                RegistryKey rkData = rkReg.OpenSubKey(sSubKey);

                if (rkData != null)
                {
                    // GetValue returns null when the value name is absent.
                    oRetVal = rkData.GetValue(registryName);
                    rkData.Close();
                }

            }
            catch (Exception)
            {
            }
            return oRetVal;
        }

        public bool NameExist(string registryKey, string registryName)
        {
            bool valueExist = false;
            try
            {
                // A path with no backslash throws inside GetRegData before its own try; this catch
                // turns that into false.
                Object oRetVal = GetRegData(registryKey, registryName);
                valueExist = oRetVal != null;

            }
            catch (Exception)
            {
            }
            return valueExist;
        }
        public bool DataExist(string registryKey, string registryName, string regsitryData)
        {
            bool dataExist = false;
            try
            {
                Object oRetVal = GetRegData(registryKey, registryName);
                string registryDataFromRead;
                // A missing value leaves oRetVal null, and the resulting exception is caught as
                // false. Values read as strings are compared ignoring case, so "ABC" matches
                // "abc".
                if (oRetVal.GetType().FullName == "System.String")
                {

                    registryDataFromRead = (String)oRetVal;

                    if (registryDataFromRead.Equals(regsitryData, StringComparison.OrdinalIgnoreCase))
                    {
                        dataExist = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return dataExist;

        }
        /// <summary>
        /// An int argument binds to this overload rather than the long one, so a value read as
        /// Int64 matches only when the caller passes a long, such as 5L.
        /// </summary>
        public bool DataExist(string registryKey, string registryName, int regsitryData)
        {
            bool dataExist = false;
            try
            {
                Object oRetVal = GetRegData(registryKey, registryName);
                int registryDataFromRead;
                // Only values the registry returns as Int32 can match; any other type gives false.
                if (oRetVal.GetType().FullName == "System.Int32")
                {

                    registryDataFromRead = (int)oRetVal;

                    if (regsitryData == registryDataFromRead)
                    {
                        dataExist = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return dataExist;

        }
        public bool DataExist(string registryKey, string registryName, long regsitryData)
        {
            bool dataExist = false;
            try
            {
                Object oRetVal = GetRegData(registryKey, registryName);
                long registryDataFromRead;
                // Only values returned as Int64 can match, so an Int32 value equal to the argument
                // still gives false.
                if (oRetVal.GetType().FullName == "System.Int64")
                {

                    registryDataFromRead = (long)oRetVal;

                    if (regsitryData == registryDataFromRead)
                    {
                        dataExist = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return dataExist;

        }
        private Microsoft.Win32.RegistryKey OpenBaseRegistryKey(string baseRegistry)
        {

            // Rerult value
            Microsoft.Win32.RegistryKey rk = null;

            // Hive names match ignoring case and must be spelled in full; a short form such as
            // "HKLM" falls through and null is returned.
            if (baseRegistry.Equals("HKEY_CLASSES_ROOT", StringComparison.OrdinalIgnoreCase))
            {
                rk = Microsoft.Win32.Registry.ClassesRoot;
            }
            else if (baseRegistry.Equals("HKEY_CURRENT_CONFIG", StringComparison.OrdinalIgnoreCase))
            {
                rk = Microsoft.Win32.Registry.CurrentConfig;
            }
            else if (baseRegistry.Equals("HKEY_CURRENT_USER", StringComparison.OrdinalIgnoreCase))
            {
                rk = Microsoft.Win32.Registry.CurrentUser;
            }
            else if (baseRegistry.Equals("HKEY_DYN_DATA", StringComparison.OrdinalIgnoreCase))
            {
                rk = Microsoft.Win32.Registry.DynData;
            }
            else if (baseRegistry.Equals("HKEY_LOCAL_MACHINE", StringComparison.OrdinalIgnoreCase))
            {
                rk = Microsoft.Win32.Registry.LocalMachine;
            }
            else if (baseRegistry.Equals("HKEY_PERFORMANCE_DATA", StringComparison.OrdinalIgnoreCase))
            {
                rk = Microsoft.Win32.Registry.PerformanceData;
            }
            else if (baseRegistry.Equals("HKEY_USERS", StringComparison.OrdinalIgnoreCase))
            {
                rk = Microsoft.Win32.Registry.Users;
            }
            return rk;
        }

    }
}
