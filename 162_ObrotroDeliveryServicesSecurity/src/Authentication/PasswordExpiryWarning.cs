/*
 * Records how many days remain before a password expires and the moment that falls on, counted
 * from SystemTime.Now.
 */
using System;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Security.Authentication
{
    public class PasswordExpiryWarning
    {
        private int DaysUntilPasswordExpires;

        public PasswordExpiryWarning() : this(0)
        {
        }

        public PasswordExpiryWarning(int daysUntilExpiry)
        {
            // Negative counts are clamped to 0, and a count below 1 still puts ExpiryTime one day
            // ahead. For example, 0 gives now plus 1 day and 5 gives now plus 5 days.
            DaysUntilExpiry = (daysUntilExpiry < 0) ? 0 : daysUntilExpiry;

            // Days Until Expiry could be 0.
            ExpiryTime = SystemTime.Now + TimeSpan.FromDays((DaysUntilExpiry < 1) ? 1 : DaysUntilExpiry);
        }

        public int DaysUntilExpiry
        {
            get { return DaysUntilPasswordExpires; }
            set
            {
                // Setting the property later rejects negatives but does not move ExpiryTime.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");

                DaysUntilPasswordExpires = value;
            }
        }

        public DateTime ExpiryTime { get; set; }
    }
}
