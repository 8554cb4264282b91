/*
 * Builds validators for RADE request messages that check named fields against regular expressions.
 * The static constructor fills one shared map from field name to pattern, and every validator that
 * CreateValidator returns is given that same map.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using com.obrotro.wing.core.xmlclient.util;


namespace Obrotro.DeliveryServices.WING.Rade
{
    public class WingRadeRequestValidatorFactory
    {
        /// <summary>
        /// The private constructor prevents instances, so the class is used only through its static
        /// members.
        /// </summary>
        private WingRadeRequestValidatorFactory()
        {
        }

        private const string MaxLength512 = @"^.{0,512}$";
        private const string NtOrUnixOnly = @"^(NT|UNIX)$";
        private const string OnlineOrOfflineOnly = @"^(online|offline)$";
        private const string UriOnly = @"^uri$";
        /// <summary>
        /// Besides letters and digits it also allows +, / and =, up to 512 characters.
        /// </summary>
        private const string LettersDigitsMaxLength512 = @"^[a-zA-Z0-9+/=]{0,512}$";
        private const string WIFarmOrIMAHostId = "(WIFarm|IMAHostId)";
        /// <summary>
        /// Unanchored, and needs at least one character, unlike the other length limits.
        /// </summary>
        private const string AnyCharMaxLength512 = @".{1,512}";
        private const string MaxRepetitions32 = "{0,32}";
        /// <summary>
        /// Matches one to 33 kind:value pairs joined with no separator, for example WIFarm:a
        /// followed by IMAHostId:b. Because a value may hold any character, including colons, the
        /// regex engine can backtrack heavily on long input.
        /// </summary>
        private const string RouteSpecifier = @"^(" + WIFarmOrIMAHostId + ":" + AnyCharMaxLength512 + ")" + 
            MaxRepetitions32 + WIFarmOrIMAHostId + ":" + AnyCharMaxLength512 + @"$";

        private static readonly Dictionary<string, Regex> RadeRegexMap = new Dictionary<string,Regex>();
        static WingRadeRequestValidatorFactory()
        {
            RadeRegexMap["AppId"] = new Regex(MaxLength512);
            RadeRegexMap["ClientId"] = new Regex(MaxLength512);
            RadeRegexMap["ClientName"] = new Regex(MaxLength512);
            RadeRegexMap["Domain"] = new Regex(MaxLength512);
            // The dictionary compares keys case-sensitively by default, so "type" and
            // "addresstype" must match those exact spellings.
            RadeRegexMap["type"] = new Regex(NtOrUnixOnly);
            RadeRegexMap["FName"] = new Regex(MaxLength512);
            RadeRegexMap["InName"] = new Regex(MaxLength512);
            RadeRegexMap["LicenseType"] = new Regex(OnlineOrOfflineOnly);
            RadeRegexMap["Reason"] = new Regex(MaxLength512);
            // This is the only pattern with a match timeout; a match that runs longer than one
            // second throws RegexMatchTimeoutException.
            RadeRegexMap["Routing"] = new Regex(RouteSpecifier, RegexOptions.None, TimeSpan.FromSeconds(1));
            RadeRegexMap["SessionId"] = new Regex(MaxLength512);
            RadeRegexMap["ServerAddress"] = new Regex(MaxLength512);
            RadeRegexMap["addresstype"] = new Regex(UriOnly);
            RadeRegexMap["Ticket"] = new Regex(LettersDigitsMaxLength512);
            RadeRegexMap["UserName"] = new Regex(MaxLength512);
        }

        public static XmlMessageValidator CreateValidator()
        {
            return new XmlMessageRegexValidator(RadeRegexMap);
        }
    }
}
