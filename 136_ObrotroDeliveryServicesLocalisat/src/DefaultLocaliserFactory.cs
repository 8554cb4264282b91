using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obrotro.DeliveryServices.Localisation.Interfaces;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// A localiser factory for providing <see cref="ILocaliser"/> instances working on a resource provider
    /// </summary>
    public class DefaultLocaliserFactory:ILocaliserFactory
    {
        /// <summary>
        /// Initialises a new instance of <see cref="DefaultLocaliserFactory"/> with a resource provider.
        /// </summary>
        /// <param name="resourceProvider">A resource provider</param>
        public DefaultLocaliserFactory(ILocalisedResourceProvider resourceProvider)
        {
            // This provider is shared by every localiser the factory creates.
            ResourceProvider = resourceProvider;
        }

        /// <summary>
        /// The resource provider in use in the <see cref="ILocaliser"/> instances
        /// </summary>
        public ILocalisedResourceProvider ResourceProvider
        {
            get; private set;
        }

        /// <summary>
        /// Gets a localiser for a set of locales
        /// </summary>
        /// <param name="cultures">The preferred locales</param>
        /// <returns>An <see cref="ILocaliser"/> with the given resource provider and locales</returns>
        public ILocaliser Create(IEnumerable<CultureInfo> cultures)
        {
            // A null sequence makes the localiser constructor throw ArgumentNullException; a null
            // entry makes it throw ArgumentException.
            return new DefaultLocaliser(this.ResourceProvider, cultures);
        }

        /// <summary>
        /// Gets a localiser for a set of locales identified as strings
        /// </summary>
        /// <remarks>
        /// The locale strings will be converted to appropriate <see cref="CultureInfo"/> objects
        /// </remarks>
        /// <param name="locales">A set of preferred locales</param>
        /// <returns>An <see cref="ILocaliser"/> with the given resource provider and locales</returns>
        public ILocaliser Create(IEnumerable<string> locales)
        {
            // Unparseable codes are dropped, so an all-invalid list gives a localiser with no
            // cultures that only reads default files. The query is lazy and the localiser
            // constructor enumerates it more than once, so GetCulture runs again on each pass.
            var cultures = locales.Select(locale => LocaleUtilities.GetCulture(locale)).Where(culture => culture != null);
            return this.Create(cultures);
        }

        /// <summary>
        /// Gets a <see cref="ILocaliser"/> that will work on a single preferred locale string
        /// </summary>
        /// <remarks>
        /// Convenience method to making a <see cref="ILocaliser"/> for a single locale
        /// </remarks>
        /// <param name="locale">The preferred locale</param>
        /// <returns>An <see cref="ILocaliser"/> with the given resource provider and locale set</returns>
        public ILocaliser Create(string locale)
        {
            // Goes through the string list path, so an invalid code raises no exception and just
            // yields an empty culture list.
            return this.Create(new[] { locale });
        }

        /// <summary>
        /// Gets a <see cref="ILocaliser"/> that will work on a single preferred locale as a <see cref="CultureInfo"/> instance
        /// </summary>
        /// <remarks>
        /// Convenience method to making a <see cref="ILocaliser"/> for a single locale
        /// </remarks>
        /// <param name="culture">The preferred locale</param>
        /// <returns>An <see cref="ILocaliser"/> with the given resource provider and locale set</returns>
        public ILocaliser Create(CultureInfo culture)
        {
            // A null culture reaches the localiser, which throws ArgumentException.
            return this.Create(new[] { culture });
        }
    }
}
