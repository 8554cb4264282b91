using System;
using System.Collections.Generic;

namespace com.obrotro.wing.core.xmlclient.types {
	/// <summary> This internal exception class encapsulates exceptions/conditions where internal
	/// library conditions have not been met.  It extends Exception and is not
	/// visible outside of the library (in contrast with XmlClientException).
	/// </summary>

	public class InternalException : Exception {

		public List<Object> ErrorArguments { get; private set; }

		/// <summary>Constructor</summary>
		/// <param name="errorId">Error Id string</param>
		public InternalException(String errorId) : base(errorId) {
			this.ErrorId = errorId;
			this.ErrorArguments = new List<Object>();
		}

		/// <summary>
		/// The message embeds the arguments, e.g. ("X", 5) gives "X(5)"; ErrorId stays the bare id
		/// for comparisons.
		/// </summary>
		public InternalException(String errorId, Object arg1)
			: base(String.Format("{0}({1})", errorId, arg1)) {
			this.ErrorArguments = new List<Object>() { arg1 };
			this.ErrorId = errorId;
		}

		public InternalException(String errorId, Object arg1, Object arg2)
			: base(String.Format("{0}({1},{2})", errorId, arg1, arg2)) {
			this.ErrorArguments = new List<Object>() { arg1, arg2 };
			this.ErrorId = errorId;
		}

		public bool isEqual(String errorId) {
			// Ordinal, case-sensitive comparison.
			return this.ErrorId == errorId;
		}


		public string ErrorId { get; private set; }

		/// <summary>Constants for some well known error Ids.</summary>
		public static readonly string ErrorId_InternalError = "InternalError";
		public static readonly string ErrorId_InvalidKeystore = "InvalidKeystore";
		public static readonly string ErrorId_CredentialsNeeded = "CredentialsNeeded";
		public static readonly string ErrorId_NoTicketTag = "NoTicketTag";
	}
}
