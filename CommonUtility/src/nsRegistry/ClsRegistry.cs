using System;
using Microsoft.Win32;
using System.IO;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;


namespace nsRegistry
{
    public class ClsRegistry : IRegistry
    {

        #region "Constructor"

        public ClsRegistry()
        { }

        #endregion

        #region "Strings"

        // This class holds all the constants declared within this module.
        private const string strHKEY_CR = "HKEY_CLASSES_ROOT";

        private const string strHKEY_CU = "HKEY_CURRENT_USER";

        private const string strHKEY_LM = "HKEY_LOCAL_MACHINE";

        private const string strHKEY_U = "HKEY_USERS";

        private const string strHKEY_CC = "HKEY_CURRENT_CONFIG";

        #endregion


        #region "WowRegistry"
        public const int STANDARD_RIGHTS_REQUIRED = 983040;

        public const int READ_CONTROL = 131072;

        public const int SYNCHRONIZE = 1048576;

        public const int STANDARD_RIGHTS_READ = 131072;

        public const int STANDARD_RIGHTS_WRITE = 131072;

        public const int STANDARD_RIGHTS_EXECUTE = 131072;

        public const int STANDARD_RIGHTS_ALL = 2031616;

        public const int KEY_QUERY_VALUE = 1;

        public const int KEY_SET_VALUE = 2;

        public const int KEY_CREATE_SUB_KEY = 4;

        public const int KEY_ENUMERATE_SUB_KEYS = 8;

        public const int KEY_NOTIFY = 16;

        public const int KEY_CREATE_LINK = 32;

        public const int KEY_WOW64_32KEY = 512;

        public const int KEY_WOW64_64KEY = 256;

        public const int KEY_ALL_ACCESS = 2031679;
        #endregion

