using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Localisation.Interfaces;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// Performs the every day localisation task, give it a resource provider and a supported set of locales, then over time
    /// call <see cref="GetString(string)"/> (or its one parameter variants), giving it strings IDs and optional string format
    /// parameters and it'll give you back formatted strings in the locale it was constructed with.
    /// </summary>
    public class DefaultLocaliser : ILocaliser
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        private readonly List<CultureInfo> desiredCultures;

        private readonly ILocalisedResourceProvider provider;

        /// <summary>
        /// Initialises an instance of the <see cref="DefaultLocaliser"/> with a resource provider and a set of locales
        /// </summary>
        /// <param name="resourceProvider">The resource provider</param>
        /// <param name="locales">The PREFERRED LOCALES</param>
        public DefaultLocaliser(ILocalisedResourceProvider resourceProvider, IEnumerable<CultureInfo> locales)
        {
            if (locales == null)
            {
                throw new ArgumentNullException("locales");
            }

            // A null entry is refused up front instead of silently contributing no cultures to the
            // lookup list.
            if (locales.Any(locale => locale == null))
            {
                throw new ArgumentException("locales");
            }

            if (resourceProvider == null)
            {
                throw new ArgumentNullException("resourceProvider");
            }

            this.provider = resourceProvider;
            // The culture list is expanded once here, so every lookup reuses the same ordered
            // list.
            this.desiredCultures = ConstructFullOrderedCultureList(locales);
        }

        /// <summary>
        /// Initialises an instance of the <see cref="DefaultLocaliser"/> with a resource provider and a preferred locale
        /// </summary>
        /// <param name="resourceProvider">The resource provider</param>
        /// <param name="locale">A single preferred locale</param>
        public DefaultLocaliser(ILocalisedResourceProvider resourceProvider, CultureInfo locale)
        {
            if (locale == null)
            {
                throw new ArgumentNullException("locale");
            }

            this.provider = resourceProvider;
            // A single culture is expanded with its parents exactly as the list form does.
            this.desiredCultures = ConstructFullOrderedCultureList(new[] { locale });
        }

        /// <summary>
        /// Gets the localised string that is optimal for the locales provided in the constructor
        /// </summary>
        /// <param name="key">The resource ID</param>
        /// <returns>
        /// The localised string, or the <paramref name="key"/> on failure
        /// </returns>
        public string GetString(string key)
        {
            return this.GetString(key, null);
        }

        /// <summary>
        /// Gets the localised string that is optimal for the locales provided in the constructor, formatted using the <see cref="System.String.Format()"/>
        /// </summary>
        /// <param name="key">The resource ID</param>
        /// <param name="parameters">A set of string format parameters</param>
        /// <returns>
        /// The localised string, and formatted using <see cref="System.String.Format()"/> or the <paramref name="key"/> on failure
        /// </returns>
        public string GetString(string key, params object[] parameters)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            string localised;
            // A missing key returns the key itself, so callers always get displayable text.
            if (!this.provider.TryGetString(this.desiredCultures, key, out localised))
            {
                Tracer.WriteWarning("Failed to find localised string for key '{0}'", key);
                return key;
            }

            // just return the raw string, which may be empty
            if (parameters == null || parameters.Length == 0)
            {
                return localised;
            }

            // A malformed format string or too few parameters throws FormatException; it is logged
            // and the key is returned instead of propagating.
            try
            {
                return string.Format(localised, parameters);
            }
            catch (FormatException fe)
            {
                Tracer.WriteError("Failed to format message for key '{0}' correctly, format string '{1}', {2} parameters: {3}", key, localised, parameters.Length, fe);
            }

            return key;
        }

        /// <summary>
        /// Each culture is followed by its parents, then duplicates dropped, e.g. fr-CA, fr-FR
        /// expands to fr-CA, fr, fr-FR, fr and ends as fr-CA, fr, fr-FR.
        /// </summary>
        private static List<CultureInfo> ConstructFullOrderedCultureList(IEnumerable<CultureInfo> rawLocales)
        {
            // expand the hierarchy of the locales
            IEnumerable<CultureInfo> allCultures = rawLocales.SelectMany(rawLocale => LocaleUtilities.EnumerateCultureHierarchy(rawLocale));

            // remove doubles, EXPENSIVE!
            return RemoveDuplicatesPreservingFirstOccurance(allCultures);
        }

        /// <summary>
        /// Keeps the first position of each value, so an earlier preference is never pushed behind
        /// a later one.
        /// </summary>
        private static List<T> RemoveDuplicatesPreservingFirstOccurance<T>(IEnumerable<T> values)
        {
            List<T> processedValues = new List<T>();

            foreach (T value in values)
            {
                if (!processedValues.Contains(value))
                {
                    processedValues.Add(value);
                }
            }

            return processedValues;
        }
    }
}
