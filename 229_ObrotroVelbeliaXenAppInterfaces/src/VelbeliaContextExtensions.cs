/*
 * Adds a context extension that returns the engine's first extension implementing IRoleProvider.
 */
using Obrotro.Velbelia.Common;
using System.Linq;

namespace Obrotro.Velbelia.XenApp.Interfaces
{
    public static class VelbeliaContextExtensions
    {
        public static IRoleProvider GetRoleProvider(this IVelbeliaContext context)
        {
            // First throws InvalidOperationException when no extension matches; when several
            // match, the earliest in list order is used.
            VelbeliaExtension extension = context.Engine.ExtensionList.First(ext => ext is IRoleProvider);
            return extension as IRoleProvider;
        }
    }
}
