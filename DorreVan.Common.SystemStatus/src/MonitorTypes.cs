using System;

namespace DorreVan.Common.SystemStatus
{
    /// <summary>How a monitor works: while the user looks at it, in the background, or not at all.</summary>
    public enum MonitoringMode
    {
        // Interactive comes first: a monitor that no one has set a mode for yet is working.
        Interactive,
        Background,
        Off
    }

    /// <summary>A monitor whose work can be switched between the monitoring modes.</summary>
    public interface IPerfMonitor
    {
        void SetMode(MonitoringMode mode);

        MonitoringMode GetCurrentMode();
    }

    /// <summary>The state of a security application; the names are the Ids of its content blocks.</summary>
    public enum AppStatus
    {
        ENABLED,
        DISABLED,
        ATTENTION,
        NOT_INSTALLED,
        NOT_CONFIGURED,
        OFF
    }

    /// <summary>Where a security application's state comes from.</summary>
    public enum SecurityProviderEnum
    {
        NIS,
        N360,
        WMI,
        WINDOWSFIREWALL,
        DEFENDER
    }

    /// <summary>The battery's health, as the support library's battery check finds it.</summary>
    public enum BatteryHealth
    {
        UNAVAILABLE,
        UNKNOWN,
        OK,
        FAIR,
        REPLACE
    }

    /// <summary>A drive's free space against the storage monitor's thresholds.</summary>
    public enum SpaceStatus
    {
        OK,
        LOW,
        CRITICAL,
        READ_ONLY,
        NA
    }

    /// <summary>The primary connection's state: its kind and its quality; the names are the Ids of its content categories.</summary>
    public enum NetworkState
    {
        NO_CONFIG,
        NOT_CONNECTED,
        NARROW_OK,
        NARROW_FAIR,
        NARROW_BAD,
        BROAD_OK,
        BROAD_FAIR,
        BROAD_BAD,
        WIRELESS_OK,
        WIRELESS_FAIR,
        WIRELESS_BAD
    }

    public delegate void ConnectionChangedEventHandler(object sender, EventArgs e);
}
