/*
 * An auth point that always reports federated with identity and carries one global-logout switch.
 */
namespace com.obrotro.wi.config.auth {

	public class ADFSAuthPoint : AuthPoint {

		public ADFSAuthPoint(bool globalLogout) {
			this.globalLogout = globalLogout;
		}

		public bool isGlobalLogoutEnabled() {
			return globalLogout;
		}
		
		public override bool HasIdentity {
			get {
				return true;
			}
		}

		public override bool IsFederated {
			get {
				return true;
			}
		}

		public override bool Equals(object o) {
			ADFSAuthPoint a = o as ADFSAuthPoint;
			if (a == null) return false;
			return globalLogout == a.globalLogout;
		}

		public override int GetHashCode() {
			// Starts from the base hash, which already mixes in the two flags and the runtime
			// type, then adds the switch.
			int result = base.GetHashCode();
			result = 31 * result + (globalLogout ? 1231 : 1237);
			return result;
		}

		private readonly bool globalLogout;
	}
}
