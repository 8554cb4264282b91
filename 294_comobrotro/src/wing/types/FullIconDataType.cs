/*
 * Names the three levels of icon data a response may carry, as "none", "full" and
 * "full-and-multi". The constructor is private, so fromString only ever returns one of these three
 * instances or null.
 */
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
    /// <summary>
    /// Represents the enumeration of allowed values for icon data types in a response.
    /// </summary>
    public sealed class FullIconDataType
    {
        private readonly string iconDataType;

        public static readonly FullIconDataType NONE = new FullIconDataType("none");
        public static readonly FullIconDataType FULL_ONLY = new FullIconDataType("full");
        public static readonly FullIconDataType FULL_AND_MULTI_IMAGE = new FullIconDataType("full-and-multi");

        private FullIconDataType(string type)
        {
            this.iconDataType = type;
        }

        public override string ToString()
        {
            return iconDataType;
        }

        /// <summary>
        /// Matches without regard to case, so "FULL" gives FULL_ONLY; a partial string such as
        /// "full-and" matches nothing and gives null.
        /// </summary>
        public static FullIconDataType fromString(string type)
        {
            if (Strings.EqualsIgnoreCase(NONE.ToString(), type))
            {
                return NONE;
            }

            if (Strings.EqualsIgnoreCase(FULL_ONLY.ToString(), type))
            {
                return FULL_ONLY;
            }

            if (Strings.EqualsIgnoreCase(FULL_AND_MULTI_IMAGE.ToString(), type))
            {
                return FULL_AND_MULTI_IMAGE;
            }

            return null;
        }
    }
}
