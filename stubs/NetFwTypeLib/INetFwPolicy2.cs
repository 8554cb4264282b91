// Stand-in: the Windows firewall policy.
namespace NetFwTypeLib
{
    public interface INetFwPolicy2
    {
        int CurrentProfileTypes { get; }
        INetFwRules Rules { get; }
        bool get_FirewallEnabled(NET_FW_PROFILE_TYPE2_ profileType);
    }
}
