/*
 * Help search action that shows search results in a new help pane for a string parameter or for
 * the first element of a string array.
 */
using DorreVan.Common.Interfaces;
using DorreVan.Common;


namespace DorreVan.Common.ActionHandler
{
    public class CHlpSearchActionHandler : ActionHandlerBase
    {
        public const string ACTION_TYPE = "helpSearch";

        public override void Execute(object parameter)
        {
            string[] myparams = parameter as string[];
            HelpPane.HxHelpPane ph = new HelpPane.HxHelpPaneClass();
            // A null parameter falls to the array branch and throws NullReferenceException, which
            // is not caught here.
            if (myparams == null && parameter != null)
                ph.DisplaySearchResults((string)parameter);
            else
                ph.DisplaySearchResults(myparams[0]);
        }

        #region IActionHandler Members
        public override string ActionType
        {
            get { return ACTION_TYPE; }
        }
        #endregion

    }
}
