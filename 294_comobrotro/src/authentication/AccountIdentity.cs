/*
 * Holds an immutable account name, authority and authority type, any of which may be null, and
 * gives them value semantics: getters with optional fallbacks, a backslash-joined string form, and
 * field-by-field equality.
 */
using System;

namespace com.obrotro.authentication {
	public sealed class AccountIdentity {
		public static readonly string TYPE_NDS = "NDS";
		public static readonly string TYPE_NT = "NT";

		public AccountIdentity(String account, String authority, String authorityType) {
			this.account = account;
			this.authority = authority;
			this.authorityType = authorityType;
		}

		public string getAccount() {
			return getAccount(null);
		}
		public string getAccount(string def) {
			// Falls back to def only when account is null; an empty account is returned as is.
			return account ?? def;
		}
		public string getAuthority() {
			return getAuthority(null);
		}
		public string getAuthority(string def) {
			return authority ?? def;
		}
		public string getAuthorityType() {
			return getAuthorityType(null);
		}
		public string getAuthorityType(string def) {
			return authorityType ?? def;
		}

		public override string ToString() {
			string ret = "";
			if (authority != null)
				ret += authority + "\\";

			if (account != null)
				ret += account;

			if (authorityType != null)
				ret += "(" + authorityType + ")";
			
			return ret;
		}

		public override bool Equals(object obj) {
			AccountIdentity a = obj as AccountIdentity;
			return a != null &&
			       AreEqual(account, a.account) &&
			       AreEqual(authority, a.authority) &&
			       AreEqual(authorityType, a.authorityType);
		}

		public override int GetHashCode() {
			// A null field adds 0 to the XOR, which matches AreEqual treating two nulls as equal.
			return (account != null ? account.GetHashCode() : 0) ^
				   (authority != null ? authority.GetHashCode() : 0) ^
				   (authorityType != null ? authorityType.GetHashCode() : 0);
		}

		private static bool AreEqual(object a, object b) {
			return a != null ? a.Equals(b) : b == null;
		}

		private readonly String account;
		private readonly String authority;
		private readonly String authorityType;
	}
}
