using System;

namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// Arguments of the package started, finished and failed events of a user interface.
    /// </summary>
    public class PackageEventArgs : EventArgs
    {
    }
}
