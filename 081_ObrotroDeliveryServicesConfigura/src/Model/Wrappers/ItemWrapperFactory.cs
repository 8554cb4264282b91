/*
 * Picks the wrapper type for a configuration object by its runtime type. Collections and sections
 * are tested before the general ConfigurationElement case because both derive from
 * ConfigurationElement and would otherwise get the plain element wrapper. Null and every other
 * type fall through to ObjectWrapper.
 */
using System.Configuration;
using System.Configuration.Provider;
using Obrotro.DeliveryServices.ConfigurationProvider;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public static class ItemWrapperFactory
    {
        public static IItemWrapper Create(object obj, string name)
        {
            if( obj is ConfigurationElementCollection)
            {
                return new ConfigurationElementCollectionWrapper((ConfigurationElementCollection) obj, name);
            }
    
            if( obj is ConfigurationSection)
            {
                return new ConfigurationSectionWrapper((ConfigurationSection) obj, name);
            }

            if ( obj is ConfigurationSectionGroup)
            {
                return new ConfigurationSectionGroupWrapper((ConfigurationSectionGroup) obj, name);
            }

            if (obj is ConfigurationElement)
            {
                return new ConfigurationElementWrapper((ConfigurationElement) obj, name);
            }
            // A null obj matches none of the "is" tests, so null values also become ObjectWrapper
            // leaves.
            return new ObjectWrapper(obj, name);
        }
    }
}
