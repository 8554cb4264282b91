// Stand-in: a local group found by name in the machine's principal store (see PrincipalContext).
using System.IO;

namespace System.DirectoryServices.AccountManagement
{
    public class GroupPrincipal
    {
        private GroupPrincipal(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The group of that name, or null when the store has none.
        /// </summary>
        public static GroupPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            return File.Exists(Path.Combine(context.GroupsFolder, identityValue)) ? new GroupPrincipal(identityValue) : null;
        }
    }
}
