using System;
using System.Linq;
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// Represents the type of a firmware client or query that the server should assume when interacting with the client.
    /// <br/>
    /// Besides the predefined instances ICA_30, RDP and RADE, custom client types may be created from
    /// any legal name, such as "application/plugin".
    /// </summary>
    public sealed class ClientType
    {
        #region CONSTANTS

        /// <summary>The ClientType instance that represents the ICA firmware client.</summary>
        public static readonly ClientType ICA_30 = new ClientType("ica30", AppAccessMethod.REMOTE, false);

        /// <summary>The ClientType instance that represents the Microsoft RDP firmware client.</summary>
        public static readonly ClientType RDP = new ClientType("rdp", AppAccessMethod.REMOTE, false);

        /// <summary>The ClientType instance that represents the RADE streaming firmware client.</summary>
        public static readonly ClientType RADE = new ClientType("rade", AppAccessMethod.STREAMING, false);

        #endregion CONSTANTS

        #region FIELDS

        /// <summary>
        /// Whether this is a custom client type rather than one of the predefined instances.
        /// </summary>
        private readonly bool custom;

        /// <summary>The name of the ClientType instance that may be used on the server or presented to the user.</summary>
        private readonly string name;

        /// <summary>
        /// The access method to be assumed for resources accessed via this ClientType, like <tt>REMOTE</tt>
        /// or <tt>STREAMING</tt>.
        /// </summary>
        private readonly AppAccessMethod appAccessMethod;

        #endregion FIELDS

        #region CONSTRUCTORS

        /// <summary>
        /// Constructor for a client type, either one of the constants ICA_30, RDP or RADE or a custom one.
        /// The constructor is private so that instances are only created through the constants and <c>fromString</c>.
        /// </summary>
        private ClientType(string name, AppAccessMethod appAccessMethod, bool custom)
        {
            this.name = name;
            this.appAccessMethod = appAccessMethod;
            this.custom = custom;
        }

        #endregion CONSTRUCTORS

        #region ACCESSORS

        /// <summary>
        /// Get whether the client type is a custom one.
        /// </summary>
        /// <returns>Whether this client type is a custom one.</returns>
        public bool Custom
        {
            get
            {
                return custom;
            }
        }

        /// <summary>
        /// Get the app access method associated with this client type.
        /// </summary>
        /// <returns>The app access method associated with this client type.</returns>
        public AppAccessMethod AppAccessMethod
        {
            get
            {
                return appAccessMethod;
            }
        }

        /// <summary>
        /// Get the string representation of this ClientType object, such as "ica30", "rdp" or "rade".
        /// </summary>
        /// <returns>The string representation of this ClientType object.</returns>
        public override string ToString()
        {
            return name;
        }

        #endregion ACCESSORS

        #region PUBLIC METHODS

        /// <summary>
        /// Convert the specified string to a <tt>ClientType</tt> (one of the pre-defined instances or a custom one).
        /// </summary>
        /// <param name="str">The string to be converted.</param>
        /// <returns>The converted <tt>ClientType</tt> instance or <c>null</c> if the specified string is invalid.</returns>
        public static ClientType fromString(string str)
        {
            // Predefined names are matched exactly and case-sensitively, before trimming, so "
            // rdp" or "RDP" becomes a custom client type with the REMOTE access method rather than
            // the RDP constant.
            foreach (ClientType knownClientType in new[] { ICA_30, RDP, RADE })
            {
                if (str == knownClientType.ToString())
                {
                    return knownClientType;
                }
            }

            // A null input is treated as empty, which fails the legality check, so
            // fromString(null) returns null instead of throwing.
            var name = str != null ? str.Trim() : string.Empty;
            // Custom types always get REMOTE access and custom set to true, so a custom "rade"
            // could never equal the RADE constant even if it were constructed here.
            return IsLegalCustomClientTypeName(name) ? new ClientType(name, AppAccessMethod.REMOTE, true) : null;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            const int prime = 31;
            var result = 1;
            result = prime * result + (appAccessMethod == null ? 0 : appAccessMethod.GetHashCode());
            // These two constants give distinct hash contributions for true and false, keeping
            // custom and predefined types with the same name apart.
            result = prime * result + (custom ? 1231 : 1237);
            result = prime * result + (name == null ? 0 : name.GetHashCode());
            return result;
        }

        /// <inheritdoc />
        public override bool Equals(object o)
        {
            var other = o as ClientType;
            if (other == null)
            {
                return false;
            }

            // Equality is by value, so two custom types parsed from the same trimmed name are
            // equal although fromString creates a new instance each time.
            return ObjectsEqual(appAccessMethod, other.appAccessMethod) && custom == other.custom &&
                   ObjectsEqual(name, other.name);
        }

        /// <summary>
        /// Return true if the name of the client type starts with "application/".
        /// </summary>
        /// <param name="clientType">the client type to check for applications</param>
        /// <returns>true if the client type name starts with "application/", false otherwise</returns>
        public static bool IsApplicationClientType(ClientType clientType)
        {
            // This throws on a null argument; the prefix test is ordinal-sensitive to case in the
            // current culture, so "Application/x" does not match.
            return clientType.ToString().StartsWith("application/");
        }

        #endregion PUBLIC METHODS

        #region PRIVATE METHODS

        /// <summary>
        /// Whether the two specified objects are equal, where either one or both may be null.
        /// </summary>
        /// <param name="o1">The first object.</param>
        /// <param name="o2">The second object.</param>
        /// <returns>Whether the two specified objects are equal, where either one or both may be null.</returns>
        private static bool ObjectsEqual(object o1, object o2)
        {
            return o1 != null ? o1.Equals(o2) : o2 == null;
        }

        /// <summary>
        /// Get whether the specified name is a legal custom client type.
        /// </summary>
        /// <param name="name">The name of the client type.</param>
        /// <returns>Whether the specified name is a legal custom client type.</returns>
        private static bool IsLegalCustomClientTypeName(string name)
        {
            // A name is legal when it has at least one non-whitespace character and contains no
            // control characters such as tab or newline.
            return !name.IsEmptyOrWhitespace() && !name.Any(ch => char.IsControl(ch));
        }

        #endregion PRIVATE METHODS
    }
}
