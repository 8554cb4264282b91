/*
 * Chooses how incoming XML request fields are checked. When AdvancedRadeRequestValidation is on in
 * the global configuration, it builds a regex validator from a fixed per-field rule table;
 * otherwise it returns a validator that accepts everything. The error message out value is empty
 * on the accepting path and null on the regex path.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using com.obrotro.wing.config;
using System.Security;
using com.obrotro.wing.util;
using Private.Properties;
using com.obrotro.wing.core.xmlclient.util;

namespace com.obrotro.wing.radeimpl
{
    public class RadeRequestValidatorFactory
    {
        public static XmlMessageValidator createValidator(GlobalConfiguration globalConfig,
            StaticEnvironmentAdaptor env, out string errorMessage)
        {
            if (globalConfig.AdvancedRadeRequestValidation)
            {
                return CreateValidatorInternal(out errorMessage);
            }
            else
            {
                errorMessage = "";
                return new XmlMessageAcceptingValidator();
            }
        }

        private static XmlMessageValidator CreateValidatorInternal(out string errorMessage)
        {
            errorMessage = null;

            Dictionary<string, Regex> rules = GetRules();

            if (rules == null)
            {
                return null;
            }

            return new XmlMessageRegexValidator(rules);
        }

        /// <summary>
        /// Most fields allow 0 to 512 characters with no control character from 0x00 to 0x1F. The
        /// type, LicenseType and addresstype fields must each match one listed word exactly, and
        /// Ticket allows only base64 characters. Routing must be 1 to 33 segments, each WIFarm or
        /// IMAHostId, a colon, then 1 to 512 characters. Its one-second timeout bounds the
        /// backtracking this nested pattern can cause.
        /// </summary>
        private static Dictionary<string, Regex> GetRules()
        {
            // Set up the regular expressions here
            return new Dictionary<string, Regex>
            {
                {"AppId", new Regex(@"^[^\x00-\x1f]{0,512}$")},
                {"ClientId", new Regex(@"^[^\x00-\x1f]{0,512}$")},
                {"ClientName", new Regex(@"^[^\x00-\x1f]{0,512}$")},
                {"Domain", new Regex(@"^[^\x00-\x1f]{0,512}$")},
                {"type", new Regex(@"^(NT|UNIX)$")},
                {"FName", new Regex(@"^[^\x00-\x1f]{0,512}$")},
                {"InName", new Regex(@"^[^\x00-\x1f]{0,512}$")},
                {"LicenseType", new Regex(@"^(online|offline)$")},
                {"Reason", new Regex(@"^[^\x00-\x1f]{0,512}$")},
                {"Routing", new Regex(@"^((WIFarm|IMAHostId):.{1,512}){0,32}(WIFarm|IMAHostId):.{1,512}$", RegexOptions.None, TimeSpan.FromSeconds(1))},
                {"SessionId", new Regex(@"^[^\x00-\x1f]{0,512}$")},
                {"ServerAddress", new Regex(@"^[^\x00-\x1f]{0,512}$")},
                {"addresstype", new Regex(@"^uri$")},
                {"Ticket", new Regex(@"^[a-zA-Z0-9+/=]{0,512}$")},
                {"UserName", new Regex(@"^[^\x00-\x1f]{0,512}$")}
            };
        }
    }
}
