/*
 * Base for a security product shown in the status UI. It holds change-notifying properties for
 * general status, icon state, provider, name, version and a launch action, plus helpers that query
 * the vendor's status server. Every typed GetSymantecProperty overload goes through the object
 * overload, which sends one StatusRequest and turns the server's out code into IS_ERROR_CODES. The
 * typed overloads convert the result only when that code is zero, and otherwise hand back a fixed
 * fallback. GetSecurityProvider chains these queries to decide which source a subclass initialises
 * from.
 */
namespace DorreVan.Common.SystemStatus
{
  using System;
  using System.ComponentModel;
  using DorreVan.Common.ActionHandler;
  using SecurityStatusServer;

  public class SecurityApplication : INotifyPropertyChanged
  {
    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    protected void NotifyPropertyChanged(String name)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
        PropertyChanged(this, new PropertyChangedEventArgs(name));
    }

    #endregion

    #region properties

    // status: general status of the security application
    AppStatus status;
    public AppStatus Status
    {
      get { return status; }
      set
      {
        if (status != value)
        {
          status = value;
          NotifyPropertyChanged("Status");
        }
      }
    }

    // state: extended status. GUI could bind to this property to show icon
    //			and color states.
    AppStatus state;
    public AppStatus State
    {
      get { return state; }
      set
      {
        if (state != value)
        {
          state = value;
          NotifyPropertyChanged("State");
        }
      }
    }

    // provider:  the company provides the security application
    string provider;
    public string Provider
    {
      get { return provider; }
      set
      {
        if (provider != value)
        {
          provider = value;
          NotifyPropertyChanged("Provider");
        }
      }
    }

    // launchApp
    IActionHandler launchApp;
    public IActionHandler LaunchApp
    {
      get { return launchApp; }
      set
      {
        if (launchApp != value)
        {
          launchApp = value;
          NotifyPropertyChanged("LaunchApp");
        }
      }
    }

    // launchParam
    object launchAppParam;
    /// <summary>
    /// Typed as object because its shape depends on the handler: subclasses store either a
    /// three-item list (server, command, GUID) or a one-item list holding an executable path.
    /// </summary>
    public object LaunchAppParam
    {
      get { return launchAppParam; }
      set
      {
        // This is a reference comparison, so assigning a new list always counts as a change, even
        // when its contents are equal.
        if (launchAppParam != value)
        {
          launchAppParam = value;
          NotifyPropertyChanged("LaunchAppParam");
        }
      }
    }

    // displayName
    string displayName;
    public string DisplayName
    {
      get { return displayName; }
      set
      {
        if (displayName != value)
        {
          displayName = value;
          NotifyPropertyChanged("DisplayName");
        }
      }
    }

    // productVersion
    string productVersion;
    public string ProductVersion
    {
      get { return productVersion; }
      set
      {
        if (productVersion != value)
        {
          productVersion = value;
          NotifyPropertyChanged("ProductVersion");
        }
      }
    }


    #endregion

    #region Symantec handling

    /// <summary>
    /// Same GUID value that GetSymantecProperty builds locally; subclasses pass this field as the
    /// third item of their launch parameters.
    /// </summary>
    protected Guid SYMANTECGUID = new Guid("{01D240BD-3AC3-4BA8-97CC-05ECDA98F47B}");

    /// <summary>
    /// Sends the command with zero and null as the extra request arguments and a fresh local GUID
    /// by ref, so the server never sees the shared field. A null server returns IS_ERR_GENERAL at
    /// once, with oResult left null.
    /// </summary>
    internal static IS_ERROR_CODES GetSymantecProperty(HPInternetSecurityStatus symantecServer, IS_STATUS_COMMANDS isStatusCommand, out object oResult)
    {
      IS_ERROR_CODES rc = IS_ERROR_CODES.IS_ERR_NONE;
      int aux1 = 0;
      object aux2 = null;
      oResult = null;
      Guid mSertifiGuid = new Guid("{01D240BD-3AC3-4BA8-97CC-05ECDA98F47B}");

      int errorCode;

      if (symantecServer == null)
      {
        return IS_ERROR_CODES.IS_ERR_GENERAL;
      }

      symantecServer.StatusRequest((int)isStatusCommand, aux1, aux2, ref mSertifiGuid,
                                    out oResult, out errorCode);

      // The server reports success through the out int, not through a return value; every caller
      // treats zero as success.
      rc = (IS_ERROR_CODES)errorCode;

      return rc;
    }

