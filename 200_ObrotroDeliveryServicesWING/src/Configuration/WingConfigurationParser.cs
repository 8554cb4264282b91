/*
 * Reads the WING configuration section, by default
 * "obrotro.deliveryservices/wing/wingConfigurations", and builds a WingManager from it. Each
 * failure is logged through DSWingLogger and then thrown as a ConfigurationErrorsException
 * carrying the same localised text. The section lookup runs before the try block, so errors for a
 * missing or wrong-type section reach the caller without being wrapped again as parsing errors.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Configuration.WING;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.WING.Helpers;

namespace Obrotro.DeliveryServices.WING.Configuration
{
    public class WingConfigurationParser
    {
        private const string DefaultSectionName = "obrotro.deliveryservices/wing/wingConfigurations";

        private readonly string sectionName;

        public WingConfigurationParser()
            : this(DefaultSectionName)
        {
        }

        public WingConfigurationParser(string sectionName)
        {
            this.sectionName = sectionName;
        }

        public WingManager CreateWingManager()
        {
            WingConfigurationSectionHandler configSectionHandler = GetWingSectionElement();
            try
            {
                return new WingManager(configSectionHandler);
            }
            catch (Exception e)
            {
                // A failure wrapped in a TargetInvocationException is logged and reported through
                // its inner exception, so the message names the underlying cause; if the inner
                // exception is null, the wrapper is kept.
                var tie = e as System.Reflection.TargetInvocationException;
                if (tie != null)
                {
                    e = tie.InnerException ?? e;
                }
                TraceHelper.Tracer.WriteError("Wing parsing error: {0}", e);
                // Logging happens before the throw, so the event is recorded even if the caller
                // catches the exception.
                DSWingLogger.LogWingConfigurationParsingError(sectionName, e);
                throw new ConfigurationErrorsException(DSWingLocaliser.WingConfigurationParsingError(sectionName, e));
            }
        }
        
        public WingConfigurationSectionHandler GetWingSectionElement()
        {
            return GetConfigurationSection(sectionName);
        }

        private static WingConfigurationSectionHandler GetConfigurationSection(string sectionName)
        {
            var section = ConfigurationUtil.GetSection(sectionName);
            // A missing section and a section of another handler type are told apart, logged with
            // different codes and thrown with different messages.
            if (section == null)
            {
                DSWingLogger.LogMissingWingConfigurationSection(sectionName);
                throw new ConfigurationErrorsException(DSWingLocaliser.MissingWingConfigurationSection(sectionName));

            }
            var wingConfigurationSectionHandler = section as WingConfigurationSectionHandler;
            if (wingConfigurationSectionHandler == null)
            {
                DSWingLogger.LogInvalidWingConfigurationSection(sectionName);
                throw new ConfigurationErrorsException(DSWingLocaliser.InvalidWingConfigurationSection(sectionName));
            }
            return wingConfigurationSectionHandler;
        }
    }
}
