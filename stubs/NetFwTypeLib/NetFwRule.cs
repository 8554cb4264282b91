// Stand-in: a new Windows firewall rule, not yet added to the policy.
namespace NetFwTypeLib
{
    public class NetFwRule : INetFwRule
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ApplicationName { get; set; }
        public NET_FW_ACTION_ Action { get; set; }
        public bool Enabled { get; set; }
    }
}
