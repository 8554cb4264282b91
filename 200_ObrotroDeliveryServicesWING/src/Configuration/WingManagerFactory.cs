/*
 * Builds a WingManager from a configuration element and accepts only a
 * WingConfigurationSectionHandler; the class is marked obsolete in favour of
 * WingConfigurationParser.
 */
using System;
using Obrotro.DeliveryServices.Configuration.Interfaces;
using Obrotro.DeliveryServices.Configuration.WING;
using System.Configuration;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.WING.Configuration
{
    [Obsolete("Use WingConfigurationParser")]
    public class WingManagerFactory : IConfiguredObjectFactory
    {
        public object CreateObject(ConfigurationElement wingSectionElement)
        {
            // A null element and an element of any other type are both traced as errors before the
            // throw, so callers get an exception and never a null manager.
            if(wingSectionElement == null)
            {
                TraceHelper.Tracer.WriteError("Obrotro.DeliveryServices.WING.Configuration.WingManagerFactory given null parameter");
                throw new System.ArgumentNullException("wingSectionElement");
            }
            var wingSection = wingSectionElement as WingConfigurationSectionHandler;
            if (wingSection == null)
            {
                TraceHelper.Tracer.WriteError("Obrotro.DeliveryServices.WING.Configuration.WingManagerFactory given non WingConfigurationSectionHandler parameter");
                // ArgumentOutOfRangeException marks a wrong element type here, not a numeric
                // range.
                throw new System.ArgumentOutOfRangeException("wingSectionElement");
            }
            return new WingManager(wingSection);
        }
    }
}
