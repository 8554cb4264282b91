/*
 * Defines message classes whose public fields can be read and written by field name, so generic
 * XML handling can fill or read any of them without knowing each class. Each class pairs a static
 * table of FieldDescriptor entries with a dictionary built from that table and keyed by XmlTag.
 * All instances share both, and Fields and FieldLookup expose them. A descriptor's value kind
 * tells which accessor pair serves a field: the int pair for UM_INT, the object pair for strings,
 * structs and arrays. Array fields are filled one element per setField call through the inherited
 * ExtendArray. Unknown names make the getters throw ArgumentException, while the setters return
 * false.
 */
namespace NFuseProtocol
{
    using com.obrotro.xml.rt;
    using System;
    using System.Linq;

    /// <summary>
    /// Message with five reference-typed fields, all served by the object accessors. No field is
    /// bool or int, so the bool, int and int-array accessors never succeed.
    /// </summary>
    public sealed class TRequestSubscriptionEvent : BaseXmlMessage, XmlMessage
    {
        public string InName;
        public TCredentials Credentials;
        public string SubscribeAction;
        public string UserQuestionResponse;
        public string Locale;
        /// <summary>
        /// Descriptor table in declaration order. The first argument of each entry is the same
        /// string the accessors below compare against, so a name taken from this table can be
        /// passed straight to getObjectField or setField. Credentials is the only UM_STRUCT entry
        /// and the only one marked UM_CURRENT_ELEMENT_NAME; the string entries are UM_TEXT_VALUE.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("SubscribeAction", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("UserQuestionResponse", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Locale", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };
        /// <summary>
        /// Built once when the type is initialised. ToDictionary throws on a repeated key, so
        /// adding a descriptor whose XmlTag duplicates another would make the class fail to
        /// initialise at its first use.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary>
        /// No field of this class is boolean, so every name, including null, ends in
        /// ArgumentException.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// No UM_INT field exists here, so this always throws.
        /// </summary>
        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// No int-array field exists here, so this always throws.
        /// </summary>
        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Ordinal, case-sensitive match via string.Equals: "inname" or a null name falls through
        /// to the ArgumentException. A field that was never set returns null rather than throwing.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("InName".Equals(fieldName))
            {
                return InName;
            }
            if ("Credentials".Equals(fieldName))
            {
                return Credentials;
            }
            if ("SubscribeAction".Equals(fieldName))
            {
                return SubscribeAction;
            }
            if ("UserQuestionResponse".Equals(fieldName))
            {
                return UserQuestionResponse;
            }
            if ("Locale".Equals(fieldName))
            {
                return Locale;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Always returns false, since no boolean field exists. The setters report an unknown name
        /// with false instead of throwing, unlike the getters.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        /// <summary>
        /// Always returns false. An int value meant for a string field is not converted; it must go
        /// through the object overload.
        /// </summary>
        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Each branch casts the boxed value to the field's type. A value of the wrong type throws
        /// InvalidCastException and the field keeps its old value. A null value passes the cast and
        /// clears the field. An unmatched name returns false and changes nothing.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("InName".Equals(fieldName))
            {
                InName = (string)value;
                return true;
            }
            if ("Credentials".Equals(fieldName))
            {
                Credentials = (TCredentials)value;
                return true;
            }
            if ("SubscribeAction".Equals(fieldName))
            {
                SubscribeAction = (string)value;
                return true;
            }
            if ("UserQuestionResponse".Equals(fieldName))
            {
                UserQuestionResponse = (string)value;
                return true;
            }
            if ("Locale".Equals(fieldName))
            {
                Locale = (string)value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the shared static array itself, so a change to its elements is seen by every
        /// instance of this class.
        /// </summary>
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }

        /// <summary>
        /// Returns the shared dictionary instance, keyed by each descriptor's XmlTag, not a
        /// per-message copy.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }
    }

