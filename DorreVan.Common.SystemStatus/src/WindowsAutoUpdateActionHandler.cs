/*
 * Opens the Windows Update settings dialog from the Automatic Updates object passed in;
 * SecurityManager registers it by default under windowsautoupdate.
 */
using System.Collections.Generic;
using DorreVan.Common.ActionHandler;
using WUApiLib;

namespace DorreVan.Common.SystemStatus
{
    /// <summary>
    /// Class to handle the windowsautoupdate action
    /// </summary>
    public class WindowsAutoUpdateActionHandler : ActionHandlerBase
    {
        public const string ACTION_TYPE = "windowsautoupdate";

        /// <summary>
        /// Constructor
        /// </summary>
        public WindowsAutoUpdateActionHandler() { }

        /// <summary>
        /// Calls the Windows Update Settings Control Panel SettingsDialog 
        /// </summary>
        /// <param name="_parameter"></param>
        public override void Execute(object _parameter)
        {
            // The first list item must be an AutomaticUpdatesClass from the Windows Update Agent
            // API, or the cast throws; any other items are ignored.
            List<object> parameterList = (List<object>)_parameter;
            AutomaticUpdatesClass automaticUpdates = (AutomaticUpdatesClass)parameterList[0];

            automaticUpdates.ShowSettingsDialog();
        }

        public override string ActionType
        {
            get { return ACTION_TYPE; }
        }
    }
}