    internal static IS_ERROR_CODES GetSymantecProperty(HPInternetSecurityStatus symantecServer, IS_STATUS_COMMANDS isStatusCommand, out int iResult)
    {
      object oResult;
      IS_ERROR_CODES rc = GetSymantecProperty(
        symantecServer, isStatusCommand, out oResult);
      if ((int)rc == 0)
      {
        // On success the result is rendered as text and parsed, and unparseable text gives 0. On
        // any error code iResult is -1; for example, a null server gives IS_ERR_GENERAL and -1.
        int.TryParse(oResult.ToString(), out iResult);
      }
      else
        iResult = -1;
      return rc;
    }

    internal static IS_ERROR_CODES GetSymantecProperty(HPInternetSecurityStatus symantecServer, IS_STATUS_COMMANDS isStatusCommand, out string sResult)
    {
      object oResult;
      IS_ERROR_CODES rc = GetSymantecProperty(
        symantecServer, isStatusCommand, out oResult);
      if ((int)rc == 0)
      {
        sResult = oResult.ToString();
      }
      else
        sResult = string.Empty;
      return rc;
    }

    internal static IS_ERROR_CODES GetSymantecProperty(HPInternetSecurityStatus symantecServer, IS_STATUS_COMMANDS isStatusCommand, out IS_STATUS_CODES isResult)
    {
      object oResult;
      IS_ERROR_CODES rc = GetSymantecProperty(
        symantecServer, isStatusCommand, out oResult);
      if ((int)rc == 0)
      {
        // Unboxing cast: the server must return a boxed value of the enum's underlying type, or an
        // InvalidCastException is thrown.
        isResult = (IS_STATUS_CODES)oResult;
      }
      else
        isResult = IS_STATUS_CODES.IS_GEN_UNKNOWN;
      return rc;
    }

    internal static IS_ERROR_CODES GetSymantecProperty(HPInternetSecurityStatus symantecServer, IS_STATUS_COMMANDS isStatusCommand, out DateTime dtResult)
    {
      object oResult;
      IS_ERROR_CODES rc = GetSymantecProperty(
          symantecServer, isStatusCommand, out oResult);
      if ((int)rc == 0)
      {
        // Parses with the current culture and throws FormatException on unreadable text; an error
        // code gives DateTime.MinValue.
        dtResult = DateTime.Parse(oResult.ToString());
      }
      else
        dtResult = DateTime.MinValue;
      return rc;
    }

    internal bool NISInstalled(HPInternetSecurityStatus symantecServer)
    {
      bool bResult = false;
      int iResult;
      IS_ERROR_CODES rc = GetSymantecProperty(
          symantecServer, IS_STATUS_COMMANDS.IS_GET_INSTALLEDV, out iResult);
      // Only the return code matters and the integer is ignored, so any successful
      // IS_GET_INSTALLEDV query counts as installed.
      if ((int)rc == 0)
      {
        bResult = true;
      }
      return bResult;
    }

    internal bool N360Installed(HPInternetSecurityStatus symantecServer)
    {
      bool bResult = false;
      int iResult;
      IS_ERROR_CODES rc = GetSymantecProperty(
          symantecServer, IS_STATUS_COMMANDS.IS_GET_N360INSTALLEDV, out iResult);
      if ((int)rc == 0)
      {
        bResult = true;
      }
      return bResult;
    }

    /// <summary>
    ///   Returns:
    ///     NIS            - Norton Internet Security
    ///     N360           - Norton 360
    ///     WMI            - anything else
    /// </summary>
    internal SecurityProviderEnum GetSecurityProvider(HPInternetSecurityStatus symantecServer)
    {
      // The order matters. A null server, or no vendor product installed, falls back to WMI. Then
      // the first query that succeeds wins, so if both queries succeed the result is NIS.
      if (null == symantecServer)
      {
        return SecurityProviderEnum.WMI;
      }

      if (!SymantecActionHandler.IsSymantecProductInstalled(symantecServer))
      {
        return SecurityProviderEnum.WMI;
      }

      else if (NISInstalled(symantecServer))
      {
        return SecurityProviderEnum.NIS;
      }

      else if (N360Installed(symantecServer))
      {
        return SecurityProviderEnum.N360;
      }

      return SecurityProviderEnum.WMI;
    }
    #endregion

  } 
}
