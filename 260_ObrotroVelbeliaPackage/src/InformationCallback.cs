using System.Linq;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Defines a method which is called when some information
    /// is sent back from a package.
    /// </summary>
    /// <param name="packageId">The package id.</param>
    /// <param name="message">The information text.</param>
    public delegate void InformationCallback(string packageId, string message);
}
