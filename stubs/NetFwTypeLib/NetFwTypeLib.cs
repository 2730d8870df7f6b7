// Stand-in for the Windows firewall manager's COM type library (NetFwTypeLib): the interfaces the
// firewall monitor (014) reads through "HNetCfg.FwMgr". No firewall manager is registered here,
// so creating it fails and the monitor reports that the firewall needs attention.
namespace NetFwTypeLib
{
    public interface INetFwProfile
    {
        bool FirewallEnabled { get; }
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
    }
}
