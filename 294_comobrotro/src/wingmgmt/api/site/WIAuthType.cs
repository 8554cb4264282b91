namespace com.obrotro.wingmgmt.api.site
{
	using Obrotro.DeliveryServices.CoreUtilities;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Allowed MSS metadata authentication types and their names.
	/// </summary>
	public sealed class WIAuthType
	{
		/// <summary>
		/// This must be declared before the instances below, because static initializers run in
		/// textual order and each constructor adds itself to this dictionary.
		/// </summary>
		private static readonly Dictionary<String, WIAuthType> ALL_INSTANCES = new Dictionary<String, WIAuthType>();

		public static readonly WIAuthType EXPLICIT = new WIAuthType("Explicit");
		public static readonly WIAuthType ANONYMOUS = new WIAuthType("Anonymous");
		public static readonly WIAuthType SINGLE_SIGN_ON = new WIAuthType("SingleSignOn");
		public static readonly WIAuthType CERTIFICATE = new WIAuthType("Certificate");
		public static readonly WIAuthType CERTIFICATE_SINGLE_SIGN_ON = new WIAuthType("CertificateSingleSignOn");

        private WIAuthType(String name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			this.name = name;
			// Keys are lower-cased so fromString can look up any casing. A second instance with
			// the same lower-cased name would replace the first entry.
			ALL_INSTANCES[name.ToLower()] = this;
		}

		private readonly String name;

		public override String ToString()
		{
			return name;
		}

        ///<overloads>Creates an <see cref="WIAuthType"/> object from a string.</overloads>
        ///<Method>Produces an AuthType object that corresponds with the authentication types, Explicit, Anonymous, SingleSignOn, Certificate, or CertificateSingleSignOn.</Method>
		public static WIAuthType fromString(String stringValue)
		{
			// A null stringValue throws NullReferenceException here, unlike the other option
			// types, which return null.
			return ALL_INSTANCES.GetOrDefault(stringValue.ToLower());
		}
    }
}
