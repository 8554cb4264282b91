using Obrotro.Velbelia.Common;
using System.Linq;

namespace Obrotro.Velbelia.XenApp.Interfaces
{
    public static class VelbeliaContextExtensions
    {
        public static IRoleProvider GetRoleProvider(this IVelbeliaContext c)
        {
            // First throws InvalidOperationException when no extension implements IRoleProvider;
            // with several, the earliest in ExtensionList wins.
            VelbeliaExtension extension = c.Engine.ExtensionList.First(ext => ext is IRoleProvider);
            return extension as IRoleProvider;
        }
    }
}
