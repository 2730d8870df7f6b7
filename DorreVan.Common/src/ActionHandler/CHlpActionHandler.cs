/*
 * Help action that creates a new help pane object and shows the topic named by a string parameter,
 * or by the first element of a string array. If DisplayTask throws ArgumentException, the same
 * text is shown as search results. Any other exception from DisplayTask is swallowed, including a
 * NullReferenceException from a null parameter.
 */
using System;
using DorreVan.Common.Interfaces;
using DorreVan.Common;

namespace DorreVan.Common.ActionHandler
{
    public class CHlpActionHandler : ActionHandlerBase
    {
        public const string ACTION_TYPE = "help";

        public override void Execute(object parameter)
        {
            string[] myparams = parameter as string[];
            HelpPane.HxHelpPane ph = new HelpPane.HxHelpPaneClass();
            try
            {
                if (myparams == null && parameter != null)
                    ph.DisplayTask((string)parameter);
                else
                    ph.DisplayTask(myparams[0]);
            }
            catch (ArgumentException)
            {
                // Exceptions raised here escape the method, because the empty catch below covers
                // only the try block.
                if (myparams == null && parameter != null)
                    ph.DisplaySearchResults((string)parameter);
                else
                    ph.DisplaySearchResults(myparams[0]);
            }
            catch {}
        }

        #region IActionHandler Members
        public override string ActionType
        {
            get { return ACTION_TYPE; }
        }
        #endregion
    }
}
