/*
 * A plain mutable holder for the self-service endpoint URL and two feature switches.
 */
namespace com.obrotro.wi.config {
	public class AccountSelfServiceConfiguration {

		/// <summary>
		/// returns the base url endpoint for calling ass webservice methods
		/// </summary>
		public string getServiceBaseURL() {
			return serviceBaseURL;
		}
		public void setServiceBaseURL(string u) {
			serviceBaseURL = u;
		}

		public bool getAllowAccountUnlock() {
			return allowAccountUnlock;
		}
		public void setAllowAccountUnlock(bool b) {
			allowAccountUnlock = b;
		}
		public bool getAllowPasswordReset() {
			return allowPasswordReset;
		}
		public void setAllowPasswordReset(bool b) {
			allowPasswordReset = b;
		}

		string serviceBaseURL;
		/// <summary>
		/// Unset values default to a null URL and both switches off.
		/// </summary>
		bool allowAccountUnlock, allowPasswordReset;
	}
}
