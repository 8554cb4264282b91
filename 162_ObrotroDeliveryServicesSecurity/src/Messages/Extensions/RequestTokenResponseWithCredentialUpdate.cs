/*
 * Adds a list of credential update entries to the token response. The list is written under the
 * same root element name and namespace as the base response, and its own elements use a second
 * namespace. Each CredentialUpdateInfo holds a display name, an id, an expiry, a remaining time
 * and an update-service URL, and every setter validates its input. SetExpirationTime derives both
 * time fields from one expiry measured against SystemTime.Now. The two Specified properties let
 * XmlSerializer leave out the time elements until they have been set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Security.Messages.Extensions
{
    [XmlRoot(ElementName = RequestTokenResponse.RootElementName, Namespace = Namespace)]
    public class RequestTokenResponseWithCredentialUpdate : RequestTokenResponse, ICredentialUpdateContainer
    {
        /// <summary>
        /// The list and its entries are serialized in this namespace. The constructor registers it
        /// under the prefix "ar", next to the default mapping made by the base constructor.
        /// </summary>
        private const string FormsNamespace = "http://obrotro.com/authentication/response/1";

        public const string CredentialUpdateInfoListName = "CredentialUpdateInformationList";
        public const string CredentialUpdateInfoName = "CredentialUpdateInformation";

        /// <summary>
        /// The base constructor runs first, so Namespaces already exists when the "ar" prefix is
        /// added. The list starts empty rather than null.
        /// </summary>
        public RequestTokenResponseWithCredentialUpdate()
        {
            CredentialUpdateList = new List<CredentialUpdateInfo>();
            
            Namespaces.Add("ar", FormsNamespace);
        }

        /// <summary>
        /// The attributes produce one wrapper element holding one CredentialUpdateInformation child
        /// per entry, both in FormsNamespace.
        /// </summary>
        [XmlArray(ElementName = CredentialUpdateInfoListName, Namespace = FormsNamespace, IsNullable = false)]
        [XmlArrayItem(ElementName = CredentialUpdateInfoName, Namespace = FormsNamespace, IsNullable = false)]
        public List<CredentialUpdateInfo> CredentialUpdateList { get; set; }
    }
    
    [Serializable]
    public class CredentialUpdateInfo
    {
        public const string DisplayName = "CredentialDisplayName";
        public const string AuthenticationInfoIdName = "AuthenticationInfoId";
        public const string ExpiryTimeName = "ExpiryTime";
        public const string TimeRemainingName = "TimeRemaining";
        public const string UpdateServiceName = "CredentialUpdateService";

        /// <summary>
        /// expiryTime and timeRemaining start as null, and the Specified flags depend on that; the
        /// other fields get values in the constructor.
        /// </summary>
        private string expiryTime;
        private string timeRemaining;
        private string serviceUrl;
        
        private string authId;
        private string name;

        /// <summary>
        /// Id and UpdateServiceUrl start as empty strings, which their setters accept; Name needs a
        /// non-empty value because its setter rejects empty ones.
        /// </summary>
        public CredentialUpdateInfo()
        {
            // --> Callers of this method might use the name as a key value so keep this initialization!
            Name = "_";

            Id = string.Empty;
            UpdateServiceUrl = string.Empty;
        }

        /// <summary>
        /// An expiry at or before now is clamped to now, so TimeRemaining is never negative. For
        /// example, an expiry 90 minutes ahead gives a span of 01:30:00, and an expiry already past
        /// gives a span of zero.
        /// </summary>
        public void SetExpirationTime(DateTime credentialExpiry)
        {
            // The current time is read once, so the remaining span and the clamped expiry use the
            // same instant.
            DateTime dtNow = SystemTime.Now;
            
            if (credentialExpiry <= dtNow)
            {
                credentialExpiry = dtNow;
            }

            TimeRemaining = (credentialExpiry - dtNow).ToString();
            // The "o" round-trip format keeps the DateTime's Kind and passes the RoundtripKind
            // parse in the Expiry setter.
            Expiry = credentialExpiry.ToString("o");
        }

        [XmlElement(ElementName = DisplayName, IsNullable = false)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Null or empty values raise ArgumentOutOfRangeException, not
                // ArgumentNullException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value", CredentialUpdateInfo.DisplayName);
                }

                name = value;
            }
        }

        [XmlElement(ElementName = AuthenticationInfoIdName, IsNullable = false)]
        public string Id
        {
            get 
            {
                return authId;
            }
            set
            {
                // An empty id is allowed; only null is rejected.
                if (value == null)
                {
                    throw new ArgumentNullException("value", CredentialUpdateInfo.AuthenticationInfoIdName);
                }

                authId = value;
            }
        }

        [XmlElement(ElementName = ExpiryTimeName, IsNullable = false)]
        public string Expiry
        {
            get
            {
                return expiryTime;
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value", ExpiryTimeName);
                }

                // The parse only checks the format; the caller's string is stored exactly as
                // given.
                try
                {
                    DateTime.Parse(value, CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.RoundtripKind);
                }
                catch (FormatException)
                {
                    throw new ArgumentOutOfRangeException("value", ExpiryTimeName);
                }

                expiryTime = value;
            }
        }

        /// <summary>
        /// Follows XmlSerializer's Specified convention: the ExpiryTime element is written only
        /// once Expiry has a value.
        /// </summary>
        [XmlIgnore]
        public bool ExpirySpecified
        {
            get
            {
                return expiryTime != null;
            }
        }

        [XmlElement(ElementName = TimeRemainingName, IsNullable = false)]
        public string TimeRemaining
        {
            get
            {                
                return timeRemaining;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value", CredentialUpdateInfo.TimeRemainingName);
                }

                try
                {
                    // Negative spans are rejected, and the value is stored in ToCanonicalString
                    // form rather than as the input text.
                    TimeSpan ts = TimeSpan.Parse(value);                    
                    if (ts.Ticks < 0)
                    {
                        // This ArgumentOutOfRangeException is not a FormatException, so it passes
                        // through the catch below unchanged.
                        throw new ArgumentOutOfRangeException("value", CredentialUpdateInfo.TimeRemainingName);
                    }
                    timeRemaining = ts.ToCanonicalString();
                }
                catch (FormatException)
                {
                    throw new ArgumentOutOfRangeException("value", CredentialUpdateInfo.TimeRemainingName);
                }
            }
        }

        /// <summary>
        /// The TimeRemaining element is left out while no value has been set.
        /// </summary>
        [XmlIgnore]
        public bool TimeRemainingSpecified
        {
            get
            {
                return timeRemaining != null;
            }
        }

        [XmlElement(ElementName = UpdateServiceName, IsNullable = false)]
        public string UpdateServiceUrl
        {
            get
            {
                return serviceUrl;
            }
            set
            {
                // An empty URL is accepted; only null is rejected.
                if (value == null)
                {
                    throw new ArgumentNullException("value", CredentialUpdateInfo.UpdateServiceName);
                }

                serviceUrl = value;
            }
        }
    }
}
