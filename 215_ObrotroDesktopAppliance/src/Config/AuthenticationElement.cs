/*
 * Groups the sign-in settings into a token lifetime attribute and two optional child elements, one
 * per sign-in method. Each is exposed as a read-only typed property.
 */
using System;
using System.Configuration;

namespace Obrotro.DesktopAppliance.Config
{
    /// <summary>
    /// How users sign in: the lifetime of the tokens asked for, and the explicit forms and
    /// certificate (smart card) methods.
    /// </summary>
    public class AuthenticationElement : ConfigurationElement
    {
        private const string TokenLifeTimeAttribute = "tokenLifeTime";
        private const string ExplicitFormsElementName = "explicitForms";
        private const string CertificateElementName = "certificate";

        /// <summary>
        /// The string default converts to a TimeSpan of eight hours. The validator rejects zero or
        /// negative spans, such as "00:00:00", when the section loads.
        /// </summary>
        [ConfigurationProperty(TokenLifeTimeAttribute, IsRequired = false, DefaultValue = "08:00:00")]
        [PositiveTimeSpanValidator]
        public TimeSpan TokenLifeTime
        {
            get { return (TimeSpan)base[TokenLifeTimeAttribute]; }
        }

        /// <summary>
        /// Optional child; the forms and certificate elements are read independently, so both
        /// methods can be configured at once.
        /// </summary>
        [ConfigurationProperty(ExplicitFormsElementName, IsRequired = false)]
        public ExplicitFormsElement ExplicitForms
        {
            get { return (ExplicitFormsElement)base[ExplicitFormsElementName]; }
        }

        [ConfigurationProperty(CertificateElementName, IsRequired = false)]
        public CertificateElement Certificate
        {
            get { return (CertificateElement)base[CertificateElementName]; }
        }
    }
}
