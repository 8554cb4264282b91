/*
 * Models three install caption states as immutable singletons, with a text parser and no custom
 * equality.
 */
using com.obrotro.wing.util;

namespace com.obrotro.wi.types
{
    public sealed class InstallCaptionState
    {
        public static readonly InstallCaptionState AUTO = new InstallCaptionState("Auto");
        public static readonly InstallCaptionState QUIET = new InstallCaptionState("Quiet");
        public static readonly InstallCaptionState OFF = new InstallCaptionState("Off");

        private readonly string name;

        /// <summary>
        /// Because the constructor is private, the three static fields are the only instances that
        /// can exist.
        /// </summary>
        private InstallCaptionState(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Tests Auto, Quiet and Off in turn and returns the first matching shared instance, or
        /// null when nothing matches; since callers get those shared objects, comparing the result
        /// by reference with AUTO, QUIET or OFF works.
        /// </summary>
        public static InstallCaptionState fromString(string str)
        {
            if (Strings.EqualsIgnoreCase(AUTO.ToString(), str))
            {
                return AUTO;
            }
            if (Strings.EqualsIgnoreCase(QUIET.ToString(), str))
            {
                return QUIET;
            }
            if (Strings.EqualsIgnoreCase(OFF.ToString(), str))
            {
                return OFF;
            }
            return null;
        }

    }
}
