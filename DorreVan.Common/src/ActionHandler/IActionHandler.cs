/*
 * Handler contract: a WPF ICommand that also runs asynchronously with a success callback and names
 * its type.
 */
using System.Windows.Input;

namespace DorreVan.Common.ActionHandler
{
    public delegate void ActionDoneHandlerType(ActionDoneEventArgs args);

    public delegate void AsyncExecuteCall(object parameter);

    public interface IActionHandler : ICommand
    {
        void ExecuteAsync(object parameter, ActionDoneHandlerType callBack);
        string ActionType { get; }
    }
}
