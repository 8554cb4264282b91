/*
 * Locates the gallaVik section at a configurable path and returns its settings, or a fresh empty
 * settings object when that path does not yield a GallaVikSection.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Parsers
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// Reads the gateway settings from the "obrotro.deliveryservices/gallaVik" section; without
    /// the section no gateway is trusted.
    /// </summary>
    public class GallaVikSettingsParser
    {
        public const string DefaultSectionPath = "obrotro.deliveryservices/gallaVik";

        private readonly string sectionPath;

        public GallaVikSettingsParser(string sectionPath)
        {
            // A null or empty path falls back to DefaultSectionPath, so both constructors end up
            // with a usable path.
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public GallaVikSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        public IGallaVikSettings CreateGallaVikSettings()
        {
            var section = ConfigurationUtil.GetSection(this.sectionPath) as GallaVikSection;
            if (section != null)
            {
                return section.GallaVikSettings;
            }

            // A missing section, or one of another type, gives an empty cluster map rather than
            // null, and leaves AllowsPasswordlessSso false.
            return new GallaVikSettingsBase { Clusters = new Dictionary<string, IGatewayCluster>() };
        }
    }
}
