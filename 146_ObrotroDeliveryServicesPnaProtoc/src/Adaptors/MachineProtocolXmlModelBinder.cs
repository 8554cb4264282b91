namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors
{
    using com.obrotro.xml.rt;

    /// <summary>
    /// Binds an action parameter to the machine control protocol message that the request body holds.
    /// </summary>
    public class MachineProtocolXmlModelBinder : WingProtocolsXmlModelBinderBase<MachineControlProtocol.MachineControlProtocolMarshaller>
    {
        protected override XmlMessage Marshall(byte[] convertedBody)
        {
            return Marshaller.ParseXmlBytes(convertedBody);
        }
    }
}
