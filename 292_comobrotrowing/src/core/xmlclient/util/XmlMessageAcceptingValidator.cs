/*
 * Message validator that reports every request as valid without looking at its contents.
 */
using com.obrotro.xml.rt;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.core.xmlclient.util
{
    public class XmlMessageAcceptingValidator : XmlMessageValidator
    {
        public bool isValid(XmlMessage request)
        {
            return true;
        }
    }
}
