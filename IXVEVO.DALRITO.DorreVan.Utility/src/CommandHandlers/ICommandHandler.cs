/*
 * Defines a handler that acts on command data passed by reference, which it may replace, and has a
 * settable command group.
 */
namespace IXVEVO.DALRITO.DorreVan.Utility.CommandHandlers
{
    public interface ICommandHandler
    {
        void Execute(ref object commandData);
        CommandGroups.ICommandGroup CommandGroup { get; set; }
    }
}
