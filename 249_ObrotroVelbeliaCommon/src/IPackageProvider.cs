/*
 * Contract for filtering packages by a predicate and refreshing them.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.Velbelia.Common
{
    public interface IPackageProvider
    {
        IEnumerable<IPackage> GetPackagesWhere(Predicate<IPackage> theyMatch);
        void Refresh();
    }
}
