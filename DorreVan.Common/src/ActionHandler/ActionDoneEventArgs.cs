/*
 * Completion data for an asynchronously run action, built with its success flag.
 */
using System;

namespace DorreVan.Common.ActionHandler
{
    public class ActionDoneEventArgs : EventArgs
    {
        private bool retValue;

        public ActionDoneEventArgs(bool _ret_value)
        {
            retValue = _ret_value;
        }
    }
}
