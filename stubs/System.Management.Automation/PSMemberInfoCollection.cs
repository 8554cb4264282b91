// Stand-in for the Windows PowerShell hosting API: the members of a PSObject; a name is looked up
// ignoring case, and a missing one gives null.
using System.Collections.Generic;

namespace System.Management.Automation
{
    public class PSMemberInfoCollection<T> where T : PSMemberInfo
    {
        private readonly List<T> members = new List<T>();

        public T this[string name]
        {
            get { return members.Find(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public void Add(T member)
        {
            members.Add(member);
        }
    }
}
