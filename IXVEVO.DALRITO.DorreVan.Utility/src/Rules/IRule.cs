/*
 * Defines a rule that returns a boolean for command data passed by reference, which
 * implementations may replace.
 */
namespace IXVEVO.DALRITO.DorreVan.Utility.Rules
{
    public interface IRule
    {
       bool Run(ref object commandData);
    }
}