        [DllImport("AdvApi32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegOpenKeyEx(IntPtr originalhandle, string subkey, uint options, int sam, out IntPtr targethandle);

        #region "Methods"

        /// <summary>
        /// Used to get the required registry data
        /// </summary>
        /// <param name="RegPath_p">Path which is to be accessed</param>
        /// <param name="blnAccess64Registry">True:64-bit machine ; False:32-bit machine</param>
        /// <returns></returns>
        public RegistryKey GetRegKey(string RegPath_p, bool blnAccess64Registry)
        {
            try
            {
                string[] strKeyPath = SplitRegPath(RegPath_p);
                string strParentKeyPath = strKeyPath[0];
                string strChildKeyPath = strKeyPath[1];

                RegistryKey registryKey = MetOpenKey(strParentKeyPath);
                // Get hkey field
                FieldInfo fieldInfo = MetFieldInfo();

                // Get the key's handle
                SafeHandle shSourceHandle_p = (SafeHandle)fieldInfo.GetValue(registryKey);
                IntPtr regHandle = shSourceHandle_p.DangerousGetHandle();
                IntPtr regSubKeyHandle = IntPtr.Zero;
                int intResult;
                if (blnAccess64Registry)
                    intResult = RegOpenKeyEx(regHandle, strChildKeyPath, 0, KEY_QUERY_VALUE | KEY_SET_VALUE | KEY_CREATE_SUB_KEY | KEY_WOW64_64KEY, out regSubKeyHandle);
                else
                    intResult = RegOpenKeyEx(regHandle, strChildKeyPath, 0, KEY_QUERY_VALUE | KEY_SET_VALUE | KEY_CREATE_SUB_KEY | KEY_WOW64_32KEY, out regSubKeyHandle);
                // A key that does not exist or may not be opened gives no key.
                if (intResult != 0)
                    return null;

                // Create a new Registry key using that handle
                SafeHandle safeRegHandle = CreateSafeHandleFromCOMRegKey(regSubKeyHandle);
                return RegistryKey.FromHandle((Microsoft.Win32.SafeHandles.SafeRegistryHandle)safeRegHandle);
            }
            catch
            {
                return null;
            }
        }


        public string[] SplitRegPath(string RegPath_p)
        {
            string strParentKeyPath = RegPath_p.Substring(0, RegPath_p.LastIndexOf(@"\"));
            string strChildKeyPath = RegPath_p.Substring(RegPath_p.LastIndexOf(@"\") + 1, RegPath_p.Length - RegPath_p.LastIndexOf(@"\") - 1);
            return new string[] { strParentKeyPath, strChildKeyPath };
        }

        private static FieldInfo MetFieldInfo()
        {

            // Get type of Microsoft.Win32.RegistryKey
            Type regKeyType = typeof(Microsoft.Win32.RegistryKey);

            // Get hkey field
            FieldInfo fieldInfo = regKeyType.GetField("hkey",
                BindingFlags.NonPublic |
                BindingFlags.Instance);

            return fieldInfo;
        }

        private static SafeHandle CreateSafeHandleFromCOMRegKey(IntPtr handle)
        {
            // Gets the SafeRegistryHandle type
            Assembly mscorlib = typeof(SafeHandle).Assembly;

            Type tSafeRegistryHandle = mscorlib.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle", true);

            // Get a new SafeRegistryHandle advising of ownership
            SafeHandle shTargetHandle =
                (SafeHandle)Activator.CreateInstance(
                    tSafeRegistryHandle,
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                    null,
                    new object[] { handle, true }, null);
            return shTargetHandle;
        }



        /// <summary>
        /// Used to get the reference of a registry key
        /// </summary>
        /// <param name="p_REGPATH">Registry path</param>
        /// <returns>Reference of the key</returns>
        public Microsoft.Win32.RegistryKey MetOpenKey(string p_REGPATH)
        {
            Microsoft.Win32.RegistryKey key = null;
            int uintEmpIndex = 1;

            if (!p_REGPATH.Contains(ClsStrings.strPatBS))
            {
                switch (p_REGPATH)
                {
                    case strHKEY_CR:

                        key = Microsoft.Win32.Registry.ClassesRoot;
                        break;

                    case strHKEY_CU:

                        key = Microsoft.Win32.Registry.CurrentUser;
                        break;

                    case strHKEY_LM:

                        key = Microsoft.Win32.Registry.LocalMachine;
                        break;

                    case strHKEY_U:

                        key = Microsoft.Win32.Registry.Users;
                        break;

                    case strHKEY_CC:

                        key = Microsoft.Win32.Registry.CurrentConfig;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (p_REGPATH.Substring(0, p_REGPATH.IndexOf(ClsStrings.strPatBS)))
                {
                    case strHKEY_CR:

                        p_REGPATH = p_REGPATH.Substring(p_REGPATH.IndexOf(ClsStrings.strPatBS) + uintEmpIndex, p_REGPATH.Length - p_REGPATH.IndexOf(ClsStrings.strPatBS) - uintEmpIndex);
                        key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(p_REGPATH, true);
                        break;

                    case strHKEY_CU:

                        p_REGPATH = p_REGPATH.Substring(p_REGPATH.IndexOf(ClsStrings.strPatBS) + uintEmpIndex, p_REGPATH.Length - p_REGPATH.IndexOf(ClsStrings.strPatBS) - uintEmpIndex);
                        key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(p_REGPATH, true);
                        break;

                    case strHKEY_LM:

                        p_REGPATH = p_REGPATH.Substring(p_REGPATH.IndexOf(ClsStrings.strPatBS) + uintEmpIndex, p_REGPATH.Length - p_REGPATH.IndexOf(ClsStrings.strPatBS) - uintEmpIndex);
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(p_REGPATH, false);
                        break;

                    case strHKEY_U:

                        p_REGPATH = p_REGPATH.Substring(p_REGPATH.IndexOf(ClsStrings.strPatBS) + uintEmpIndex, p_REGPATH.Length - p_REGPATH.IndexOf(ClsStrings.strPatBS) - uintEmpIndex);
                        key = Microsoft.Win32.Registry.Users.OpenSubKey(p_REGPATH, true);
                        break;

                    case strHKEY_CC:

                        p_REGPATH = p_REGPATH.Substring(p_REGPATH.IndexOf(ClsStrings.strPatBS) + uintEmpIndex, p_REGPATH.Length - p_REGPATH.IndexOf(ClsStrings.strPatBS) - uintEmpIndex);
                        key = Microsoft.Win32.Registry.CurrentConfig.OpenSubKey(p_REGPATH, true);
                        break;
                }
            }
            return key;
        }

        /// <summary>
        /// TO Get the Key name and Values to a data table
        /// </summary>
        /// <returns>Datatable containing the Key and Value</returns>
        public DataTable MetGetKeyNameValues(Microsoft.Win32.RegistryKey regKey)
        {
            string[] strungKeys = regKey.GetValueNames();
            DataTable dtHPR = new DataTable();

            dtHPR.Columns.Add("RegKey");
            dtHPR.Columns.Add("RegValue");

            foreach (string key in strungKeys)
            {
                DataRow drHPR = dtHPR.NewRow();
                dtHPR.Rows.Add(drHPR);
                dtHPR.Rows[dtHPR.Rows.Count - 1][0] = key;
                dtHPR.Rows[dtHPR.Rows.Count - 1][1] = regKey.GetValue(key).ToString();
            }

            return dtHPR;
        }

        /// <summary>
        /// To get the value of the REG key
        /// </summary>
        /// <param name="p_name">Name of the key</param>
        /// <returns>Returns value of the key</returns>
        public string MetGetValue(string p_name, Microsoft.Win32.RegistryKey regKey)
        {
            return Convert.ToString(regKey.GetValue(p_name));
        }

        /// <summary>
        /// Set a key name and value in regestry
        /// </summary>
        /// <param name="p_Key">Name of the key</param>
        /// <param name="p_Value">Value corresponding to the key</param>
        /// <returns>Returns true or false</returns>
        public bool MetSetValue(string p_Key, string p_Value, Microsoft.Win32.RegistryKey regKey)
        {
            try
            {
                regKey.SetValue(p_Key, p_Value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// To close the Registry key object
        /// </summary>
        /// <param name="regKey">Reference of the registry object</param>
        /// <returns>Returns true or false</returns>
        public bool MetCloseKey(Microsoft.Win32.RegistryKey regKey)
        {
            if (regKey == null)
                return false;
            try
            {
                regKey.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// To Create a Subkey under a registry key
        /// </summary>
        /// <param name="strParentKeyPath_p">Path specifying where the Subkey needs to be created</param>
        /// <param name="strSubKeyName_p">Name of the Subkey</param>
        /// <returns>Refrence of the Subkey</returns>
        public Microsoft.Win32.RegistryKey MetCreateSubKey(string strParentKeyPath_p, string strSubKeyName_p)
        {
            Microsoft.Win32.RegistryKey regKey = MetOpenKey(strParentKeyPath_p);
            return regKey.CreateSubKey(strSubKeyName_p);
        }

        /// <summary>
        /// To check if a key exists in the given path
        /// </summary>
        /// <param name="strKeyPath_p">Path to the key</param>
        /// <returns>Returns true or false</returns>
        public bool MetKeyExists(string strKeyPath_p)
        {
            Microsoft.Win32.RegistryKey regKey = MetOpenKey(strKeyPath_p);
            bool blnExists = false;
            if (regKey != null)
            {
                blnExists = true;
            }
            else
            {
                blnExists = false;
            }
            return blnExists;
        }

        #endregion
    }
}
