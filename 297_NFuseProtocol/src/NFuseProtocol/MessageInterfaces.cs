/*
 * Declares eight sealed response-message classes, each pairing a static table of field descriptors
 * with plain public fields and string-keyed accessors, so generic XML code can read and write a
 * message without .NET reflection. Every class carries the same four error fields (ErrorId,
 * BrowserError, MPSError, RemedyHint); five add their own payload fields and three carry nothing
 * else. Each descriptor's tag, public field and accessor branches must use the same name, because
 * FieldLookup is keyed by tag while setField and getObjectField match the name string. A caller
 * can look up a descriptor through FieldLookup and pass that name to setField. The descriptor
 * tables and lookups are static, so all instances of a class share them.
 */
using com.obrotro.xml.rt;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol
{
    /// <summary>
    /// Response with the common error fields plus a repeatable AppDataSet and a single CRC string;
    /// it accepts and returns values only through the object-typed accessors.
    /// </summary>
    public sealed class TResponseAppData : BaseXmlMessage, XmlMessage
    {

        /// <summary>
        /// One descriptor per public field, giving its name, value kind (scalar string, struct, or
        /// array of either) and XML mapping; the two UM_ARRAY_* entries here are exactly the fields
        /// setField routes through ExtendArray.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] 
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("AppDataSet", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("CRC", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };

        /// <summary>
        /// Hands out the shared static array itself, so a caller that writes into it changes the
        /// descriptors of every TResponseAppData instance.
        /// </summary>
        public FieldDescriptor[] Fields { get { return fields; } }

        /// <summary>
        /// Static initializers run in textual order, so this must stay below fields; moved above
        /// it, ToDictionary would see a null source and the type would fail to initialize. A
        /// repeated XmlTag would also make ToDictionary throw during type initialization, so each
        /// tag must be unique. Here six descriptors give six keys.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary>
        /// Same shared dictionary for every instance; its keys are the descriptor tags, matched
        /// case-sensitively by the default string comparer.
        /// </summary>
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        public string ErrorId;
        public string BrowserError;
        /// <summary>
        /// Holds a nested message object; setField only accepts a TMPSError here, and any other
        /// type fails the cast.
        /// </summary>
        public TMPSError MPSError;
        /// <summary>
        /// Stays null until the first RemedyHint value is set and stays null if none ever arrives,
        /// so readers must allow for null as well as an empty array.
        /// </summary>
        public string[] RemedyHint;
        public TAppDataSet[] AppDataSet;
        public string CRC;

        #region reflection support
        /// <summary>
        /// No field of this class is boolean, so every name is refused with false instead of an
        /// exception.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        /// <summary>
        /// Likewise there are no int fields, so this overload reports false for any name.
        /// </summary>
        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Compares the name against each known field in turn and stores the value with a cast to
        /// that field's type, returning true on a match. A name that matches no field returns
        /// false. A value of the wrong type throws InvalidCastException from the cast. A null value
        /// is stored as null for the string and struct fields.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            // String.Equals is ordinal and case-sensitive, so "errorid" does not match; a null
            // fieldName fails every test and ends in the final return false.
            if ("ErrorId".Equals(fieldName))
            {
                // Scalar fields are overwritten: setting ErrorId to "1" and then "2" leaves "2".
                ErrorId = (string)value;
                return true;
            }
            if ("BrowserError".Equals(fieldName))
            {
                BrowserError = (string)value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                // The explicit cast means a value of another type throws here rather than being
                // ignored.
                MPSError = (TMPSError)value;
                return true;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                // The array is passed by ref with one new item, so ExtendArray can replace the
                // array instance; a caller supplies element values one at a time, e.g. "a" then
                // "b", never a whole string[].
                ExtendArray<string>(ref RemedyHint, (string)value);
                return true;
            }
            if ("AppDataSet".Equals(fieldName))
            {
                // Same single-item, by-ref pattern as RemedyHint, but each item must be a
                // TAppDataSet.
                ExtendArray<TAppDataSet>(ref AppDataSet, (TAppDataSet)value);
                return true;
            }
            if ("CRC".Equals(fieldName))
            {
                CRC = (string)value;
                return true;
            }
            // Unknown names are reported with false here, whereas getObjectField throws for the
            // same names.
            return false;
        }

        /// <summary>
        /// No boolean fields exist, so any name is rejected with ArgumentException.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// No int fields exist, so every call throws.
        /// </summary>
        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// No int-array fields exist either, so this always throws.
        /// </summary>
        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Mirrors setField's name list and returns the current value boxed as object; unset fields
        /// come back as null.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ErrorId".Equals(fieldName))
            {
                return ErrorId;
            }
            if ("BrowserError".Equals(fieldName))
            {
                return BrowserError;
            }
            if ("MPSError".Equals(fieldName))
            {
                return MPSError;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                // Returns the field's own array reference, so a caller that writes into it changes
                // this message.
                return RemedyHint;
            }
            if ("AppDataSet".Equals(fieldName))
            {
                return AppDataSet;
            }
            if ("CRC".Equals(fieldName))
            {
                return CRC;
            }
            // Any name not listed above, including null, ends here; callers reading unknown names
            // must catch ArgumentException.
            throw new ArgumentException();
        }
        #endregion
    }

    /// <summary>
    /// Response whose payload is a repeatable CapabilityId structure alongside the common error
    /// fields.
    /// </summary>
    public sealed class TResponseCapabilities : BaseXmlMessage, XmlMessage
    {

        /// <summary>
        /// CapabilityId comes first here, while in the other classes the error fields lead; the
        /// order does not affect the lookup, which is keyed by tag.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] 
        {
            new FieldDescriptor("CapabilityId", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)
        };

        public FieldDescriptor[] Fields { get { return fields; } }

        /// <summary>
        /// Built from the five descriptors above, so it has five keys; it must stay below fields to
        /// avoid a null source during static initialization.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        /// <summary>
        /// Null until the first CapabilityId item is passed to setField.
        /// </summary>
        public TCapabilityId[] CapabilityId;
        public string ErrorId;
        public string BrowserError;
        public TMPSError MPSError;
        public string[] RemedyHint;

        #region reflection support
        /// <summary>
        /// No boolean members; every call returns false.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Same name-by-name dispatch as the other messages; CapabilityId is checked first, but
        /// every name is distinct, so the order of the tests does not change the outcome.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("CapabilityId".Equals(fieldName))
            {
                // Each call adds one TCapabilityId through ExtendArray, so n matching elements
                // need n calls.
                ExtendArray<TCapabilityId>(ref CapabilityId, (TCapabilityId)value);
                return true;
            }
            if ("ErrorId".Equals(fieldName))
            {
                ErrorId = (string)value;
                return true;
            }
            if ("BrowserError".Equals(fieldName))
            {
                BrowserError = (string)value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                MPSError = (TMPSError)value;
                return true;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                ExtendArray<string>(ref RemedyHint, (string)value);
                return true;
            }
            // Falls through to false for any other name, including ones that differ only in case.
            return false;
        }

        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Returns stored values by name; array fields are returned as the live array and strings
        /// as stored.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("CapabilityId".Equals(fieldName))
            {
                return CapabilityId;
            }
            if ("ErrorId".Equals(fieldName))
            {
                return ErrorId;
            }
            if ("BrowserError".Equals(fieldName))
            {
                return BrowserError;
            }
            if ("MPSError".Equals(fieldName))
            {
                return MPSError;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                return RemedyHint;
            }
            // Unknown or null names throw ArgumentException rather than returning null.
            throw new ArgumentException();
        }
        #endregion
    }

    /// <summary>
    /// Response carrying a single DesktopHostName string next to the common error fields.
    /// </summary>
    public sealed class TResponseDesktopAssignment : BaseXmlMessage, XmlMessage
    {

        /// <summary>
        /// DesktopHostName is a plain UM_STRING, so it is handled by assignment, not ExtendArray.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] 
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("DesktopHostName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };

        public FieldDescriptor[] Fields { get { return fields; } }

        /// <summary>
        /// Five descriptors give five keys; a second descriptor with the same tag would make type
        /// initialization throw.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        public string ErrorId;
        public string BrowserError;
        public TMPSError MPSError;
        public string[] RemedyHint;
        /// <summary>
        /// Null until set; a later setField for this name replaces the earlier value.
        /// </summary>
        public string DesktopHostName;

        #region reflection support
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Matches the name exactly and casts the value to the field's type; only RemedyHint grows
        /// an array here.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("ErrorId".Equals(fieldName))
            {
                ErrorId = (string)value;
                return true;
            }
            if ("BrowserError".Equals(fieldName))
            {
                BrowserError = (string)value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                MPSError = (TMPSError)value;
                return true;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                ExtendArray<string>(ref RemedyHint, (string)value);
                return true;
            }
            if ("DesktopHostName".Equals(fieldName))
            {
                // Overwrites any earlier host name; there is no list of hosts.
                DesktopHostName = (string)value;
                return true;
            }
            // False for any name outside the five above.
            return false;
        }

        /// <summary>
        /// All three typed getters throw unconditionally, because this class has only string,
        /// struct and array fields.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Returns one of the five fields by name, null if it has not been set.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ErrorId".Equals(fieldName))
            {
                return ErrorId;
            }
            if ("BrowserError".Equals(fieldName))
            {
                return BrowserError;
            }
            if ("MPSError".Equals(fieldName))
            {
                return MPSError;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                return RemedyHint;
            }
            if ("DesktopHostName".Equals(fieldName))
            {
                return DesktopHostName;
            }
            // Reached for any unmatched name; the exception carries no message.
            throw new ArgumentException();
        }
        #endregion
    }

    /// <summary>
    /// Response with only the common error fields, so an instance carries nothing beyond ErrorId,
    /// BrowserError, MPSError and RemedyHint.
    /// </summary>
    public sealed class TResponseDisconnectUserSessions : BaseXmlMessage, XmlMessage
    {

        /// <summary>
        /// Four descriptors, the smallest table in this set; any field added to the class needs a
        /// descriptor here as well as branches in both accessors.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] 
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)
        };

        public FieldDescriptor[] Fields { get { return fields; } }

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        public string ErrorId;
        public string BrowserError;
        public TMPSError MPSError;
        public string[] RemedyHint;

        #region reflection support
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Handles exactly the four error fields; with no payload fields, any other name returns
        /// false.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("ErrorId".Equals(fieldName))
            {
                ErrorId = (string)value;
                return true;
            }
            if ("BrowserError".Equals(fieldName))
            {
                BrowserError = (string)value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                MPSError = (TMPSError)value;
                return true;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                // One hint is added per call via ExtendArray; the other three fields are replaced
                // on each call.
                ExtendArray<string>(ref RemedyHint, (string)value);
                return true;
            }
            return false;
        }

        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Reads back the four error fields; RemedyHint is returned as the stored array reference,
        /// null if no hint was set.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ErrorId".Equals(fieldName))
            {
                return ErrorId;
            }
            if ("BrowserError".Equals(fieldName))
            {
                return BrowserError;
            }
            if ("MPSError".Equals(fieldName))
            {
                return MPSError;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                return RemedyHint;
            }
            throw new ArgumentException();
        }
        #endregion
    }

    /// <summary>
    /// Response with the common error fields and a repeatable AppDataSet, like TResponseAppData but
    /// without CRC.
    /// </summary>
    public sealed class TResponseDiscSessionData : BaseXmlMessage, XmlMessage
    {

        /// <summary>
        /// AppDataSet is UM_ARRAY_STRUCT with XmlType UM_CURRENT_ELEMENT_NAME, the same pairing as
        /// MPSError but marked as an array.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] 
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("AppDataSet", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };

        public FieldDescriptor[] Fields { get { return fields; } }

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        public string ErrorId;
        public string BrowserError;
        public TMPSError MPSError;
        public string[] RemedyHint;
        /// <summary>
        /// Null until the first TAppDataSet is supplied; setField never accepts a whole
        /// TAppDataSet[].
        /// </summary>
        public TAppDataSet[] AppDataSet;

        #region reflection support
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Five names are recognised; two of them (RemedyHint, AppDataSet) grow arrays and the
        /// other three are overwritten.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("ErrorId".Equals(fieldName))
            {
                ErrorId = (string)value;
                return true;
            }
            if ("BrowserError".Equals(fieldName))
            {
                BrowserError = (string)value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                MPSError = (TMPSError)value;
                return true;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                ExtendArray<string>(ref RemedyHint, (string)value);
                return true;
            }
            if ("AppDataSet".Equals(fieldName))
            {
                // Casting to TAppDataSet before the call means a wrong element type throws here
                // rather than inside ExtendArray.
                ExtendArray<TAppDataSet>(ref AppDataSet, (TAppDataSet)value);
                return true;
            }
            return false;
        }

        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Returns the stored value for one of the five names, or throws for any other.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ErrorId".Equals(fieldName))
            {
                return ErrorId;
            }
            if ("BrowserError".Equals(fieldName))
            {
                return BrowserError;
            }
            if ("MPSError".Equals(fieldName))
            {
                return MPSError;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                return RemedyHint;
            }
            if ("AppDataSet".Equals(fieldName))
            {
                // The array returned is the one held by this message, not a new one.
                return AppDataSet;
            }
            throw new ArgumentException();
        }
        #endregion
    }

    /// <summary>
    /// Response consisting of the common error fields only, with the same four-field layout as the
    /// session-disconnect and logoff responses.
    /// </summary>
    public sealed class TResponseError : BaseXmlMessage, XmlMessage
    {

        /// <summary>
        /// Four descriptors, each matching one public field below by name.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] 
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)
        };

        public FieldDescriptor[] Fields { get { return fields; } }

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        public string ErrorId;
        public string BrowserError;
        public TMPSError MPSError;
        public string[] RemedyHint;

        #region reflection support
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Recognises the four error field names; a value of the wrong type for a matched name
        /// throws InvalidCastException rather than returning false.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("ErrorId".Equals(fieldName))
            {
                ErrorId = (string)value;
                return true;
            }
            if ("BrowserError".Equals(fieldName))
            {
                BrowserError = (string)value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                MPSError = (TMPSError)value;
                return true;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                ExtendArray<string>(ref RemedyHint, (string)value);
                return true;
            }
            // Any other name is refused with false and no field is changed.
            return false;
        }

        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Returns the requested error field; fields never set come back as null.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ErrorId".Equals(fieldName))
            {
                return ErrorId;
            }
            if ("BrowserError".Equals(fieldName))
            {
                return BrowserError;
            }
            if ("MPSError".Equals(fieldName))
            {
                return MPSError;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                return RemedyHint;
            }
            throw new ArgumentException();
        }
        #endregion
    }

    /// <summary>
    /// Response carrying a single LaunchRef string plus the common error fields.
    /// </summary>
    public sealed class TResponseLaunchRef : BaseXmlMessage, XmlMessage
    {

        /// <summary>
        /// LaunchRef is a scalar UM_STRING with UM_TEXT_VALUE, handled by plain assignment in
        /// setField.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] 
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("LaunchRef", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };

        public FieldDescriptor[] Fields { get { return fields; } }

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        public string ErrorId;
        public string BrowserError;
        public TMPSError MPSError;
        public string[] RemedyHint;
        public string LaunchRef;

        #region reflection support
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Dispatches on the five names; LaunchRef, like ErrorId, keeps only the last value set.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("ErrorId".Equals(fieldName))
            {
                ErrorId = (string)value;
                return true;
            }
            if ("BrowserError".Equals(fieldName))
            {
                BrowserError = (string)value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                MPSError = (TMPSError)value;
                return true;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                ExtendArray<string>(ref RemedyHint, (string)value);
                return true;
            }
            if ("LaunchRef".Equals(fieldName))
            {
                // A null value is accepted and clears LaunchRef, since casting null to string
                // succeeds.
                LaunchRef = (string)value;
                return true;
            }
            return false;
        }

        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Returns LaunchRef or an error field by name, throwing ArgumentException for anything
        /// else.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ErrorId".Equals(fieldName))
            {
                return ErrorId;
            }
            if ("BrowserError".Equals(fieldName))
            {
                return BrowserError;
            }
            if ("MPSError".Equals(fieldName))
            {
                return MPSError;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                return RemedyHint;
            }
            if ("LaunchRef".Equals(fieldName))
            {
                return LaunchRef;
            }
            throw new ArgumentException();
        }
        #endregion
    }

    /// <summary>
    /// Response with only the common error fields.
    /// </summary>
    public sealed class TResponseLogoffUserSessions : BaseXmlMessage, XmlMessage
    {

        /// <summary>
        /// Four descriptors; FieldLookup below is built from them once per type, not per instance.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] 
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)
        };

        public FieldDescriptor[] Fields { get { return fields; } }

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        public string ErrorId;
        public string BrowserError;
        public TMPSError MPSError;
        public string[] RemedyHint;

        #region reflection support
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Recognises the four error fields; bool and int values never reach this overload, because
        /// the typed overloads above return false.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("ErrorId".Equals(fieldName))
            {
                ErrorId = (string)value;
                return true;
            }
            if ("BrowserError".Equals(fieldName))
            {
                BrowserError = (string)value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                MPSError = (TMPSError)value;
                return true;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                ExtendArray<string>(ref RemedyHint, (string)value);
                return true;
            }
            // False tells the caller the name is not a field of this message.
            return false;
        }

        /// <summary>
        /// There is no boolean field, so even a valid field name like "ErrorId" throws here.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Returns the named error field as object; callers cast back to string, TMPSError or
        /// string[].
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ErrorId".Equals(fieldName))
            {
                return ErrorId;
            }
            if ("BrowserError".Equals(fieldName))
            {
                return BrowserError;
            }
            if ("MPSError".Equals(fieldName))
            {
                return MPSError;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                return RemedyHint;
            }
            // Unmatched names throw, unlike setField, which reports them with false.
            throw new ArgumentException();
        }
        #endregion
    }
}
