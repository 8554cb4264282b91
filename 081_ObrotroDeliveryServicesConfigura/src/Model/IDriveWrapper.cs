/*
 * Abstraction of a drive that resolves a path string to an item wrapper and exposes the drive's
 * root path.
 */
using System.Management.Automation;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers;
using Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    public interface IDriveWrapper
    {
        IItemWrapper GetObject(string path);
        string Root {get;}
    }
}