    /// <summary>
    /// Same accessor layout as the event message, with SubscriptionId in place of the action and
    /// response strings. All four fields are reference types handled by the object pair.
    /// </summary>
    public sealed class TRequestSubscriptionStatus : BaseXmlMessage, XmlMessage
    {
        public string InName;
        public string SubscriptionId;
        public TCredentials Credentials;
        public string Locale;
        /// <summary>
        /// Order matches the field declarations. Credentials is the single struct entry; the other
        /// three are plain text values.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SubscriptionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("Locale", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };
        /// <summary>
        /// Initialised once per type; a duplicate XmlTag in the table above would throw here during
        /// type initialisation.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary>
        /// No boolean field; always throws.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// No int field; always throws.
        /// </summary>
        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// No int-array field; always throws.
        /// </summary>
        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Compares names in a fixed order and returns the first match. Unset fields come back as
        /// null. Any other name, including a null one, throws ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("InName".Equals(fieldName))
            {
                return InName;
            }
            if ("SubscriptionId".Equals(fieldName))
            {
                return SubscriptionId;
            }
            if ("Credentials".Equals(fieldName))
            {
                return Credentials;
            }
            if ("Locale".Equals(fieldName))
            {
                return Locale;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// No boolean field, so this always reports false.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        /// <summary>
        /// No int field, so this always reports false.
        /// </summary>
        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Returns true once a name matches and the cast succeeds. A mismatched value type throws
        /// InvalidCastException before the assignment. Unknown names return false.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("InName".Equals(fieldName))
            {
                InName = (string)value;
                return true;
            }
            if ("SubscriptionId".Equals(fieldName))
            {
                SubscriptionId = (string)value;
                return true;
            }
            if ("Credentials".Equals(fieldName))
            {
                Credentials = (TCredentials)value;
                return true;
            }
            if ("Locale".Equals(fieldName))
            {
                Locale = (string)value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shared static table, not a per-instance copy.
        /// </summary>
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }

        /// <summary>
        /// Shared static lookup keyed by XmlTag.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }
    }

    /// <summary>
    /// Mixes three struct fields, two strings and one int. The int is the only field reachable
    /// through the int accessors; the other five go through the object pair.
    /// </summary>
    public sealed class TRequestTicket : BaseXmlMessage, XmlMessage
    {
        public TCredentials Credentials;
        public TTicketType TicketType;
        public string TicketTag;
        /// <summary>
        /// Value-typed, so it reads as 0 until set; unlike the reference fields, there is no null
        /// state to tell "unset" from zero.
        /// </summary>
        public int TimetoLive;
        public string LaunchRef;
        public TSessionContext SessionContext;
        /// <summary>
        /// TimetoLive is the only UM_INT entry, which is why it has a branch in getIntField and
        /// setField(int) but none in the object accessors.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("TicketType", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("TicketTag", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("TimetoLive", FieldType.UM_INT, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("LaunchRef", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SessionContext", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };
        /// <summary>
        /// Built once from the table above; a repeated XmlTag would fail type initialisation.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary>
        /// No boolean field; always throws.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Example: after setField("TimetoLive", 30), this returns 30. Any other name, including
        /// the string fields, throws ArgumentException.
        /// </summary>
        public int getIntField(string fieldName)
        {
            if ("TimetoLive".Equals(fieldName))
            {
                return TimetoLive;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// No int-array field; always throws.
        /// </summary>
        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Has no TimetoLive branch, so getObjectField("TimetoLive") throws ArgumentException; the
        /// int is read only through getIntField.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("Credentials".Equals(fieldName))
            {
                return Credentials;
            }
            if ("TicketType".Equals(fieldName))
            {
                return TicketType;
            }
            if ("TicketTag".Equals(fieldName))
            {
                return TicketTag;
            }
            if ("LaunchRef".Equals(fieldName))
            {
                return LaunchRef;
            }
            if ("SessionContext".Equals(fieldName))
            {
                return SessionContext;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// No boolean field; always false.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        /// <summary>
        /// C# picks this overload for an unboxed int argument, so setField("TimetoLive", 30) lands
        /// here and returns true. Every other name returns false.
        /// </summary>
        public bool setField(string fieldName, int value)
        {
            if ("TimetoLive".Equals(fieldName))
            {
                TimetoLive = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A boxed int sent here for TimetoLive, e.g. setField("TimetoLive", (object)30), matches
        /// no branch and returns false without setting anything. The struct casts throw
        /// InvalidCastException on a value of another type.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("Credentials".Equals(fieldName))
            {
                Credentials = (TCredentials)value;
                return true;
            }
            if ("TicketType".Equals(fieldName))
            {
                TicketType = (TTicketType)value;
                return true;
            }
            if ("TicketTag".Equals(fieldName))
            {
                TicketTag = (string)value;
                return true;
            }
            if ("LaunchRef".Equals(fieldName))
            {
                LaunchRef = (string)value;
                return true;
            }
            if ("SessionContext".Equals(fieldName))
            {
                SessionContext = (TSessionContext)value;
                return true;
            }
            return false;
        }

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }

        public System.Collections.Generic.Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }
    }

    /// <summary>
    /// Two-field message: one struct and one string, both through the object accessors.
    /// </summary>
    public sealed class TRequestUserInfo : BaseXmlMessage, XmlMessage
    {
        public TCredentials Credentials;
        public string DesiredInfo;
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("DesiredInfo", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };
        /// <summary>
        /// One-time lookup built from the two descriptors above.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary>
        /// No boolean field; always throws.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// No int field; always throws.
        /// </summary>
        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// No int-array field; always throws.
        /// </summary>
        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Only the two declared names resolve; any other name throws ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("Credentials".Equals(fieldName))
            {
                return Credentials;
            }
            if ("DesiredInfo".Equals(fieldName))
            {
                return DesiredInfo;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// No boolean field; always false.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        /// <summary>
        /// No int field; always false.
        /// </summary>
        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Returns false for unknown names. A wrongly typed value throws InvalidCastException from
        /// the cast.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("Credentials".Equals(fieldName))
            {
                Credentials = (TCredentials)value;
                return true;
            }
            if ("DesiredInfo".Equals(fieldName))
            {
                DesiredInfo = (string)value;
                return true;
            }
            return false;
        }

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }

        public System.Collections.Generic.Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }
    }

