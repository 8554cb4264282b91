/*
 * Declares a configuration collection of TrustSettingElement items that config files write as
 * trustSetting elements.
 */
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    [ConfigurationCollection(typeof(TrustSettingElement), AddItemName = TrustSettingElementName)]
    [OrderedCollection()]
    public class TrustSettingElementCollection : ConfigurationElementCollection<string, TrustSettingElement>
    {
        /// <summary>
        /// AddItemName reads this constant, so renaming it changes the element tag that every
        /// existing config file must use.
        /// </summary>
        private const string TrustSettingElementName = "trustSetting";

        public TrustSettingElementCollection()
        {

        }
    }
}
