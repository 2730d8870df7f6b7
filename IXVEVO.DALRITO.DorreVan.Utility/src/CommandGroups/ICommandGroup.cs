namespace IXVEVO.DALRITO.DorreVan.Utility.CommandGroups
{
    /// <summary>
    /// The group a command handler belongs to (ICommandHandler.CommandGroup).
    /// </summary>
    public interface ICommandGroup
    {
    }
}
