/*
 * Two enum-like classes whose private constructors limit them to their static instances, so
 * callers compare by reference. ToString returns each instance's display name. SearchStatus adds a
 * precedence: OK is 0, Partial-Persistent 1 and Partial-Temp 2.
 */
using System;

namespace com.obrotro.wing.webpn {
    public sealed class AccessMethod {
        public static readonly AccessMethod DISPLAY = new AccessMethod("Display");
        public static readonly AccessMethod STREAM = new AccessMethod("Stream");
        public static readonly AccessMethod LOCATION = new AccessMethod("Location");

        private String name;

        private AccessMethod(String name) {
            this.name = name;
        }

        public override String ToString() {
            return name;
        }
    }

    public class SearchStatus {
        public static readonly SearchStatus OK = new SearchStatus("OK", 0);
        public static readonly SearchStatus PARTIAL_PERSISTENT = new SearchStatus("Partial-Persistent", 1);
        public static readonly SearchStatus PARTIAL_TEMP = new SearchStatus("Partial-Temp", 2);

        private readonly String name;
        private readonly int precedence;

        private SearchStatus(String name, int precedence) {
            this.name = name;
            this.precedence = precedence;
        }

        /// <summary>
        /// The comparison is strict: PARTIAL_TEMP over OK gives true, OK over OK gives false, and a
        /// null argument throws ArgumentException.
        /// </summary>
        public bool isHigherPrecedenceThan(SearchStatus toComp) {
            if (toComp == null) {
                throw new ArgumentException("Cannot compare to null");
            }
            return precedence > toComp.precedence;
        }

        public override String ToString() {
            return name;
        }
    }
}
