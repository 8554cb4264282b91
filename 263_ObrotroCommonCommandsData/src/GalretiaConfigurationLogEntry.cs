/*
 * Carries one configuration log entry with its per-property changes and reference changes, plus an
 * icon wrapper that stores raw bytes and exposes them as Base64. Every class pairs an internal
 * parameterless constructor with internal setters, so most fields can only be filled from inside
 * this assembly. Each public constructor sets just one field and throws ArgumentNullException on
 * null input; the string constructors also throw it on an empty string. ToString returns that
 * field, or null when the internal constructor left it unset.
 */
using System;

namespace Obrotro.Common.Commands.Data
{
    public sealed class GalretiaConfigurationLogEntry
    {
        #region CTOR

        /// <summary>
        /// Leaves EntryId null, so ToString returns null until it is set internally.
        /// </summary>
        internal GalretiaConfigurationLogEntry() { } //For use in API

        public GalretiaConfigurationLogEntry(String str)
        {
            if (String.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            EntryId = str;
        }

        #endregion

        #region Public

        public String EntryId { get; internal set; }
        public Nullable<DateTime> Date { get; internal set; }
        public String Account { get; internal set; }
        /// <summary>
        /// Nullable, so a missing task type stays null instead of defaulting to None.
        /// </summary>
        public Nullable<LogTaskType> TaskType { get; internal set; }
        /// <summary>
        /// Not nullable: an entry whose item type is never set reports Application (0).
        /// </summary>
        public LogItemType ItemType { get; internal set; }
        public String ItemName { get; internal set; }
        public String Description { get; internal set; }
        public LogPropertyDetail[] Details { get; internal set; }
        public LogReference[] References { get; internal set; }

        public override String ToString()
        {
            return EntryId;
        }

        #endregion
    }

    public class GalretiaIcon
    {
        #region CTOR

        internal GalretiaIcon() { } //For use in API

        /// <summary>
        /// The string must be Base64. Convert.FromBase64String throws FormatException on malformed
        /// text.
        /// </summary>
        public GalretiaIcon(String str)
        {
            if (String.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            IconData = Convert.FromBase64String(str);
        }

        public GalretiaIcon(Byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Keeps the caller's array reference, so later changes to that array show up in
            // EncodedIconData.
            IconData = data;
        }

        #endregion

        #region Internal/Public

        /// <summary>
        /// Raw bytes stay internal. Callers outside the assembly see them only as the Base64 text
        /// from EncodedIconData.
        /// </summary>
        internal Byte[] IconData { get; set; }
        public String[] IconFormats { get; internal set; }

        public String EncodedIconData
        {
            get
            {
                if (IconData == null)
                {
                    return null;
                }
                // Re-encodes on every read. For example, bytes {1, 2, 3} give "AQID".
                return Convert.ToBase64String(IconData);
            }
        }

        public override String ToString()
        {
            return EncodedIconData;
        }

        #endregion
    }
    
    public class LogPropertyDetail
    {
        #region CTOR

        internal LogPropertyDetail() { } //For use in API

        public LogPropertyDetail(String str)
        {
            if (String.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            PropertyName = str;
        }

        #endregion

        #region Public

        public String PropertyName { get; internal set; }
        /// <summary>
        /// Both values are plain strings and stay null unless set internally.
        /// </summary>
        public String OldValue { get; internal set; }
        public String NewValue { get; internal set; }

        public override String ToString()
        {
            return PropertyName;
        }

        #endregion
    }

    public class LogReference
    {
        #region CTOR

        internal LogReference() { } //For use in API

        public LogReference(String str)
        {
            if (String.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            ReferenceType = str;
        }

        #endregion

        #region Public

        public String ReferenceType { get; internal set; }
        /// <summary>
        /// Lists of added and removed items for the type named in ReferenceType.
        /// </summary>
        public String[] Added { get; internal set; }
        public String[] Removed { get; internal set; }

        public override String ToString()
        {
            return ReferenceType;
        }

        #endregion
    }
}