    /// <summary>
    /// Same fields, descriptors and accessor behaviour as TRequestUserInfo; the two differ only in
    /// type name.
    /// </summary>
    public sealed class TRequestValidateCredentials : BaseXmlMessage, XmlMessage
    {
        public TCredentials Credentials;
        public string DesiredInfo;
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("DesiredInfo", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };
        /// <summary>
        /// One-time lookup over the two descriptors.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary>
        /// No boolean field; always throws.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// No int field; always throws.
        /// </summary>
        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// No int-array field; always throws.
        /// </summary>
        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Resolves only Credentials and DesiredInfo, otherwise throws ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("Credentials".Equals(fieldName))
            {
                return Credentials;
            }
            if ("DesiredInfo".Equals(fieldName))
            {
                return DesiredInfo;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// No boolean field; always false.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        /// <summary>
        /// No int field; always false.
        /// </summary>
        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Unknown names return false; a value of the wrong type throws on the cast.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("Credentials".Equals(fieldName))
            {
                Credentials = (TCredentials)value;
                return true;
            }
            if ("DesiredInfo".Equals(fieldName))
            {
                DesiredInfo = (string)value;
                return true;
            }
            return false;
        }

        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }

        public System.Collections.Generic.Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }
    }

    /// <summary>
    /// Response carrying error details plus two repeatable fields. RemedyHint and AccountInfo are
    /// arrays filled element by element.
    /// </summary>
    public sealed class TResponseAccountInfo : BaseXmlMessage, XmlMessage
    {
        public string ErrorId;
        public TMPSError MPSError;
        public string BrowserError;
        /// <summary>
        /// Stays null until the first element arrives through setField, so readers must allow a
        /// null array.
        /// </summary>
        public string[] RemedyHint;
        public TAccountInfo[] AccountInfo;
        /// <summary>
        /// The two UM_ARRAY_* entries mark the repeatable fields. Their setField branches hand one
        /// element at a time to ExtendArray instead of assigning an array.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("AccountInfo", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };
        /// <summary>
        /// One-time lookup built from the five descriptors above.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary>
        /// No boolean field; always throws.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// No int field; always throws.
        /// </summary>
        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// No int-array field; always throws.
        /// </summary>
        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// For the array fields this returns the whole array collected so far, or null if none was
        /// added; the array comes back typed as object.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ErrorId".Equals(fieldName))
            {
                return ErrorId;
            }
            if ("MPSError".Equals(fieldName))
            {
                return MPSError;
            }
            if ("BrowserError".Equals(fieldName))
            {
                return BrowserError;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                return RemedyHint;
            }
            if ("AccountInfo".Equals(fieldName))
            {
                return AccountInfo;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// No boolean field; always false.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        /// <summary>
        /// No int field; always false.
        /// </summary>
        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// Scalar fields are overwritten by each call. The array fields are not: each call passes a
        /// single element, so a value must be one string or one TAccountInfo, not an array.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("ErrorId".Equals(fieldName))
            {
                ErrorId = (string)value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                MPSError = (TMPSError)value;
                return true;
            }
            if ("BrowserError".Equals(fieldName))
            {
                BrowserError = (string)value;
                return true;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                // ExtendArray receives the field by reference along with this one element, so it
                // can put a different array in the field. Example: two calls with "a" and "b" each
                // pass one string here.
                ExtendArray(ref RemedyHint, (string)value);
                return true;
            }
            if ("AccountInfo".Equals(fieldName))
            {
                // Same per-element path for the struct array; a value that is not a TAccountInfo
                // throws InvalidCastException before ExtendArray is reached.
                ExtendArray(ref AccountInfo, (TAccountInfo)value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shared static table, not a per-instance copy.
        /// </summary>
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }

        /// <summary>
        /// Shared static lookup keyed by XmlTag.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }
    }

    /// <summary>
    /// The largest message here: twenty fields, of which RetryDelayHint is the only int and
    /// RemedyHint and ServerAddress are the only arrays. The rest are strings or single structs,
    /// all through the object pair.
    /// </summary>
    public sealed class TResponseAddress : BaseXmlMessage, XmlMessage
    {
        public string ErrorId;
        public string BrowserError;
        public TMPSError MPSError;
        public string[] RemedyHint;
        /// <summary>
        /// Reads as 0 until set, with no separate "absent" state.
        /// </summary>
        public int RetryDelayHint;
        public string RetryReason;
        public string RetryKey;
        public string SessionSharingKey;
        public TServerAddress[] ServerAddress;
        public string ServerType;
        public string ConnectionType;
        public string ClientType;
        public string TicketTag;
        public string DisconnectedSession;
        public TSSLRelayAddress SSLRelayAddress;
        public string FarmLoadHint;
        public TCGPAddress CGPAddress;
        public string WebSocketPort;
        public string Ticket;
        public string LaunchRef;
        /// <summary>
        /// Order matches the field declarations. RetryDelayHint is the only UM_INT entry, so it
        /// alone is missing from the object accessors. The two UM_ARRAY_* entries are the fields
        /// routed through ExtendArray.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[]
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("RetryDelayHint", FieldType.UM_INT, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("RetryReason", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("RetryKey", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SessionSharingKey", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ServerAddress", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ServerType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ConnectionType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("TicketTag", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("DisconnectedSession", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SSLRelayAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("FarmLoadHint", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("CGPAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("WebSocketPort", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Ticket", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("LaunchRef", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };
        /// <summary>
        /// Built once; with twenty tags, a single duplicate among them would make the type fail to
        /// initialise.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary>
        /// No boolean field; always throws.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Only RetryDelayHint resolves; asking for a string field such as WebSocketPort throws
        /// ArgumentException.
        /// </summary>
        public int getIntField(string fieldName)
        {
            if ("RetryDelayHint".Equals(fieldName))
            {
                return RetryDelayHint;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// No int-array field; always throws.
        /// </summary>
        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// A linear chain of ordinal comparisons, so the last name, LaunchRef, takes nineteen
        /// checks. RetryDelayHint has no branch here and throws ArgumentException like any unknown
        /// name.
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
            if ("RetryReason".Equals(fieldName))
            {
                return RetryReason;
            }
            if ("RetryKey".Equals(fieldName))
            {
                return RetryKey;
            }
            if ("SessionSharingKey".Equals(fieldName))
            {
                return SessionSharingKey;
            }
            if ("ServerAddress".Equals(fieldName))
            {
                return ServerAddress;
            }
            if ("ServerType".Equals(fieldName))
            {
                return ServerType;
            }
            if ("ConnectionType".Equals(fieldName))
            {
                return ConnectionType;
            }
            if ("ClientType".Equals(fieldName))
            {
                return ClientType;
            }
            if ("TicketTag".Equals(fieldName))
            {
                return TicketTag;
            }
            if ("DisconnectedSession".Equals(fieldName))
            {
                return DisconnectedSession;
            }
            if ("SSLRelayAddress".Equals(fieldName))
            {
                return SSLRelayAddress;
            }
            if ("FarmLoadHint".Equals(fieldName))
            {
                return FarmLoadHint;
            }
            if ("CGPAddress".Equals(fieldName))
            {
                return CGPAddress;
            }
            if ("WebSocketPort".Equals(fieldName))
            {
                return WebSocketPort;
            }
            if ("Ticket".Equals(fieldName))
            {
                return Ticket;
            }
            if ("LaunchRef".Equals(fieldName))
            {
                return LaunchRef;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// No boolean field; always false.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        /// <summary>
        /// Handles only RetryDelayHint; any other name, including string fields, returns false.
        /// </summary>
        public bool setField(string fieldName, int value)
        {
            if ("RetryDelayHint".Equals(fieldName))
            {
                RetryDelayHint = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scalar strings and structs are replaced on each call. RemedyHint and ServerAddress take
        /// one element per call. A boxed int for RetryDelayHint matches no branch and returns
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
                // One string per call goes to ExtendArray together with the field reference.
                ExtendArray(ref RemedyHint, (string)value);
                return true;
            }
            if ("RetryReason".Equals(fieldName))
            {
                RetryReason = (string)value;
                return true;
            }
            if ("RetryKey".Equals(fieldName))
            {
                RetryKey = (string)value;
                return true;
            }
            if ("SessionSharingKey".Equals(fieldName))
            {
                SessionSharingKey = (string)value;
                return true;
            }
            if ("ServerAddress".Equals(fieldName))
            {
                // One TServerAddress per call; a value of another type throws InvalidCastException
                // before ExtendArray runs.
                ExtendArray(ref ServerAddress, (TServerAddress)value);
                return true;
            }
            if ("ServerType".Equals(fieldName))
            {
                ServerType = (string)value;
                return true;
            }
            if ("ConnectionType".Equals(fieldName))
            {
                ConnectionType = (string)value;
                return true;
            }
            if ("ClientType".Equals(fieldName))
            {
                ClientType = (string)value;
                return true;
            }
            if ("TicketTag".Equals(fieldName))
            {
                TicketTag = (string)value;
                return true;
            }
            if ("DisconnectedSession".Equals(fieldName))
            {
                DisconnectedSession = (string)value;
                return true;
            }
            if ("SSLRelayAddress".Equals(fieldName))
            {
                SSLRelayAddress = (TSSLRelayAddress)value;
                return true;
            }
            if ("FarmLoadHint".Equals(fieldName))
            {
                FarmLoadHint = (string)value;
                return true;
            }
            if ("CGPAddress".Equals(fieldName))
            {
                CGPAddress = (TCGPAddress)value;
                return true;
            }
            if ("WebSocketPort".Equals(fieldName))
            {
                WebSocketPort = (string)value;
                return true;
            }
            if ("Ticket".Equals(fieldName))
            {
                Ticket = (string)value;
                return true;
            }
            if ("LaunchRef".Equals(fieldName))
            {
                LaunchRef = (string)value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shared static table, not a per-instance copy.
        /// </summary>
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }

        /// <summary>
        /// Shared static lookup keyed by XmlTag.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }
    }
}
