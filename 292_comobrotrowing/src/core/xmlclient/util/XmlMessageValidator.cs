/*
 * Contract for deciding whether an XML message request is acceptable.
 */
using com.obrotro.xml.rt;

namespace com.obrotro.wing.core.xmlclient.util
{
    public interface XmlMessageValidator
    {
        bool isValid(XmlMessage request);
    }
}
