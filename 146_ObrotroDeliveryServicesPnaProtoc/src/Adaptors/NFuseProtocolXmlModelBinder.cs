namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors
{
    using com.obrotro.xml.rt;

    /// <summary>
    /// Binds an action parameter to the NFuse protocol message that the request body holds.
    /// </summary>
    public class NFuseProtocolXmlModelBinder : WingProtocolsXmlModelBinderBase<NFuseProtocol.NFuseProtocolMarshaller>
    {
        protected override XmlMessage Marshall(byte[] convertedBody)
        {
            return Marshaller.ParseXmlBytes(convertedBody);
        }
    }
}
