/*
 * Reads the machine's firewall, internet-security and automatic-update state and stores it in the
 * inherited SecurityApplication members (Status, State, DisplayName, Provider, ProductVersion,
 * LaunchApp, LaunchAppParam). For the firewall and internet-security checks, each Initialize first
 * picks a source: the status server passed in as symantecServer, queried through
 * GetSymantecProperty, or the WMI SecurityCenter namespace. The firewall check can fall back to
 * the Windows Firewall COM manager. Every path sets LaunchApp to an action handler looked up by
 * key, and sets LaunchAppParam to the arguments that handler receives: either a three-entry list
 * (server, product id, SYMANTECGUID) or an executable path with its arguments. COM and WMI objects
 * are cached in fields and reused by later Initialize calls on the same instance.
 */
using System;
using System.Collections.Generic;
using DorreVan.Common.ActionHandler;
using System.Management;
using NetFwTypeLib;
using WUApiLib;
using SecurityStatusServer;
using Microsoft.Win32;


namespace DorreVan.Common.SystemStatus
{
    public class Firewall : SecurityApplication
    {
        #region Firewall provider
        /// <summary>
        /// Sets DisplayName only when the server answers with success, then maps the firewall mode
        /// to Status and State. Any error code still returns true; false comes only when the mode
        /// query throws.
        /// </summary>
        private bool InitializeFirewallSymantecNIS(HPInternetSecurityStatus symantecServer)
        {
            string displayName;
            if (IS_ERROR_CODES.IS_ERROR_SUCCESS == GetSymantecProperty(symantecServer, IS_STATUS_COMMANDS.IS_DISPLAY_NAME, out displayName))
            {
                DisplayName = displayName;
            }

            Provider = "Symantec Corporation";
            LaunchApp = ActionManager.GetActionHandler("symantec");
            // The three entries are kept in this order: the server, the product id mask with both
            // NIS ids ORed together, and SYMANTECGUID.
            LaunchAppParam = new List<object>(3);
            ((List<object>)LaunchAppParam).Add(symantecServer);
            ((List<object>)LaunchAppParam).Add((int)(SecurityStatusConst.IS_PRODUCTID_NIS | SecurityStatusConst.IS_PRODUCTID_NIS_W));
            ((List<object>)LaunchAppParam).Add(SYMANTECGUID);
        
            IS_STATUS_CODES status;
            
            try
            {
                IS_ERROR_CODES err = GetSymantecProperty(symantecServer, IS_STATUS_COMMANDS.IS_FIREWALL_MODE, out status);
                switch (err)
                {
                    case IS_ERROR_CODES.IS_ERROR_SUCCESS:

                        // AUTOMATIC gives ENABLED/ENABLED, OFF gives DISABLED/ATTENTION, and
                        // DISABLED gives DISABLED/DISABLED. CUSTOM and any unlisted mode give
                        // DISABLED/ATTENTION.
                        switch (status)
                        {
                            case IS_STATUS_CODES.IS_FIREWALLMODE_AUTOMATIC:
                                Status = AppStatus.ENABLED;
                                State = AppStatus.ENABLED;
                                break;
                            case IS_STATUS_CODES.IS_FIREWALLMODE_OFF:
                                Status = AppStatus.DISABLED;
                                State = AppStatus.ATTENTION;
                                break;
                            case IS_STATUS_CODES.IS_FIREWALLMODE_DISABLED:
                                Status = AppStatus.DISABLED;
                                State = AppStatus.DISABLED;
                                break;
                            case IS_STATUS_CODES.IS_FIREWALLMODE_CUSTOM:
                            default:
                                Status = AppStatus.DISABLED ;
                                State = AppStatus.ATTENTION;
                                break;
                        }
                        break;

                    // For this product every non-success code maps to the same DISABLED/ATTENTION
                    // pair. The N360 version below maps these codes differently.
                    case IS_ERROR_CODES.IS_ERROR_NOT_INITIALIZED:
                        Status = AppStatus.DISABLED ;
                        State = AppStatus.ATTENTION;
                        break;
                    case IS_ERROR_CODES.IS_ERROR_INVALID_COMMAND:
                        Status = AppStatus.DISABLED ;
                        State = AppStatus.ATTENTION;
                        break;
                    default:
                        Status = AppStatus.DISABLED ;
                        State = AppStatus.ATTENTION;
                        break;
                }
            }
            catch
            {
                // DisplayName, Provider and the launch settings were assigned before the try, so
                // they keep the values written above even on this failure path.
                Status = AppStatus.ATTENTION;
                State = AppStatus.ATTENTION;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same flow as the NIS version, except that the product id is N360 alone and the error
        /// codes map to different Status values.
        /// </summary>
        private bool InitializeFirewallSymantecN360(HPInternetSecurityStatus symantecServer)
        {
            string displayName;
            if (IS_ERROR_CODES.IS_ERROR_SUCCESS == GetSymantecProperty(symantecServer, IS_STATUS_COMMANDS.IS_DISPLAY_NAME, out displayName))
            {
                DisplayName = displayName;
            }

            Provider = "Symantec Corporation";
            LaunchApp = ActionManager.GetActionHandler("symantec");
            LaunchAppParam = new List<object>(3);
            ((List<object>)LaunchAppParam).Add(symantecServer);
            ((List<object>)LaunchAppParam).Add((int)(SecurityStatusConst.IS_PRODUCTID_N360));
            ((List<object>)LaunchAppParam).Add(SYMANTECGUID);
            IS_STATUS_CODES status;


            try
            {
                IS_ERROR_CODES err = GetSymantecProperty(symantecServer, IS_STATUS_COMMANDS.IS_FIREWALL_MODE, out status);
                switch (err)
                {
                    case IS_ERROR_CODES.IS_ERROR_SUCCESS:

                        switch (status)
                        {
                            case IS_STATUS_CODES.IS_FIREWALLMODE_AUTOMATIC:
                                Status = AppStatus.ENABLED;
                                State = AppStatus.ENABLED;
                                break;
                            case IS_STATUS_CODES.IS_FIREWALLMODE_OFF:
                                Status = AppStatus.DISABLED;
                                State = AppStatus.ATTENTION;
                                break;
                            case IS_STATUS_CODES.IS_FIREWALLMODE_DISABLED:
                                Status = AppStatus.DISABLED ;
                                State = AppStatus.DISABLED ;
                                break;
                            case IS_STATUS_CODES.IS_FIREWALLMODE_CUSTOM:
                            default:
                                Status = AppStatus.DISABLED;
                                State = AppStatus.ATTENTION;
                                break;
                        }
                        break;

                    // Unlike NIS, a non-success code sets Status to ATTENTION, or to NOT_INSTALLED
                    // for an invalid command, rather than DISABLED.
                    case IS_ERROR_CODES.IS_ERROR_NOT_INITIALIZED:
                        Status = AppStatus.ATTENTION;
                        State = AppStatus.ATTENTION ;
                        break;
                    case IS_ERROR_CODES.IS_ERROR_INVALID_COMMAND:
                        Status = AppStatus.NOT_INSTALLED;
                        State = AppStatus.ATTENTION ;
                        break;
                    default:
                        Status = AppStatus.ATTENTION;
                        State = AppStatus.ATTENTION;
                        break;

                }
            }
            catch 
            {
                Status = AppStatus.ATTENTION;
                State = AppStatus.ATTENTION;
                return false;
            }

            return true;
        }

        /// <summary>
        /// COM firewall manager, created on the first call and reused afterwards.
        /// </summary>
        INetFwMgr iWinFwMgr = null;

        private bool InitializeFirewallWindowsFirewall()
        {
            try
            {
                if (null == iWinFwMgr)
                {
                    // When the ProgID is not registered, GetTypeFromProgID returns null and
                    // CreateInstance throws. The catch below then reports ATTENTION and returns
                    // false.
                    Type objectType = Type.GetTypeFromProgID("HNetCfg.FwMgr");
                    iWinFwMgr = (INetFwMgr)Activator.CreateInstance(objectType);
                }

                bool fwenabled = iWinFwMgr.LocalPolicy.CurrentProfile.FirewallEnabled;
                if (fwenabled)
                {
                    Status = AppStatus.ENABLED;
                    State = AppStatus.ENABLED;
                }
                else
                {
                    Status = AppStatus.DISABLED ;
                    State = AppStatus.DISABLED;
                }
                // LaunchApp is assigned only after the status read succeeds, so a failed read
                // leaves any earlier launch settings in place. The "exe" handler gets two strings:
                // the program to run and its argument.
                LaunchApp = ActionManager.GetActionHandler("exe");
                LaunchAppParam = new string[2] { "%windir%\\System32\\control.exe", "/name Microsoft.WindowsFirewall" };
            }
            catch
            {
                Status = AppStatus.ATTENTION;
                State = AppStatus.ATTENTION;
                return false;
            }

            return true;
        }

        
        /// <summary>
        /// WMI scope for root\SecurityCenter, built on the first call and reused afterwards.
        /// </summary>
        ManagementScope firewallScope = null;

        /// <summary>
        /// Returns true only when some FirewallProduct instance reports enabled. Each instance
        /// overwrites Provider, DisplayName and the launch settings, and the loop stops at the
        /// first enabled one. If none is enabled, the last instance's values remain and the method
        /// returns false.
        /// </summary>
        private bool InitializeFirewallWMI()
        {
            if (null == firewallScope)
            {
                firewallScope = new ManagementScope("\\\\localhost\\root\\SecurityCenter");
                if (null == firewallScope)
                {
                    return false;
                }
            }
            
            ManagementObjectCollection objectCollection;
            try
            {
                // Connect, class creation and GetInstances throw when the namespace or class is
                // absent: WMI knows no firewall then.
                firewallScope.Connect();

                ManagementPath path = new ManagementPath("FirewallProduct");
                ManagementClass firewallProduct = new ManagementClass(firewallScope, path, null);
                if (null == firewallProduct)
                {
                    return false;
                }
            
                objectCollection = firewallProduct.GetInstances();
                if (null == objectCollection || 0 == objectCollection.Count)
                {
                    return false ;
                }
            }
            catch (Exception)
            {
                return false;
            }

            foreach (ManagementObject instance in objectCollection)
            {
                bool productEnabled = false;

                Provider = instance.Properties["companyName"].Value.ToString();
                DisplayName = instance.Properties["displayName"].Value.ToString();
                // A fresh one-entry list is built for each instance. If the path property cannot
                // be read, the list stays empty.
                LaunchAppParam = new List<string>(1);
                LaunchApp = ActionManager.GetActionHandler("exe");

                try
                {
                    ((List<string>)LaunchAppParam).Add((string)instance.Properties["pathToSignedProductExe"].Value);
                }
                catch
                {
                    // Most common case of failure is because the property is not present
                    // nothing tho do in this situation
                }

                productEnabled = (bool)instance.Properties["enabled"].Value;
                if (productEnabled)
                {
                    Status = AppStatus.ENABLED;
                    State = AppStatus.ENABLED;
                }
                else
                {
                    Status = AppStatus.DISABLED ;
                    State = AppStatus.DISABLED;
                }

                // Status was set from productEnabled just above. For example, with a disabled
                // instance followed by an enabled one, the method returns true holding the second
                // instance's values.
                if (AppStatus.ENABLED == Status)
                {
                    return true;
                }
            }

            // Reached when every instance is disabled. Initialize then falls back to the COM
            // manager, which overwrites Status, State and the launch settings but leaves Provider
            // and DisplayName from WMI.
            return false;
        }

        #endregion

        /// <summary>
        /// Checks run in a fixed order: a null server, then whether any vendor product is
        /// installed, then NIS before N360. If both products are installed, NIS wins. Only
        /// WINDOWSFIREWALL, NIS or N360 are ever returned here.
        /// </summary>
        internal SecurityProviderEnum GetFirewallProvider(HPInternetSecurityStatus symantecServer)
        {
            //if cannot connect to ActiveSupport Server
            if (null == symantecServer)
            {
                return SecurityProviderEnum.WINDOWSFIREWALL;
            }

            if (!SymantecActionHandler.IsSymantecProductInstalled(symantecServer))
            {
                return SecurityProviderEnum.WINDOWSFIREWALL;
            }

            if (NISInstalled(symantecServer))
            {
                return SecurityProviderEnum.NIS;
            }
            else if (N360Installed(symantecServer))
            {
                return SecurityProviderEnum.N360;
            }
            else
            {
                return SecurityProviderEnum.WINDOWSFIREWALL;
            }
        }

        /// <summary>
        /// For NIS or N360 the server alone decides the result. For WINDOWSFIREWALL the WMI
        /// SecurityCenter data is tried first, and the COM manager is used only when WMI fails or
        /// reports no enabled firewall. The results of the other calls are not used.
        /// </summary>
        public void Initialize(HPInternetSecurityStatus symantecServer)
        {
            // Get provider for Firewall
            SecurityProviderEnum providerFirewall = GetFirewallProvider(symantecServer);

            switch (providerFirewall)
            {
                case SecurityProviderEnum.NIS:
                    InitializeFirewallSymantecNIS(symantecServer);
                    return;
                case SecurityProviderEnum.N360:
                    InitializeFirewallSymantecN360(symantecServer);
                    return;
                case SecurityProviderEnum.WINDOWSFIREWALL:
                    if (!InitializeFirewallWMI())
                    {
                        InitializeFirewallWindowsFirewall();
                    }
                    return;
                case SecurityProviderEnum.WMI:
                    InitializeFirewallWMI();
                    return;
                default:
                    InitializeFirewallWMI();
                    return;
            }
        }

    } //End of class Firewall
    
    public class InternetSecurity : SecurityApplication
    {
        /// <summary>
        /// WMI scope for root\SecurityCenter, built on the first WMI query and reused afterwards.
        /// </summary>
        ManagementScope internetSecurityScope = null;

        /// <summary>
        /// GetSecurityProvider is inherited. NIS and N360 query the server, and every other
        /// provider value goes to the WMI AntiSpywareProduct query.
        /// </summary>
        public void Initialize(HPInternetSecurityStatus symantecServer)
        {
            // Get provider for Internet Security
            SecurityProviderEnum prov = GetSecurityProvider(symantecServer);
            switch (prov)
            {
                case SecurityProviderEnum.NIS:
                    InitializeInternetSymantecNIS(symantecServer);
                    return;
                case SecurityProviderEnum.N360:
                    InitializeInternetSymantecN360(symantecServer);
                    return;
                case SecurityProviderEnum.DEFENDER:
                    InitializeInternetWMI();
                    return;
                case SecurityProviderEnum.WMI:
                    InitializeInternetWMI();
                    return ;
                default:
                    InitializeInternetWMI();
                    break;
            }
        }
        private bool InitializeInternetWMI()
        {
            // Status is preset to NOT_INSTALLED so that every early return and the catch leave it
            // that way. State is not reset, so it keeps whatever an earlier run set.
            Status = AppStatus.NOT_INSTALLED;

            if (null == internetSecurityScope)
            {
                internetSecurityScope = new ManagementScope("\\\\localhost\\root\\SecurityCenter");
            }

            ManagementPath path = new ManagementPath("AntiSpywareProduct");
            try
            {
                internetSecurityScope.Connect();

                ManagementClass antiSpyware = new ManagementClass(internetSecurityScope, path, null);
                if (null == antiSpyware)
                {
                    return false;
                }

                ManagementObjectCollection objectCollection = antiSpyware.GetInstances();
                if (null == objectCollection || 0 == objectCollection.Count)
                {
                    return false;
                }
                bool isEnabled, isUpdated;
                String indexLink;
                // Status follows productEnabled. State becomes ATTENTION when the product is
                // disabled or out of date. For example, enabled but not up to date gives Status
                // ENABLED and State ATTENTION, and the method returns true.
                foreach (ManagementObject instance in objectCollection)
                {
                    Provider = (string)instance.Properties["companyName"].Value;
                    DisplayName = (string)instance.Properties["displayName"].Value;
                    isEnabled = (bool)instance.Properties["productEnabled"].Value;
                    if (isEnabled)
                    {
                        Status = AppStatus.ENABLED;
                    }
                    else
                    {
                        Status = AppStatus.DISABLED;
                    }

                    isUpdated = (bool)instance.Properties["productUptoDate"].Value;
                    if (Status == AppStatus.DISABLED || !isUpdated)
                    {
                        State = AppStatus.ATTENTION;
                    }
                    else
                    {
                        State = AppStatus.ENABLED;
                    }

                    ProductVersion = (string)instance.Properties["versionNumber"].Value;

                    LaunchAppParam = new List<string>(2);
                    // Convert.ToString turns a null value into an empty string, so a missing path
                    // takes the fallback branch below rather than throwing.
                    indexLink = Convert.ToString(instance.Properties["pathToSignedProductExe"].Value);
                    if (string.IsNullOrEmpty(indexLink))
                    {
                        // The fallback executable is picked by a case-insensitive match on two
                        // display names. Any other name gets the Windows Defender path.
                        if (DisplayName.Equals("Symantec Antivirus", StringComparison.OrdinalIgnoreCase))
                        {
                            indexLink = "%ProgramFiles%\\Symantec AntiVirus\\VPC32.exe";
                        }
                        else if (DisplayName.Equals("Norton Internet Security", StringComparison.OrdinalIgnoreCase))
                        {
                            indexLink = "%programFiles%\\Common Files\\Symantec Shared\\NPC\\uiStub.exe";
                        }
                        else
                        {
                            indexLink = "C:\\Program Files\\Windows Defender\\MsAsCui.exe";
                        }
                    }
                    ((List<string>)LaunchAppParam).Add(indexLink);
                    ((List<string>)LaunchAppParam).Add(indexLink);
                    LaunchApp = ActionManager.GetActionHandler("exe");

                    if (AppStatus.ENABLED == Status)
                    {
                        return true;
                    }
                }
            }
            catch
            {
                // Also reached when a property is missing partway through, because unboxing a null
                // Value to bool throws. Fields written earlier in the loop keep their values.
                Status = AppStatus.NOT_INSTALLED;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Merges a new State into the current one unless forceState is set. ATTENTION only
        /// downgrades ENABLED, DISABLED always replaces the current value, and ENABLED only
        /// restores from ATTENTION or ENABLED. Other values change nothing unless forced. For
        /// example, if State is DISABLED, an unforced ENABLED leaves it DISABLED.
        /// </summary>
        private void determineSecurityState(AppStatus newState, bool forceState)
        {
            if (forceState)
            {
                State = newState;
                return;
            }

            switch (newState)
            {
                case AppStatus.ATTENTION:
                    if (State == AppStatus.ENABLED)
                    {
                        State = AppStatus.ATTENTION;
                    }
                    break;
                case AppStatus.DISABLED:
                    State = AppStatus.DISABLED;
                    break;
                case AppStatus.ENABLED:
                    if ( State == AppStatus.ENABLED || State == AppStatus.ATTENTION)
                    {
                        State = AppStatus.ENABLED;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Applies the same merge rules to Status. For example, if Status is NOT_CONFIGURED, an
        /// unforced ATTENTION leaves it unchanged, while an unforced DISABLED replaces it.
        /// </summary>
        private void determineSecurityStatus(AppStatus newStatus, bool forceStatus)
        {
            if (forceStatus)
            {
                Status = newStatus;
                return;
            }

            switch (newStatus)
            {
                case AppStatus.ATTENTION:
                    if (Status == AppStatus.ENABLED)
                    {
                        Status = AppStatus.ATTENTION;
                    }
                    break;
                case AppStatus.DISABLED:
                    Status = AppStatus.DISABLED;
                    break;
                case AppStatus.ENABLED:
                    if (Status == AppStatus.ENABLED || Status == AppStatus.ATTENTION)
                    {
                        Status = AppStatus.ENABLED;
                    }
                    break;
                default:
                    break;
            }
        }
       
        
        /// <summary>
        /// Runs one status command against the server. It returns true exactly when the server
        /// answers with success, whatever status code comes back. The forced cases overwrite
        /// earlier results, and the others merge through the rules above.
        /// </summary>
        private bool QueryAndSetSymantecStatus(HPInternetSecurityStatus symantecServer, IS_STATUS_COMMANDS cmd)
        {
            bool retVal = false;
            IS_STATUS_CODES status;

            IS_ERROR_CODES err = GetSymantecProperty(symantecServer, cmd, out status);
            switch (err)
            {
                case IS_ERROR_CODES.IS_ERROR_SUCCESS:

                    switch (status)
                    {
                        // AUTOMATIC and LSP_INSTALLED force ENABLED. When a caller runs two
                        // commands, a forced result from the second undoes a DISABLED set by the
                        // first. For example, the subscription check gives LSP_NOTINSTALLED and
                        // then the scan check gives AUTOMATIC, ending at ENABLED/ENABLED.
                        case IS_STATUS_CODES.IS_STATUS_AUTOMATIC:
                            determineSecurityStatus(AppStatus.ENABLED, true);
                            determineSecurityState(AppStatus.ENABLED, true);
                            break;
                        case IS_STATUS_CODES.IS_STATUS_LSP_INSTALLED:
                            determineSecurityStatus(AppStatus.ENABLED, true);
                            determineSecurityState(AppStatus.ENABLED, true);
                            break;
                        case IS_STATUS_CODES.IS_STATUS_LSP_UNOWNED:
                            determineSecurityStatus(AppStatus.ATTENTION, false);
                            determineSecurityState(AppStatus.ATTENTION, false);
                            break;
                        case IS_STATUS_CODES.IS_STATUS_LSP_NOTINSTALLED:
                            determineSecurityStatus(AppStatus.DISABLED, false);
                            determineSecurityState(AppStatus.DISABLED, false);
                            break;
                        // These two codes give Status ATTENTION, applied only if Status is
                        // currently ENABLED, and State DISABLED.
                        case IS_STATUS_CODES.IS_STATUS_ENABLED_NO_PROVIDER:
                            determineSecurityStatus(AppStatus.ATTENTION, false);
                            determineSecurityState(AppStatus.DISABLED, false);
                            break;
                        case IS_STATUS_CODES.IS_FIREWALLMODE_DISABLED:
                            determineSecurityStatus(AppStatus.ATTENTION, false);
                            determineSecurityState(AppStatus.DISABLED, false);
                            break;
                        case IS_STATUS_CODES.IS_STATUS_NOT_AVAILABLE:
                        default:
                            determineSecurityStatus(AppStatus.ATTENTION, false);
                            determineSecurityState(AppStatus.ATTENTION, false);
                            break;
                    }
                    retVal = true;
                    break;

                // This is the one error code that forces its values, and retVal stays false.
                case IS_ERROR_CODES.IS_ERROR_NOT_INITIALIZED:
                    // entry not exist, add a special status
                    determineSecurityStatus(AppStatus.NOT_CONFIGURED, true);
                    determineSecurityState(AppStatus.ATTENTION, true);
                    break;
                case IS_ERROR_CODES.IS_ERROR_NOT_AVAILABLE:
                case IS_ERROR_CODES.IS_ERROR_NO_COMMANDNODE:
                default:
                    determineSecurityStatus(AppStatus.ATTENTION, false);
                    determineSecurityState(AppStatus.ATTENTION, false);
                    break;
            }
            return retVal;
        }


        /// <summary>
        /// Sets the name, version and launch settings, then forces an ENABLED baseline and lets the
        /// status queries lower it. The value returned is the result of those queries, or false
        /// when anything throws.
        /// </summary>
        private bool InitializeInternetSymantecNIS(HPInternetSecurityStatus symantecServer)
        {
            bool retVal = true;

            try
            {
                Provider = "Symantec Corporation";
                string displayName;
                if (IS_ERROR_CODES.IS_ERROR_SUCCESS == GetSymantecProperty(symantecServer, IS_STATUS_COMMANDS.IS_DISPLAY_NAME, out displayName))
                {
                    DisplayName = displayName;
                    retVal = false; // at least one property was set.
                }


                string productVersion;
                // For this product ProductVersion is read from the virus-definitions version
                // rather than a client version. If the read fails, the value from an earlier run
                // is kept and used for the version check below.
                if (IS_ERROR_CODES.IS_ERROR_SUCCESS == GetSymantecProperty(symantecServer, IS_STATUS_COMMANDS.IS_VIRUSDEFS_VERSION, out productVersion))
                {
                    ProductVersion = productVersion;
                    retVal = false; // at least one property was set.
                }

                LaunchApp = ActionManager.GetActionHandler("symantec");
                LaunchAppParam = new List<object>(3);
                ((List<object>)LaunchAppParam).Add(symantecServer);
                ((List<object>)LaunchAppParam).Add((int)(SecurityStatusConst.IS_PRODUCTID_NIS | SecurityStatusConst.IS_PRODUCTID_NIS_W));
                ((List<object>)LaunchAppParam).Add(SYMANTECGUID);

                determineSecurityStatus(AppStatus.ENABLED, true);
                determineSecurityState(AppStatus.ENABLED, true);

                int major = getMajorVersion(ProductVersion);
                // For example, "16.2.0" gives 16, which selects the two-query path, and "15.5"
                // selects the date query. With &&, the scheduled-scan query runs only if the
                // subscription query succeeds, and both must succeed for the method to return
                // true.
                if (major >= 16)
                {
                    retVal = QueryAndSetSymantecStatus(symantecServer, IS_STATUS_COMMANDS.IS_VIRUSDEF_SUBSCRIPTION_STATUS) &&
                             QueryAndSetSymantecStatus(symantecServer, IS_STATUS_COMMANDS.IS_SCHEDULED_SCAN_STATUS);
                }
                else
                {
                    retVal = QueryAndSetSymantecStatus(symantecServer, IS_STATUS_COMMANDS.IS_VIRUSDEF_DATE);
                }
            }
            catch 
            {
                retVal = false;
            }

            return retVal;
        }
        private int getMajorVersion(string productVersion)
        {
            int majorVersion = -1;
            try
            {
                int dotAt = productVersion.IndexOf('.');
                if (dotAt > 0)
                {
                    majorVersion = int.Parse(productVersion.Substring(0, dotAt));
                }
            }
            catch (Exception)
            {
                majorVersion = -1;
            }

            return majorVersion;
        }

        /// <summary>
        /// Same flow as the NIS version, except that the version comes from IS_CLIENT_VERSION, the
        /// threshold is 3 and the product id is N360 alone.
        /// </summary>
        private bool InitializeInternetSymantecN360(HPInternetSecurityStatus symantecServer)
        {
            bool retVal = true;

            try
            {
                Provider = "Symantec Corporation";
                string displayName;
                if (IS_ERROR_CODES.IS_ERROR_SUCCESS == GetSymantecProperty(symantecServer, IS_STATUS_COMMANDS.IS_DISPLAY_NAME, out displayName))
                {
                    DisplayName = displayName;
                    retVal = false; // at least one property was set.
                }

                string productVersion;
                if (IS_ERROR_CODES.IS_ERROR_SUCCESS == GetSymantecProperty(symantecServer, IS_STATUS_COMMANDS.IS_CLIENT_VERSION, out productVersion))
                {
                    ProductVersion = productVersion;
                    retVal = false; // at least one property was set.
                }

                LaunchApp = ActionManager.GetActionHandler("symantec");
                LaunchAppParam = new List<object>(3);
                ((List<object>)LaunchAppParam).Add(symantecServer);
                ((List<object>)LaunchAppParam).Add((int)(SecurityStatusConst.IS_PRODUCTID_N360));
                ((List<object>)LaunchAppParam).Add(SYMANTECGUID);

                determineSecurityStatus(AppStatus.ENABLED, true);
                determineSecurityState(AppStatus.ENABLED, true);

                int major = getMajorVersion(ProductVersion);
                // For example, "3.0.1" gives 3 and selects both queries. A version that cannot be
                // parsed gives -1 and selects the subscription-date query.
                if (major >= 3)
                {
                    retVal = QueryAndSetSymantecStatus(symantecServer, IS_STATUS_COMMANDS.IS_VIRUSDEF_SUBSCRIPTION_STATUS) &&
                             QueryAndSetSymantecStatus(symantecServer, IS_STATUS_COMMANDS.IS_SCHEDULED_SCAN_STATUS);
                }
                else
                {
                    retVal = QueryAndSetSymantecStatus(symantecServer, IS_STATUS_COMMANDS.IS_STATUS_VIRUSDEF_SUBSCRIPTION_DATE);
                }
            }
            catch
            {
                retVal = false;
            }

            return retVal;
        }
    } // End of class Internt security

    public class WindowsAutoUpdate : SecurityApplication
    {
        /// <summary>
        /// Automatic Updates COM object and its settings, created once and reused by every later
        /// Initialize call.
        /// </summary>
        WUApiLib.AutomaticUpdatesClass wAUclass = null;
        WUApiLib.IAutomaticUpdatesSettings settings = null;
        /// <summary>
        /// A one-entry list reused as the argument to the "windowsautoupdate" handler, so repeated
        /// calls do not allocate a new list.
        /// </summary>
        List<object> whenDisabled =null;
        /// <summary>
        /// Fixed arguments for the "exe" handler: the Control Panel program and the Windows Update
        /// page name.
        /// </summary>
        string[] whenNotDisabled;

        #region WindowsAutoUpdate Provider
        public WindowsAutoUpdate()
        {
            whenDisabled = new List<object>(1);
            whenNotDisabled = new string[2] { "%windir%\\System32\\control.exe", "/name Microsoft.WindowsUpdate" };
        }

        /// <summary>
        /// Rereads the settings on every call and maps the notification level to Status. A level
        /// not listed in the switch leaves Status at its previous value. State is never set by this
        /// class.
        /// </summary>
        public void Initialize()
        {
            if (null == wAUclass)
            {

                wAUclass = new WUApiLib.AutomaticUpdatesClass();
                settings = wAUclass.Settings;
            }

            // Refresh rereads the stored settings so that changes made since the object was
            // created are picked up.
            settings.Refresh();
            AutomaticUpdatesNotificationLevel notification = settings.NotificationLevel;

            switch (notification)
            {
                case AutomaticUpdatesNotificationLevel.aunlDisabled:
                    Status = AppStatus.DISABLED ;
                    break;
                case AutomaticUpdatesNotificationLevel.aunlNotConfigured:
                    Status = AppStatus.NOT_CONFIGURED;
                    break;
                case AutomaticUpdatesNotificationLevel.aunlNotifyBeforeDownload:
                case AutomaticUpdatesNotificationLevel.aunlNotifyBeforeInstallation:

                    Status = AppStatus.ATTENTION;
                    break;
                case AutomaticUpdatesNotificationLevel.aunlScheduledInstallation:
                    Status = AppStatus.ENABLED;
                    break;
            }

            // A disabled or unconfigured update setting gets the "windowsautoupdate" handler with
            // the COM object as its argument. The other levels open the Windows Update Control
            // Panel page.
            if (Status == AppStatus.DISABLED || Status == AppStatus.NOT_CONFIGURED)
            {
                LaunchApp = ActionManager.GetActionHandler("windowsautoupdate");
                ((List<object>)whenDisabled).Clear();
                ((List<object>)whenDisabled).Add(wAUclass);
                // The list is cleared before the COM object is added, so after repeated calls it
                // holds exactly one entry.
                LaunchAppParam = whenDisabled;
            }
            else
            {
                LaunchApp = ActionManager.GetActionHandler("exe"); 
                LaunchAppParam = whenNotDisabled;
            }
        }

        #endregion 

    }//End of Class WindowsAutoUpdate

}//End of NameSpace DorreVan.Common.SystemStatus
