/*
 * Describes an application profile by its program name, a default icon, further icons and the file
 * types it handles. Each file type lists extensions, MIME types and executables. Public
 * constructors set only the name and reject null or empty names with ArgumentNullException. The
 * other fields can be filled only inside the assembly through internal setters. ToString returns
 * the name.
 */
using System;

namespace Obrotro.Common.Commands.Data
{
    public sealed class GalretiaProfileApplication
    {
        #region CTOR

        internal GalretiaProfileApplication() { } //For use in API

        public GalretiaProfileApplication(String str)
        {
            if (String.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            ProgramName = str;
        }

        #endregion

        #region Public

        public String ProgramName { get; internal set; }
        /// <summary>
        /// Held separately from Icons. Both hold GalretiaIcon values, which expose their bytes as
        /// Base64.
        /// </summary>
        public GalretiaIcon DefaultIcon { get; internal set; }
        public GalretiaIcon[] Icons { get; internal set; }
        public ProfileFileType[] FileTypes { get; internal set; }

        public override String ToString()
        {
            return ProgramName;
        }

        #endregion
    }

    /// <summary>
    /// One file type within a profile, keyed by FileTypeName.
    /// </summary>
    public class ProfileFileType
    {
        #region CTOR

        internal ProfileFileType() { } //For use in API

        public ProfileFileType(String str)
        {
            if (String.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            FileTypeName = str;
        }

        #endregion

        #region Public

        public String FileTypeName { get; internal set; }
        public String Description { get; internal set; }
        /// <summary>
        /// Extensions, MimeTypes and Executables are separate arrays with no link between their
        /// indexes in this class.
        /// </summary>
        public String[] Extensions { get; internal set; }
        public String[] MimeTypes { get; internal set; } 
        public String[] Executables { get; internal set; }

        public override String ToString()
        {
            return FileTypeName;
        }

        #endregion
    }
}
