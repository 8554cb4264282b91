using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// Utility methods for dealing with locale strings
    /// </summary>
    public static class LocaleUtilities
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Looks up the given culture code catching and logging any errors.
        /// </summary>
        /// <param name="cultureCode">The culture code to get a <see cref="System.Globalization.CultureInfo"/> for</param>
        /// <returns>A <see cref="System.Globalization.CultureInfo"/> for the code, or null if it's not valid</returns>
        public static CultureInfo GetCulture(string cultureCode)
        {
            // Only letters, digits, '-' and '_' pass; anything else returns null without asking
            // CultureInfo.
            if (!IsValidCultureName(cultureCode))
            {
                Tracer.WriteInformation("Invalid culture string '{0}'", cultureCode);
                return null;
            }

            // jump through additional c# hoops
            string[] parts = cultureCode.Split('-');
            // Codes with more than two parts are cut to the first two, e.g. "en-GB-x" becomes
            // "en-GB" and "zh-Hant-TW" becomes "zh-Hant".
            if (parts.Length > 2)
            {
                cultureCode = string.Format("{0}-{1}", parts[0], parts[1]);
            }

            try
            {
                // Unknown names throw here; the exception is logged and turned into null so
                // callers only need a null check.
                return CultureInfo.GetCultureInfo(cultureCode);
            }
            catch (System.Exception e)
            {
                Tracer.WriteInformation("Invalid culture string '{0}': {1}", cultureCode, e);
                return null;
            }
        }

        /// <summary>
        /// Enumerates over a <see cref="System.Globalization.CultureInfo"/> and all its parents until invariant is reached
        /// </summary>
        /// <remarks>
        /// Correctly terminates if <see cref="System.Globalization.CultureInfo.InvariantCulture"/> is encountered
        /// </remarks>
        /// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> to enumerate</param>
        /// <returns>An enumeration of the <paramref name="culture"/> and all its parents, excluding the invariant culture</returns>
        public static IEnumerable<CultureInfo> EnumerateCultureHierarchy(CultureInfo culture)
        {
            // Stops before the invariant culture, so it never appears; e.g. en-GB yields en-GB
            // then en. The default file covers the invariant level.
            while (culture != null && culture != CultureInfo.InvariantCulture)
            {
                yield return culture;
                culture = culture.Parent;
            }
        }

        private static bool IsValidCultureName(string cultureName)
        {
            return !string.IsNullOrEmpty(cultureName) && cultureName.All(IsValidCultureCharacter);
        }

        private static bool IsValidCultureCharacter(char cultureChar)
        {
            return char.IsLetterOrDigit(cultureChar) || cultureChar == '-' || cultureChar == '_';
        }
    }
}
