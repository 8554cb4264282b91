/*
 * Extension helpers for QueryStatus: a precedence check based on underlying enum values, and a
 * hyphenated display name for each status.
 */
using System;

namespace com.obrotro.wing.core {
	public static class QueryStatusExtensions
	{
		public static bool isHigherPrecedenceThan(
			this QueryStatus status,
			QueryStatus toComp
		) {
			return status > toComp;
		}

		public static String ToString(this QueryStatus status) {
			switch (status) {
				case QueryStatus.NOT_APPLICABLE:
					return "Not-Applicable";
				case QueryStatus.FULL:
					return "Full";
				case QueryStatus.PARTIAL_PERSISTENT:
					return "Partial-Persistent";
				case QueryStatus.PARTIAL_TEMPORARY:
				// Any value not listed above falls through to the temporary label as well.
				default:
					return "Partial-Temporary";
			}
		}
	}
}
