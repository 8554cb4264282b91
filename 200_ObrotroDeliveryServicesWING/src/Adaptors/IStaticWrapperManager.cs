/*
 * Declares a lookup that returns a configured static wrapper by name.
 */
using System.Xml.Schema;
using System.Xml.XPath;
using com.obrotro.wing.core;
using com.obrotro.wing.config;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    public interface IStaticWrapperManager
    {
        IStaticWrapper GetStaticWrapper(string name);
    }
}
