// Stand-in: a rule of the Windows firewall, as the firewall type library names it.
namespace NetFwTypeLib
{
    public interface INetFwRule
    {
        string Name { get; set; }
        string Description { get; set; }
        string ApplicationName { get; set; }
        NET_FW_ACTION_ Action { get; set; }
        bool Enabled { get; set; }
    }
}
