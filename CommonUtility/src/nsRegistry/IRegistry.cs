/*
 * Declares registry operations that take either a path string or an already opened RegistryKey,
 * and return a RegistryKey, a DataTable built from a key, a string value, or a bool result.
 */
using System.Data;
using Microsoft.Win32;

namespace nsRegistry
{
    /// <summary>
    /// Registry access by full path ("HKEY_CURRENT_USER\…").
    /// </summary>
    public interface IRegistry
    {
        RegistryKey GetRegKey(string RegPath_p, bool blnAccess64Registry);
        RegistryKey MetOpenKey(string p_REGPATH);
        DataTable MetGetKeyNameValues(RegistryKey regKey);
        string MetGetValue(string p_name, RegistryKey regKey);
        bool MetSetValue(string p_Key, string p_Value, RegistryKey regKey);
        bool MetCloseKey(RegistryKey regKey);
        RegistryKey MetCreateSubKey(string strParentKeyPath_p, string strSubKeyName_p);
        bool MetKeyExists(string strKeyPath_p);
    }
}
