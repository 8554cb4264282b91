/*
 * Base for configuration elements that expose their configuration properties as a flat string
 * dictionary, computed fresh by DictionaryProviderHelper on every ToDictionary call.
 */
using System.Collections.Generic;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Configuration.Abstractions
{
    public abstract class DictionaryConfigurationElement : ConfigurationElement, IDictionaryProvider
    {
        #region Implementation of IDictionaryProvider

        public IDictionary<string, string> ToDictionary()
        {
            var dict = DictionaryProviderHelper.GetDictionary(this);
            return dict;
        }

        #endregion
    }
}
