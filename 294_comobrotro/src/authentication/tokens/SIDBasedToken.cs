/*
 * Defines SID-carrying tokens: SimpleSIDToken built from explicit name, domain and SID strings,
 * WindowsToken built from a WindowsIdentity, and in the age namespace an abstract
 * AGUserIdentityToken that keeps SIDs for SAM-name and UPN subclasses. Each keeps its own
 * destroyed state, and every property calls checkState first, so a destroyed token throws
 * InvalidOperationException instead of handing out cleared fields. The concrete tokens build an
 * AccountIdentity with the NT authority type from their name parts.
 */
using System;
using System.Security.Principal;
using System.Linq;

namespace com.obrotro.authentication.tokens {
	public sealed class SimpleSIDToken : SIDBasedToken {

		public SimpleSIDToken(string username, string domain, string userSid, string[] groupSids) {
			if(string.IsNullOrEmpty(username)) {
				throw new ArgumentException("Username must be present and non-empty");
			}
			// An empty domain is allowed here, unlike username and SID; UserIdentity then returns
			// the bare username.
			if(domain == null) {
				throw new ArgumentException("Domain must be specified");
			}
			if(string.IsNullOrEmpty(userSid)) {
				throw new ArgumentException("User SID must be present and non-empty");
			}

			this.username = username;
			this.domain = domain;
			this.userSid = userSid;
			// A null group list is stored as an empty array, so the constructor never leaves
			// groupSids null.
			this.groupSids = groupSids ?? new string[0];
		}



		public string UserIdentity {
			get {
				checkState();
				return domain.Length > 0
					? domain + '\\' + username
					: username;
			}
		}

		public string ShortUserName {
			get {
				checkState();
				return username;
			}
		}

		public string Domain {
			get {
				checkState();
				return domain;
			}
			set {
				checkState();
				domain = value;
			}
		}

		public string UserSid {
			get {
				checkState();
				return userSid;
			}
			set {
				checkState();
				userSid = value;
			}
		}

		public string[] GroupSids {
			get {
				checkState();
				return groupSids;
			}
			set {
				checkState();
				groupSids = value;
			}
		}

		public AccountIdentity AccountIdentity {
			get {
				checkState();
				// Goes through the checked properties, so calling this after destroy throws before
				// any null field is read.
				return new AccountIdentity(ShortUserName, Domain, AccountIdentity.TYPE_NT);
			}
		}

		public void destroy() {
			username = null;
			domain = null;
			userSid = null;
			groupSids = null;

			// The flag, not the nulled fields, is what checkState tests.
			destroyed = true;
		}

		private void checkState() {
			if(destroyed) {
				throw new InvalidOperationException("Attempting to use destroyed SimpleSIDToken");
			}
		}

		private string username;
		private string domain;
		private string userSid;
		private string[] groupSids;

		private bool destroyed = false;
	}


	public sealed class WindowsToken : SIDBasedToken, SupportsTicketing {
		public WindowsToken(WindowsIdentity identity)
			: this(identity, false) {
		}

		public WindowsToken(WindowsIdentity identity, bool useTicketing) {
			if(identity == null) {
				throw new InvalidOperationException("identity must be non-null");
			}

			this.identity = identity;
			this.useTicketing = useTicketing;

			// identity must be assigned first: the UserSid setter runs checkState, which would
			// throw while identity is still null.
			this.UserSid = identity.User.Value;
			// Takes a snapshot of the group SID strings at construction; later changes go through
			// the GroupSids setter.
			this.groupSids = (from ir in identity.Groups select ir.Value).ToArray();
		}

		public WindowsIdentity WindowsIdentity {
			get {
				checkState();
				return identity;
			}
		}

		public bool UsesTicketing {
			get {
				checkState();
				return useTicketing;
			}
			set {
				checkState();
				useTicketing = value;
			}
		}

		public string UserIdentity {
			get {
				checkState();
				return identity.Name;
			}
		}

		public string ShortUserName {
			get {
				checkState();
				string qualName = identity.Name;
				return qualName.Substring(qualName.IndexOf("\\") + 1);
			}
		}

		public string UserSid {
			get {
				checkState();
				return userSid;
			}
			set {
				checkState();
				userSid = value;
			}
		}

		public string[] GroupSids {
			get {
				checkState();
				return groupSids;
			}
			set {
				checkState();
				groupSids = value;
			}
		}

