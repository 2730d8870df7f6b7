// Stand-in for the security vendor's status server (COM type library SecurityStatusServer) that
// the security monitors (014) ask about the vendor's products. No such product is installed here:
// every request answers IS_ERROR_NOT_AVAILABLE with no result, so the monitors take their own
// (WMI) path.
using System;

namespace SecurityStatusServer
{
    public enum IS_ERROR_CODES
    {
        IS_ERR_NONE = 0,
        SYM_OK = 0,
        IS_ERROR_SUCCESS = 0,
        IS_ERR_UNKNOWN = 1,
        IS_ERR_GENERAL = 2,
        IS_ERR_NETWORK = 3,
        SYM_INVALID_ARG = 4,
        IS_ERROR_NOT_INITIALIZED = 5,
        IS_ERROR_INVALID_COMMAND = 6,
        IS_ERROR_NOT_AVAILABLE = 7,
        IS_ERROR_NO_COMMANDNODE = 8
    }

    public enum IS_STATUS_CODES
    {
        IS_GEN_UNKNOWN,
        IS_GEN_SERVICE_NOT_RUNNING,
        IS_ERR_AV_FOUND,
        IS_ERR_AV_HB_MISSING,
        IS_ERR_AV_LU_NEEDED,
        IS_ERR_AV_NOT_FOUND,
        IS_ERR_AV_NOT_RESPONDING,
        IS_ERR_AV_OUTDATED,
        IS_ERR_AV_TIMED_OUT,
        IS_FIREWALLMODE_AUTOMATIC,
        IS_FIREWALLMODE_CUSTOM,
        IS_FIREWALLMODE_DISABLED,
        IS_FIREWALLMODE_OFF,
        IS_STATUS_AUTOMATIC,
        IS_STATUS_ENABLED_NO_PROVIDER,
        IS_STATUS_LSP_INSTALLED,
        IS_STATUS_LSP_NOTINSTALLED,
        IS_STATUS_LSP_UNOWNED,
        IS_STATUS_NOT_AVAILABLE
    }

    public enum IS_STATUS_COMMANDS
    {
        IS_GET_PRODUCT_NAME = 1,
        IS_GET_PRODUCT_VERSION,
        IS_GET_N360_PRODUCT_VERSION,
        IS_GET_AV_STATUS,
        IS_GET_INSTALLEDV,
        IS_GET_N360INSTALLEDV,
        IS_LAUNCH_AV_LIVEUPDATE,
        IS_LAUNCH_N360_AV_LIVEUPDATE,
        IS_DISPLAY_NAME,
        IS_FIREWALL_MODE,
        IS_VIRUSDEFS_VERSION,
        IS_VIRUSDEF_DATE,
        IS_VIRUSDEF_SUBSCRIPTION_STATUS,
        IS_SCHEDULED_SCAN_STATUS,
        IS_CLIENT_VERSION,
        IS_STATUS_VIRUSDEF_SUBSCRIPTION_DATE
    }

    public static class SecurityStatusConst
    {
        public const int IS_PRODUCTID_NIS = 0x1;
        public const int IS_PRODUCTID_NIS_W = 0x2;
        public const int IS_PRODUCTID_N360 = 0x4;
    }

    public interface IHPOnlineProtectionStatus
    {
        void StatusRequest(int command, int aux1, object aux2, ref Guid guid, out object result, out int errorCode);
    }

    public interface HPInternetSecurityStatus : IHPOnlineProtectionStatus
    {
    }

    public class HPInternetSecurityStatusClass : HPInternetSecurityStatus
    {
        public void StatusRequest(int command, int aux1, object aux2, ref Guid guid, out object result, out int errorCode)
        {
            result = null;
            errorCode = (int)IS_ERROR_CODES.IS_ERROR_NOT_AVAILABLE;
        }
    }
}
