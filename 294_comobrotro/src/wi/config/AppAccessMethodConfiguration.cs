/*
 * Keeps an ordered, duplicate-free list of enabled access methods plus a session URL, with value
 * equality over both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.types;

namespace com.obrotro.wi.config {

	public class AppAccessMethodConfiguration {

		public List<AppAccessMethod> getAppAccessMethods() {
			// Returns the live list, so callers can add to it directly and bypass the duplicate
			// check.
			return appAccessMethods;
		}

		public bool isEnabledAppAccessMethod(AppAccessMethod method) {
			if (method == null) throw new ArgumentNullException("method");
			return appAccessMethods.Contains(method);
		}

		public void addAppAccessMethod(AppAccessMethod method) {
			if (method == null) throw new ArgumentNullException("method");
			// Contains uses the method type's Equals, so an equal method already present is not
			// added twice, and first-insertion order is kept for SequenceEqual.
			if (!isEnabledAppAccessMethod(method)) appAccessMethods.Add(method);
		}

		public void setRADESessionUrl(string val) {
			if (val == null) throw new ArgumentNullException("val");
			sessionUrl = val;
		}

		public String getRADESessionUrl() {
			return sessionUrl;
		}

		public override int GetHashCode() {
			// A constant hash stays consistent with Equals even though the list and URL can change
			// after the object is used as a key.
			return 17;
		}

		public override bool Equals(object o) {
			AppAccessMethodConfiguration a = o as AppAccessMethodConfiguration;
			if (a == null) return false;

			if (sessionUrl != a.sessionUrl) return false;
			return Enumerable.SequenceEqual(this.appAccessMethods, a.appAccessMethods);
		}

		List<AppAccessMethod> appAccessMethods = new List<AppAccessMethod>();
		string sessionUrl = "";
		
	}
}
