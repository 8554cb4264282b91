/*
 * The signer the parser returns when signing is off; it gives the text back unchanged.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    public class NullIcaFileSigner : IIcaFileSigner
    {
        public string Sign(string icaFile)
        {
            return icaFile;
        }
    }
}
