/*
 * Flag values that say how an already running instance is handled; the nonzero values combine
 * bitwise.
 */
using System;

namespace DorreVan.Common.VersionManager
{
    /// <summary>
    /// Activate level for the running instance
    /// </summary>
    [Flags]
    public enum AppActivate
    {
        /// <summary>
        /// Zero means no bit is set, so HasFlag(ShutDownRunningInstance) is always true.
        /// </summary>
        ShutDownRunningInstance = 0,
        ActivateRunningInstance = 1,
        ActivateDefaultPillar = 2,
        ActivatePreference = 4
    };
}
