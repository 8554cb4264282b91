using System;
using com.obrotro.wi.types;
using config.config;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// When users are warned that their password will expire: never, as the domain's policy says,
    /// or a set number of days before (Custom).
    /// </summary>
    public sealed class PasswordExpiryWarningPolicy
    {
        public PasswordExpiryWarningPolicy()
        {
            ShowWarning = ShowPasswordExpiryWarning.WINDOWS_POLICY;
        }

        /// <summary>
        /// Reads the ShowPasswordExpiryWarning and PasswordExpiryWarningPeriod settings; a null
        /// setting keeps the default, a value that does not parse is a configuration error.
        /// </summary>
        public PasswordExpiryWarningPolicy(string showWarningSetting, string periodSetting)
            : this()
        {
            if (showWarningSetting != null)
            {
                ShowWarning = ShowPasswordExpiryWarning.fromString(showWarningSetting);
                if (ShowWarning == null)
                {
                    throw new ConfigurationException(CommonStringsLocaliser.GetInvalidShowPasswordExpiryWarningMessage(showWarningSetting));
                }
            }
            if (periodSetting != null)
            {
                int period;
                if (!int.TryParse(periodSetting.Trim(), out period) || period < 0)
                {
                    throw new ConfigurationException(CommonStringsLocaliser.GetInvalidPasswordExpiryWarningPeriodMessage(periodSetting));
                }
                PeriodDays = period;
            }
        }

        public ShowPasswordExpiryWarning ShowWarning { get; private set; }

        public int PeriodDays { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as PasswordExpiryWarningPolicy;
            return other != null && Equals(other.ShowWarning, ShowWarning) && other.PeriodDays == PeriodDays;
        }

        public override int GetHashCode()
        {
            return ShowWarning.GetHashCode() * 31 + PeriodDays;
        }
    }
}
