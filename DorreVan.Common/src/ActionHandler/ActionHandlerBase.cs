/*
 * Base for action handlers, where subclasses supply Execute and ActionType and the base adds
 * asynchronous running with a success report. ExecuteAsync starts Execute on a thread-pool thread
 * through delegate BeginInvoke. When it finishes, the completion delegate on that worker ends the
 * call and passes true or false to the caller's callback.
 */
using System;
using System.Windows.Input;

namespace DorreVan.Common.ActionHandler
{
    public abstract class ActionHandlerBase : IActionHandler
    {
        #region IActionHandler methods
        /// <summary>
        /// Explicit implementation, so it is reachable only through an IActionHandler reference. A
        /// null callback means the result is dropped, and an exception from Execute is reduced to
        /// false.
        /// </summary>
        void IActionHandler.ExecuteAsync(object parameter, ActionDoneHandlerType callBack)
        {
            AsyncExecuteCall exeCall = Execute;

            exeCall.BeginInvoke(parameter, delegate(IAsyncResult result)
            {
                // The action has run: ending the call tells whether it threw.
                bool done = true;
                try
                {
                    exeCall.EndInvoke(result);
                }
                catch (Exception)
                {
                    done = false;
                }
                if (callBack != null)
                {
                    callBack(new ActionDoneEventArgs(done));
                }
            }, null);
        }
        #endregion

        #region ICommand methods
        /// <summary>
        /// Returns true unless a subclass overrides it, so command sources never disable these
        /// actions.
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);

        public event EventHandler CanExecuteChanged;
        #endregion
        public abstract string ActionType { get; }
    }
}
