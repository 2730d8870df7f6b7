using System;
using System.Windows.Input;

namespace DorreVan.Common.ActionHandler
{
    public abstract class ActionHandlerBase : IActionHandler
    {
        #region IActionHandler methods
        void IActionHandler.ExecuteAsync(object parameter, ActionDoneHandlerType callBack)
        {
            AsyncExecuteCall exeCall = Execute;

            exeCall.BeginInvoke(parameter, null, null);
            if (callBack != null)
            {
                callBack(new ActionDoneEventArgs(true));
            }
        }
        #endregion

        #region ICommand methods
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
