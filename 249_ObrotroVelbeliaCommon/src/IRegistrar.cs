/*
 * Contract that returns a package's data as string pairs, looked up by id.
 */
using System.Collections.Generic;

namespace Obrotro.Velbelia.Common
{
    public interface IRegistrar
    {
        Dictionary<string, string> GetPackageData(string packageId);
    }
}
