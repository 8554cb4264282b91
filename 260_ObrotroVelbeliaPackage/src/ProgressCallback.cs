using System.Linq;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Defines a method which is called when progress updates are received
    /// from an install.
    /// </summary>
    /// <param name="packageId">The package id.</param>
    /// <param name="progress">The progress amount.</param>
    /// <param name="total">The total amount.</param>
    public delegate void ProgressCallback(string packageId, int progress, int total);
}
