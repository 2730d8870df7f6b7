/*
 * Handles the marketSearch action. It takes one search string and asks the view changer to show
 * its pillar in the dock view, activated by parameter with that string.
 */
using System;
using DorreVan.Common.Interfaces;

namespace DorreVan.Common.ActionHandler
{
    public class MarketSearchAction : ActionHandlerBase
    {
        public const string ACTION_TYPE = "marketSearch";

        private string pillarUid;
        private IViewChanger viewChanger;

        public MarketSearchAction(string pillarUid, IViewChanger viewChanger)
        {
            this.pillarUid = pillarUid;
            this.viewChanger = viewChanger;
        }

        public override void Execute(object parameter)
        {
            string[] myparams = null;

            // A single value is wrapped in a one-item array so both forms meet the length check
            // below. A value that is neither a string nor a string array fails the cast with
            // InvalidCastException.
            if (parameter is string[])
                myparams = parameter as string[];
            else
                myparams = new string[] { (string)parameter };

            if (myparams == null)
                return;

            // An array of any other length, including an empty one, is rejected.
            if (myparams.Length != 1)
                throw new InvalidCastException("marketSearch handler requires string parameter");

            // search criteria
            string myParam = myparams[0];

            // invoke the pillar view with a search param
            viewChanger.ActivateState(new ViewStateArgs(
                                        AppViewMode.DOCKVIEW,
                                            AppViewMode.ACTBYPARAM,
                                                pillarUid,
                                                    myParam));
        }

        #region IActionHandler Members
        public override string ActionType
        {
            get
            {
                return ACTION_TYPE;
            }
        }
        #endregion
    }
}
