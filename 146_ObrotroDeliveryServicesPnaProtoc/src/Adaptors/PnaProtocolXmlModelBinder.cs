namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors
{
    using com.obrotro.xml.rt;

    /// <summary>
    /// Binds an action parameter to the PNAgent protocol message that the request body holds.
    /// </summary>
    public class PnaProtocolXmlModelBinder : WingProtocolsXmlModelBinderBase<PNAgentProtocol.PNAgentProtocolMarshaller>
    {
        protected override XmlMessage Marshall(byte[] convertedBody)
        {
            return Marshaller.ParseXmlBytes(convertedBody);
        }
    }
}
