/*
 * Reads icon data from a location; callers treat null as failure.
 */
using com.obrotro.wing;

namespace Obrotro.DeliveryServices.GenericApplications
{
    public interface IImageReader
    {
        IcoData ReadIcoData(string location);
    }
}
