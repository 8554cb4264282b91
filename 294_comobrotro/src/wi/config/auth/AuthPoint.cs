/*
 * Base for authentication points whose default equality and hash use the two flags and the runtime
 * type, so two different subclasses are unequal under this Equals.
 */
namespace com.obrotro.wi.config.auth {

	public abstract class AuthPoint {

		public abstract bool IsFederated { get; }

		public abstract bool HasIdentity { get; }

		public override bool Equals(object o) {
			AuthPoint a = o as AuthPoint;
			if (a == null) return false;
			return IsFederated == a.IsFederated && HasIdentity == a.HasIdentity && GetType().Equals(a.GetType());
		}

		public override int GetHashCode() {
			bool a = IsFederated;
			return a.GetHashCode() ^ HasIdentity.GetHashCode() ^ GetType().GetHashCode();
		}

	}
}
