/*
 * Defines a fixed set of named authentication methods, each of which registers itself at
 * construction in a shared dictionary keyed by its lowercased name, so that fromString can find it
 * regardless of case. Equality and hashing use only the stored name, compared exactly.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using System.Collections.Generic;


namespace com.obrotro.wi.types
{
	public class AGAuthenticationMethod
	{
		/// <summary>
		/// Declared before the instances because static initializers run in text order, and each
		/// constructor below writes into this dictionary, so it must already exist.
		/// </summary>
		private static readonly Dictionary<string, AGAuthenticationMethod> ALL_INSTANCES = new Dictionary<string, AGAuthenticationMethod>();

		public static AGAuthenticationMethod EXPLICIT = new AGAuthenticationMethod("Explicit");
		public static AGAuthenticationMethod SMART_CARD = new AGAuthenticationMethod("SmartCard");
		public static AGAuthenticationMethod SMART_CARD_KERBEROS = new AGAuthenticationMethod("SmartCardKerberos");

		private readonly string authMethodName;

		private AGAuthenticationMethod(string integrationMode)
		{
			authMethodName = integrationMode;
			ALL_INSTANCES[integrationMode.ToLower()] = this;
		}

		/// <summary>
		/// "SMARTCARD" lowercases to "smartcard" and finds SMART_CARD. An unknown name gives
		/// whatever GetOrDefault returns for a missing key, and a null argument throws on ToLower.
		/// </summary>
		public static AGAuthenticationMethod fromString(string stringValue)
		{
			return ALL_INSTANCES.GetOrDefault(stringValue.ToLower());
		}

		public override string ToString()
		{
			return authMethodName;
		}

		public override int GetHashCode()
		{
			int prime = 31;
			int result = 1;
			// With result starting at 1, this works out to 31 plus the name's hash, or 31 when the
			// name is null.
			result = prime * result + ((authMethodName == null) ? 0 : authMethodName.GetHashCode());
			return result;
		}

		public override bool Equals(object o)
		{
			AGAuthenticationMethod that = o as AGAuthenticationMethod;
			if (that == null)
				return false;

			return authMethodName == that.authMethodName;
		}
	}
}