		public string ShortDomain {
			get {
				checkState();
				string qualName = identity.Name;
				// Takes the text before the first backslash; a name with no backslash makes
				// Substring throw ArgumentOutOfRangeException.
				return qualName.Substring(0, qualName.IndexOf("\\"));
			}
		}

		public AccountIdentity AccountIdentity {
			get {
				checkState();
				return new AccountIdentity(ShortUserName, ShortDomain, AccountIdentity.TYPE_NT);
			}
		}

		public void destroy() {
			// Repeated calls do nothing, since a null identity means the token is already
			// destroyed.
			if (identity != null) {
				this.identity = null;
				userSid = null;
				groupSids = null;
			}
		}

		// identity will not be null if we have not destroyed this object
		private void checkState() {
			if(identity == null) {
				throw new InvalidOperationException("Method called on destroyed windows token");
			}
		}

		private WindowsIdentity identity;
		bool useTicketing;
		string userSid;
		string[] groupSids;
	}



	namespace age {

	/// <summary>
	/// Holds the SID fields and destroyed flag shared by the SAM and UPN tokens; subclasses supply
	/// the name properties and call checkState themselves.
	/// </summary>
	public abstract class AGUserIdentityToken : SIDBasedToken {

		public abstract string UserIdentity { get; }

		public abstract string ShortUserName { get; }

		public abstract AccountIdentity AccountIdentity { get; }



		public string[] GroupSids {
			get {
				checkState();
				return groupSids;
			}
			set {
				checkState();
				groupSids = value;
			}
		}

		public string UserSid {
			get {
				checkState();
				return userSid;
			}
			set {
				checkState();
				userSid = value;
			}
		}

		public virtual void destroy() {
			userSid = null;
			groupSids = null;

			destroyed = true;
		}

		protected void checkState() {
			if(destroyed) {
				throw new InvalidOperationException("Attempting to use destroyed UserIdentityToken");
			}
		}

		string userSid;
		string[] groupSids;

		bool destroyed = false;
	}
		



	
	public class SAMIdentityToken : AGUserIdentityToken {

		/// <exception cref="ArgumentException">username or domain are null or empty</exception>
		public SAMIdentityToken(string username, string domain) {
			// Whitespace-only values are rejected too, since the check trims before measuring
			// length.
			if(username == null || username.Trim().Length == 0) {
				throw new ArgumentException("Username must be present and non-empty.");
			}
			if(domain == null || domain.Trim().Length == 0) {
				throw new ArgumentException("Domain must be present and non-empty.");
			}

			this.username = username;
			this.domain = domain;
		}

		public override void destroy() {
			// Calls base.destroy to clear the SIDs and set the destroyed flag, then clears its own
			// name fields.
			base.destroy();
			username = null;
			domain = null;
		}

		public override AccountIdentity AccountIdentity {
			get {
				checkState();
				return new AccountIdentity(username, domain, AccountIdentity.TYPE_NT);
			}
		}

		public override string ShortUserName {
			get {
				checkState();
				return username;
			}
		}

		public override string UserIdentity {
			get {
				checkState();
				return domain + '\\' + username;
			}
		}

		private string username;
		private string domain;
	}
	
	
	
	
	public class UPNIdentityToken : AGUserIdentityToken {

		/// <exception cref="ArgumentException">upn is null or empty</exception>
		public UPNIdentityToken(string upn) {
			if(upn == null || upn.Trim().Length == 0) {
				throw new ArgumentException("UPN must be non-null and non-empty.");
			}
			if(upn.IndexOf('@') < 0) {
				throw new ArgumentException("UPNs must contain an '@' character");
			}
			this.upn = upn;
		}

		public override void destroy() {
			base.destroy();
			upn = null;
		}

		public override AccountIdentity AccountIdentity {
			get {
				checkState();
				// A UPN carries its own domain, so the authority is null and the whole UPN is the
				// account.
				return new AccountIdentity(upn, null, AccountIdentity.TYPE_NT);
			}
		}

		public override string ShortUserName {
			get {
				checkState();
				// Cuts at the last '@', so a@b@corp gives a@b; the constructor guarantees at least
				// one '@'.
				return upn.Substring(0, upn.LastIndexOf('@'));
			}
		}

		public override string UserIdentity {
			get {
				checkState();
				return upn;
			}
		}

		private string upn;
	}
	}
}
