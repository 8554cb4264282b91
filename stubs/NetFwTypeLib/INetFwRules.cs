// Stand-in: the rules of the Windows firewall policy.
using System.Collections;

namespace NetFwTypeLib
{
    public interface INetFwRules : IEnumerable
    {
        int Count { get; }
        void Add(INetFwRule rule);
        void Remove(string name);
        INetFwRule Item(string name);
    }
}
