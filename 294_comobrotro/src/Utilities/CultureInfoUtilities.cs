using System;
using System.Globalization;

namespace Utilities
{
    public static class CultureInfoUtilities
    {
        /// <summary>
        /// The culture of that name (such as "en" or "de-DE"), or null when the name is null, empty
        /// or unknown.
        /// </summary>
        public static CultureInfo Parse(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            try
            {
                return CultureInfo.GetCultureInfo(name);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
