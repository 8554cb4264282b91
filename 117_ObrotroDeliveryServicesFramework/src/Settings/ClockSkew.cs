using System;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Framework.Settings
{
    /// <summary>
    /// The clock skew time tolerated on the system.
    /// </summary>
    public static class ClockSkew
    {
        /// <summary>
        /// Name of the value in the Platform key.
        /// </summary>
        [Localizable(false)]
        public static readonly string ValueName = "ClockSkew";

        /// <summary>
        /// Gets or sets the network skew (tolerance) allowed.
        /// </summary>
        public static TimeSpan Allowed
        {
            get { return GetClockSkew(); }
            // The setter stores TimeSpan's default string form, e.g. 00:05:00, which the getter's
            // TryParse reads back.
            set { SetClockSkew(value); }
        }

        /// <summary>
        /// Gets the clock skew from the registry.
        /// </summary>
        /// <returns>The stored timespan skew.</returns>
        private static TimeSpan GetClockSkew()
        {
            // Set our inital out value to our fallback/default value.
            TimeSpan skew = TimeSpan.Zero;

            // Get the unparsed skew value from the registry.
            string value = CoreUtilities.StoreFrontRegistry.GetPlatformProperty(ValueName) as string;

            // Try to parse that value into a timespan, 
            // and if thats successful, use it as our return value.
            TimeSpan parsed;
            // Missing, empty, unparsable and negative values all give zero. For example,
            // "00:05:00" gives five minutes and "-00:05:00" gives zero.
            if ((!string.IsNullOrEmpty(value)) && (TimeSpan.TryParse(value, out parsed)) && (parsed >= TimeSpan.Zero))
            {
                skew = parsed;
            }

            // Return the skew.
            return skew;
        }

        /// <summary>
        /// Persists the accepted clock skew to the registry.
        /// </summary>
        /// <param name="skew">The new clock skew value.</param>
        private static void SetClockSkew(TimeSpan skew)
        {
            // Check the value is in range.
            if (skew < TimeSpan.Zero)
            {
                // Negative values are refused, matching the getter, which would read them back as
                // zero.
                throw new ArgumentOutOfRangeException("skew");
            }

            // Save the new skew value.
            CoreUtilities.StoreFrontRegistry.SetPlatformProperty(ValueName, skew.ToString());
        }
    }
}
