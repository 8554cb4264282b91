// Stand-in: the principal store of this machine: its local groups are the files of the NetAPI32
// stand-in, in the folder LOCAL_GROUPS_ROOT names (by default LocalGroups in the user's local
// application data), one file a group.
using System.IO;

namespace System.DirectoryServices.AccountManagement
{
    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType)
        {
            string root = Environment.GetEnvironmentVariable("LOCAL_GROUPS_ROOT");
            GroupsFolder = string.IsNullOrEmpty(root)
                ? Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? ".", ".local", "share", "LocalGroups")
                : root;
        }

        internal string GroupsFolder { get; private set; }

        public void Dispose()
        {
        }
    }
}
