/*
 * Builds a one-line description of a configuration element for trace messages. It gives "<NULL>"
 * for a null element, uses the element's ToString when there is no element information, and
 * otherwise gives its type, line and source file.
 */
using System.Configuration;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public static class ElementTraceUtil
    {
        [Localizable(false)]
        public static string ElementDescription(this ConfigurationElement element)
        {
            string result;
            if (element == null)
            {
                result = "<NULL>";
            }
            else if (element.ElementInformation == null)
            {
                result = string.Format("ConfigurationElement: '{0}'", element);
            }
            else
            {
                var info = element.ElementInformation;
                result = string.Format("ConfigurationElement of type '{0}' at line {1} of '{2}'", info.Type.FullName, info.LineNumber, info.Source);
            }
            return result;
        }

    }
}
