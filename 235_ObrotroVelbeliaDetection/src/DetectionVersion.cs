using System;
using Obrotro.Velbelia.Detection;

namespace Obrotro.Velbelia.Detection
{
    /// <summary>
    /// Version parts use -1 for "not given" and -2 for a wildcard; both are outside the range of
    /// real version numbers.
    /// </summary>
    public class DetectionVersion
    {
        /// <summary>
        /// Carries wildcard state from one GetPart call to the next, so the constructor must parse
        /// parts in order from Major to Revision.
        /// </summary>
        private bool _lastWasWildcard;

        /// <summary>
        /// Constructs a DetectionVersion from the given string.  The string must contain the
        /// version in major.minor.build.revision format.  It can be a partial version in the
        /// fashion of Major, Major.Minor or Major.Minor.Build.
        /// </summary>
        /// <param name="versionString">The string to create the DetectionVersion from.</param>  
        public DetectionVersion(string versionString)
        {
            // Null and empty strings are both rejected here, so a parsed version always had at
            // least one part.
            if (string.IsNullOrEmpty(versionString))
            {
                // throw argument null exception if version string is null
                throw new System.ArgumentNullException(versionString);
            }

            // A string with fewer than four parts leaves the missing trailing parts at -1; for
            // example "5.4" gives 5, 4, -1, -1.
            string[] parsedVersion = versionString.Split('.');

            this.Major = GetPart(0, parsedVersion);
            this.Minor = GetPart(1, parsedVersion);
            this.Build = GetPart(2, parsedVersion);
            this.Revision = GetPart(3, parsedVersion);
        }

        /// <summary>
        /// This is a helper method for the constructor.  It checks for wildcards and returns appropriately or
        /// grabs the next element in the version number.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="versionParts"></param>
        /// <returns></returns>
        private int GetPart(int position, string[] versionParts)
        {
            // Parts that are missing, and text that is not a number, both end up as -1.
            int returnPart = -1;

            if (versionParts.Length > position)
            {
                if (versionParts[position] == "*")
                {
                    returnPart = -2;
                    _lastWasWildcard = true;
                }
                else
                {
                    int parsedInt = 0;
                    if (Int32.TryParse(versionParts[position], out parsedInt))
                    {
                        returnPart = parsedInt;
                    }
                    _lastWasWildcard = false;
                }
            }

            // A wildcard makes every later part a wildcard too; for example "5.*.3" gives 5, -2,
            // -2, -2.
            if (_lastWasWildcard)
            {
                // "5.4.0.0" < "5.4.*"
                // you can't be less than or greater than if a higher place was a wildcard
                returnPart = -2;
            }

            return returnPart;
        }

        /// <summary>
        /// Every part starts unspecified (-1) and is not treated as a wildcard.
        /// </summary>
        public DetectionVersion()
            : this(-1, -1, -1, -1)
        {
        }

        /// <summary>
		/// Constructor that takes a Major number.
		/// </summary>
        public DetectionVersion(int major)
            : this(major, -1, -1, -1)
        {
        }

        /// <summary>
        /// Constructor that takes a Major and Minor number.
        /// </summary>
        public DetectionVersion(int major, int minor)
            : this(major, minor, -1, -1)
        {
        }

        /// <summary>
        /// Constructor that takes a Major, Minor and Build number.
        /// </summary>
        public DetectionVersion(int major, int minor, int build)
            : this(major, minor, build, -1)
        {
        }

        /// <summary>
        /// Constructor that takes a Major, Minor, Build, and Revision number.
        /// </summary>
        public DetectionVersion(int major, int minor, int build, int revision)
        {
            this.Major = major;
            this.Minor = minor;
            this.Build = build;
            this.Revision = revision;
        }

        /// <summary>
        /// Gets or sets the value of the Major version number. A value of -1 means that it was not specified.
        /// </summary>
        public int Major { get; set; }

        /// <summary>
        /// Gets or sets the value of the Minor version number. A value of -1 means that it was not specified.
        /// </summary>
        public int Minor { get; set; }

        /// <summary>
        /// Gets or sets the value of the Revision version number. A value of -1 means that it was not specified.
        /// </summary>
        public int Revision { get; set; }

        /// <summary>
        /// Gets or sets the value of the Build version number. A value of -1 means that it was not specified.
        /// </summary>
        public int Build { get; set; }

        public override bool Equals(object obj)
        {
            DetectionVersion version = obj as DetectionVersion;

            if (version == null)
            {
                return false;
            }

            // Delegates to operator ==, so wildcard parts compare equal to any value here as well.
            return this == version;
        }

        public override int GetHashCode()
        {
            int result = 0;
            // Each part is masked and packed into its own bit range, so large parts wrap; for
            // example Major 17 hashes the same as Major 1.
            result |= (this.Major & 0x0000000F) << 28;   // 4 bits -  16 versions
            result |= (this.Minor & 0x000000FF) << 20;   // 8 bits - 256 versions
            result |= (this.Build & 0x000000FF) << 12;   // 8 bits - 256 versions
            result |= (this.Revision & 0x00000FFF);      // 12bits - 4096 versions

            return result;
        }

        /// <summary>
        /// Written by swapping the operands of &lt;, so wildcard and null handling stay the same in
        /// both directions.
        /// </summary>
        public static bool operator >(DetectionVersion v1, DetectionVersion v2)
        {
            // v1 > v2 is the same as v2 < v1
            return v2 < v1;
        }

