/*
 * Fills the antivirus view from one of two sources. Initialize asks GetSecurityProvider which
 * source applies and runs exactly one initialiser for it. The two vendor paths read name, version
 * and AV status through GetSymantecProperty, and bind both launch and update to the "symantec"
 * action handler with a three-item parameter list. The WMI path reads Security Center's
 * AntiVirusProduct instances and binds both actions to the "exe" handler with the product's
 * executable path. The initialisers' bool results are dropped; callers get only the chosen
 * provider.
 */
namespace DorreVan.Common.SystemStatus
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Management;

  using DorreVan.Common.ActionHandler;

  using SecurityStatusServer;

  public class AntiVirus : SecurityApplication
  {
    #region properties

    // launchUpdater
    IActionHandler launchUpdater;
    public IActionHandler LaunchUpdater
    {
      get { return launchUpdater; }
      set
      {
        if (launchUpdater != value)
        {
          launchUpdater = value;
          NotifyPropertyChanged("LaunchUpdater");
        }
      }
    }

    // launchParam
    object launchUpdaterParam;
    public object LaunchUpdaterParam
    {
      get { return launchUpdaterParam; }
      set
      {
        if (launchUpdaterParam != value)
        {
          launchUpdaterParam = value;
          NotifyPropertyChanged("LaunchUpdaterParam");
        }
      }
    }
    #endregion

    public SecurityProviderEnum Initialize(HPInternetSecurityStatus symantecServer)
    {
      SecurityProviderEnum r_enum = GetSecurityProvider(symantecServer);
      switch (r_enum)
      {
        case SecurityProviderEnum.NIS:
          InitializeAntivirusSymantecNIS(symantecServer);
          break;

        case SecurityProviderEnum.N360:
          InitializeAntivirusSymantecN360(symantecServer);
          break;

        case SecurityProviderEnum.WMI:
        // Any enum value not listed also takes the WMI path.
        default:
          InitializeAntivirusWMI();
          break;
      }
      return r_enum;
    }

    #region Symantec  handling
    /// <summary>
    ///   This is the NIS return scenario!
    /// </summary>
    private bool InitializeAntivirusSymantecNIS(HPInternetSecurityStatus symantecServer)
    {
      bool problem = true;
      try
      {
        // Set before any query, so Provider is filled even if a later call throws.
        Provider = "Symantec Corporation";

        IS_ERROR_CODES rc;

        string sResult;
        // Name and version are read independently; when one read fails, that property keeps its
        // previous value instead of being cleared.
        rc = GetSymantecProperty(
          symantecServer, IS_STATUS_COMMANDS.IS_GET_PRODUCT_NAME, out sResult);
        if ((int)rc == 0)
        {
          DisplayName = sResult;
          problem = false;
        }

        rc = GetSymantecProperty(
          symantecServer, IS_STATUS_COMMANDS.IS_GET_PRODUCT_VERSION, out sResult);
        if ((int)rc == 0)
        {
          ProductVersion = sResult;
          problem = false;
        }

        LaunchUpdater = ActionManager.GetActionHandler("symantec");
        // The layout the handler receives is server, command as int, then GUID. The updater and
        // the launcher are both given the live-update command here.
        LaunchUpdaterParam = new List<object>(3);
        ((List<object>)LaunchUpdaterParam).Add(symantecServer);
        ((List<object>)LaunchUpdaterParam).Add((int)IS_STATUS_COMMANDS.IS_LAUNCH_AV_LIVEUPDATE);
        ((List<object>)LaunchUpdaterParam).Add(SYMANTECGUID);

        LaunchApp = ActionManager.GetActionHandler("symantec");
        LaunchAppParam = new List<object>(3);
        ((List<object>)LaunchAppParam).Add(symantecServer);
        ((List<object>)LaunchAppParam).Add((int)IS_STATUS_COMMANDS.IS_LAUNCH_AV_LIVEUPDATE);
        ((List<object>)LaunchAppParam).Add(SYMANTECGUID);

        IS_STATUS_CODES isStatusCode;
        rc = GetSymantecProperty(
          symantecServer, IS_STATUS_COMMANDS.IS_GET_AV_STATUS, out isStatusCode);
        // The outer switch handles the request's error code and the inner switch handles the
        // returned status. For example, code 0 with IS_ERR_AV_TIMED_OUT gives Status ENABLED but
        // State ATTENTION, so the product counts as on while the icon shows attention.
        switch (rc)
        {
          case (IS_ERROR_CODES)0:
            switch (isStatusCode)
            {
              case IS_STATUS_CODES.IS_ERR_AV_LU_NEEDED:
              case IS_STATUS_CODES.IS_ERR_AV_HB_MISSING:
                Status = AppStatus.ATTENTION;
                State = AppStatus.ATTENTION;
                break;
              case IS_STATUS_CODES.IS_ERR_AV_NOT_FOUND:
              case IS_STATUS_CODES.IS_ERR_AV_NOT_RESPONDING:
                Status = AppStatus.DISABLED;
                State = AppStatus.DISABLED;
                break;
              case IS_STATUS_CODES.IS_ERR_AV_FOUND:
              case IS_STATUS_CODES.IS_ERR_AV_OUTDATED:
                Status = AppStatus.ENABLED;
                State = AppStatus.ENABLED;
                break;
              case IS_STATUS_CODES.IS_ERR_AV_TIMED_OUT:
                Status = AppStatus.ENABLED;
                State = AppStatus.ATTENTION;
                break;
              case IS_STATUS_CODES.IS_GEN_SERVICE_NOT_RUNNING:
                Status = AppStatus.DISABLED;
                State = AppStatus.DISABLED;
                break;
              default:
                Status = AppStatus.NOT_INSTALLED;
                State = AppStatus.ATTENTION;
                break;
            }
            // Any successful status read ends with true, whichever mapping was chosen; the other
            // outer cases keep the value left by the name and version reads.
            problem = true;
            break;
          case IS_ERROR_CODES.IS_ERR_UNKNOWN:
            Status = AppStatus.NOT_CONFIGURED;
            State = AppStatus.NOT_CONFIGURED;
            break;
          case IS_ERROR_CODES.IS_ERR_GENERAL:
          case IS_ERROR_CODES.IS_ERR_NETWORK:
          default:
            Status = AppStatus.NOT_CONFIGURED;
            State = AppStatus.ATTENTION;
            break;
        }
      }
      catch
      {
        // An exception returns false, and any properties already set before it stay as they are.
        problem = false;
      }
      return problem;
    }


    private bool InitializeAntivirusSymantecN360(HPInternetSecurityStatus symantecServer)
    {
      bool problem = true;
      try
      {
        Provider = "Symantec Corporation";

        IS_ERROR_CODES rc;

        string sResult;
        rc = GetSymantecProperty(
          symantecServer, IS_STATUS_COMMANDS.IS_GET_PRODUCT_NAME, out sResult);
        if ((int)rc == 0)
        {
          DisplayName = sResult;
          problem = false;
        }

        rc = GetSymantecProperty(
          symantecServer, IS_STATUS_COMMANDS.IS_GET_N360_PRODUCT_VERSION, out sResult);
        if ((int)rc == 0)
        {
          ProductVersion = sResult;
          problem = false;
        }

        LaunchUpdater = ActionManager.GetActionHandler("symantec");
        LaunchUpdaterParam = new List<object>(3);
        ((List<object>)LaunchUpdaterParam).Add(symantecServer);
        ((List<object>)LaunchUpdaterParam).Add((int)IS_STATUS_COMMANDS.IS_LAUNCH_N360_AV_LIVEUPDATE);
        ((List<object>)LaunchUpdaterParam).Add(SYMANTECGUID);

        LaunchApp = ActionManager.GetActionHandler("symantec");
        LaunchAppParam = new List<object>(3);
        ((List<object>)LaunchAppParam).Add(symantecServer);
        ((List<object>)LaunchAppParam).Add((int)IS_STATUS_COMMANDS.IS_LAUNCH_N360_AV_LIVEUPDATE);
        ((List<object>)LaunchAppParam).Add(SYMANTECGUID);

        IS_STATUS_CODES isStatusCode;
        rc = GetSymantecProperty(
          symantecServer, IS_STATUS_COMMANDS.IS_GET_AV_STATUS, out isStatusCode);
        switch (rc)
        {
          case (IS_ERROR_CODES)0:
            switch (isStatusCode)
            {
              // The mapping differs from NIS. Only LU_NEEDED gives ATTENTION; HB_MISSING and
              // OUTDATED fall to the default (NOT_INSTALLED with ATTENTION); NOT_FOUND and
              // NOT_RESPONDING give DISABLED with an ATTENTION icon.
              case IS_STATUS_CODES.IS_ERR_AV_LU_NEEDED:
                Status = AppStatus.ATTENTION;
                State = AppStatus.ATTENTION;
                break;
              case IS_STATUS_CODES.IS_ERR_AV_NOT_FOUND:
              case IS_STATUS_CODES.IS_ERR_AV_NOT_RESPONDING:
                Status = AppStatus.DISABLED;
                State = AppStatus.ATTENTION;
                break;
              case IS_STATUS_CODES.IS_ERR_AV_FOUND:
                Status = AppStatus.ENABLED;
                State = AppStatus.ENABLED;
                break;
              case IS_STATUS_CODES.IS_ERR_AV_TIMED_OUT:
                Status = AppStatus.ENABLED;
                State = AppStatus.ATTENTION;
                break;
              case IS_STATUS_CODES.IS_GEN_SERVICE_NOT_RUNNING:
                Status = AppStatus.DISABLED;
                State = AppStatus.DISABLED;
                break;
              default:
                Status = AppStatus.NOT_INSTALLED;
                State = AppStatus.ATTENTION;
                break;
            }
            problem = true;
            break;
          case IS_ERROR_CODES.IS_ERR_UNKNOWN:
            Status = AppStatus.NOT_CONFIGURED;
            State = AppStatus.NOT_CONFIGURED;
            break;
          case IS_ERROR_CODES.IS_ERR_GENERAL:
          case IS_ERROR_CODES.IS_ERR_NETWORK:
          default:
            // A general or network failure sets Status to ATTENTION here, where the NIS path uses
            // NOT_CONFIGURED.
            Status = AppStatus.ATTENTION;
            State = AppStatus.ATTENTION;
            break;
        }
      }
      catch
      {
        problem = false;
      }
      return problem;
    }

    #endregion

    #region WMI
    /// <summary>
    /// Created on the first call and reused by later ones.
    /// </summary>
    ManagementScope antiVirusScope = null;
    private bool InitializeAntivirusWMI()
    {
      if (antiVirusScope == null)
      {
        // The local machine's Windows Security Center WMI namespace.
        antiVirusScope = new ManagementScope(@"\\localhost\root\SecurityCenter");
      }

      ManagementPath ManagementPathVar =
         new ManagementPath("AntiVirusProduct");

      try
      {
        // Connect, class creation and GetInstances throw when the namespace or class is absent;
        // the catch turns that into NOT_INSTALLED and false.
        antiVirusScope.Connect();
        ManagementClass managementClass =
            new ManagementClass(antiVirusScope, ManagementPathVar, null);
        // Get the products
        if (managementClass == null)
        {
          return false;
        }
        ManagementObjectCollection products = managementClass.GetInstances();
        if (products == null || products.Count == 0)
        {
          // With no registered products, the method returns without touching any property, so
          // earlier values remain.
          return false;
        }

        bool tempVar;
        string executablePath;
        // Each product overwrites the same properties, and the loop stops at the first product
        // with on-access scanning on. For example, with A disabled then B enabled, A's values are
        // written, then B's, and the loop ends at B. If none is enabled, the last product's values
        // remain.
        foreach (ManagementObject product in products)
        {
          tempVar = false;
          Provider = (string)product.Properties["companyName"].Value;
          DisplayName = (string)product.Properties["displayName"].Value;
          // A direct cast, so a null or missing value throws and is handled by the catch below.
          tempVar = (bool)product.Properties["onAccessScanningEnabled"].Value;
          if (tempVar)
          {
            Status = AppStatus.ENABLED;
          }
          else
          {
            Status = AppStatus.DISABLED;
          }

          tempVar = (bool)product.Properties["productUptoDate"].Value;
          // Only a product that is both enabled and up to date gets an ENABLED state; either
          // failing gives ATTENTION.
          if (Status == AppStatus.DISABLED || !tempVar)
          {
            State = AppStatus.ATTENTION;
          }
          else
          {
            State = AppStatus.ENABLED;
          }

          ProductVersion = (string)product.Properties["versionNumber"].Value;

          LaunchAppParam = new List<string>(1);
          LaunchApp = ActionManager.GetActionHandler("exe");
          executablePath = (string)product.Properties["pathToSignedProductExe"].Value;
          // When Security Center gives no path, two display names get a fixed path whose
          // environment variable is not expanded here; any other name keeps the null or empty
          // path.
          if (String.IsNullOrEmpty(executablePath))
          {
            if (DisplayName.Equals("Symantec Antivirus", StringComparison.OrdinalIgnoreCase))
            {
              executablePath = @"%ProgramFiles%\Symantec AntiVirus\VPC32.exe";
            }
            else if (DisplayName.Equals("Norton Internet Security", StringComparison.OrdinalIgnoreCase))
            {
              executablePath = @"%programFiles%\Common Files\Symantec Shared\NPC\uiStub.exe";
            }

          }
          ((List<string>)LaunchAppParam).Add(executablePath);

          // The updater gets the same executable path as the launcher, in a new list each pass.
          LaunchUpdaterParam = new List<string>(1);
          ((List<string>)LaunchUpdaterParam).Add(executablePath);
          LaunchUpdater = ActionManager.GetActionHandler("exe");

          if (AppStatus.ENABLED == Status) break;
        }

      }
      catch
      {
        Status = AppStatus.NOT_INSTALLED;
        return false;
      }
      return true;
    }
    #endregion

  }
}
