/*
 * Declares one method mapping ICA file text to a returned string.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    public interface IIcaFileSigner
    {
        string Sign(string icaFile);
    }
}