        public static bool operator <(DetectionVersion v1, DetectionVersion v2)
        {
            // Comparing against null throws here instead of returning false.
            if (object.ReferenceEquals(v1, null) || object.ReferenceEquals(v2, null))
            {
                throw new ArgumentNullException("Cannot compare null versions.");
            }

            int[] v1Parts = new int[] { v1.Major, v1.Minor, v1.Build, v1.Revision };
            int[] v2Parts = new int[] { v2.Major, v2.Minor, v2.Build, v2.Revision };

            // A part is skipped when either side holds a wildcard, and the first differing part
            // decides; for example 5.3 < 5.* is false because only Major is compared.
            for (int i = 0; i < 4; i++) // there are always 4 parts for version checking.
            {
                // check if it is a wildcard
                if (v1Parts[i] != -2 && v2Parts[i] != -2)
                {
                    // Unspecified (-1) parts are compared as numbers, so 1.0 (-1 build) counts as
                    // less than 1.0.0.
                    if (v1Parts[i] < v2Parts[i])
                    {
                        return true;
                    }

                    if (v1Parts[i] != v2Parts[i])
                    {
                        return false;
                    }
                }
            }

            // Equal parts, or parts that are all wildcards, mean "not less".
            return false;
        }

        public static bool operator ==(DetectionVersion v1, DetectionVersion v2)
        {
            if (object.ReferenceEquals(v1, null))
            {
                // Two null references are equal; null and a non-null version are not.
                return object.ReferenceEquals(v2, null) ? true : false;
            }

            if (object.ReferenceEquals(v2, null))
            {
                return false;
            }

            int[] v1Parts = new int[] { v1.Major, v1.Minor, v1.Build, v1.Revision };
            int[] v2Parts = new int[] { v2.Major, v2.Minor, v2.Build, v2.Revision };

            for (int i = 0; i < 4; i++) // there are always 4 parts for version checking.
            {
                // only draw out differences if not equal
                if (v1Parts[i] != -2 && v2Parts[i] != -2 && v1Parts[i] != v2Parts[i])
                {
                    return false;
                }
            }

            return true;
        }

        public static bool operator !=(DetectionVersion v1, DetectionVersion v2)
        {
            return !(v1 == v2);
        }

        /// <summary>
        /// Because wildcards count as equal, 5.* &lt;= 5.0 is true and 5.* &gt;= 9.9 is false only
        /// when Major differs.
        /// </summary>
        public static bool operator <=(DetectionVersion v1, DetectionVersion v2)
        {
            // Less than, or equal to...
            return v1 < v2 || v1 == v2;
        }

        public static bool operator >=(DetectionVersion v1, DetectionVersion v2)
        {
            // This is the reverse of: v1 <= v2, so just rename some variables
            return (v2 <= v1);
        }

        /// <summary>
        ///  Compares two versions for the purpose of equality but has rules around
        ///  padding the left most version such that they are comparable for values
        ///  such as Minor and Build ie. a version of 1.0.0.0 is NOT equal to 1.0
        ///  but using this method they would be considered to be equal. This allows
        ///  versions in xml to be PARTIAL but also IGNORE wildcard position;
        ///  eg <Version>7.*.0.0</Version>
        /// </summary>
        public bool IsEqualTo(DetectionVersion otherVersion)
        {
            // This test goes through operator ==, which does handle null.
            if (otherVersion == null)
            {
                return false;
            }

            return (
                this.MajorPartIsEqual(otherVersion) &&
                this.MinorPartIsEqual(otherVersion) &&
                this.BuildPartIsEqual(otherVersion) &&
                this.RevisionPartIsEqual(otherVersion)
                );
        }

        /// <summary>
        /// A null bound is taken as always satisfied.
        /// </summary>
        public bool IsGreaterThanOrEqualTo(DetectionVersion otherVersion)
        {
            if (otherVersion == null)
            {
                return true;
            }

            const int wildcard = -2;
            int[] parts = new int[] { this.Major, this.Minor, this.Build, this.Revision };
            int[] otherParts = new int[] { otherVersion.Major, otherVersion.Minor, otherVersion.Build, otherVersion.Revision };

            for (int i = 0; i < parts.Length; i++)
            {
                // we stop comparing if we find a wildcard
                if (parts[i] == wildcard || otherParts[i] == wildcard)
                {
                    // Once either side reaches a wildcard, the rest of the version is treated as
                    // matching.
                    return true;
                }

                if (parts[i] < 1)
                {
                    parts[i] = 0;
                }

                if (otherParts[i] < 1)
                {
                    otherParts[i] = 0;
                }

                if (parts[i] < otherParts[i])
                {
                    return false;
                }

                if (parts[i] > otherParts[i])
                {
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// A wildcard on either side matches any value in this part.
        /// </summary>
        private bool MajorPartIsEqual(DetectionVersion otherVersion)
        {
            if (this.Major == -2 || otherVersion.Major == -2)
            {
                return true;
            }

            return (this.Major == otherVersion.Major);
        }

        private bool MinorPartIsEqual(DetectionVersion otherVersion)
        {
            if (this.Minor == -2 || otherVersion.Minor == -2)
            {
                return true;
            }

            return (Math.Max(this.Minor, 0) == Math.Max(otherVersion.Minor, 0));
        }

        private bool BuildPartIsEqual(DetectionVersion otherVersion)
        {
            if (this.Build == -2 || otherVersion.Build == -2)
            {
                return true;
            }

            return (Math.Max(this.Build, 0) == Math.Max(otherVersion.Build, 0));
        }

        private bool RevisionPartIsEqual(DetectionVersion otherVersion)
        {
            if (this.Revision == -2 || otherVersion.Revision == -2)
            {
                return true;
            }

            return (Math.Max(this.Revision, 0) == Math.Max(otherVersion.Revision, 0));
        }
    }
}
