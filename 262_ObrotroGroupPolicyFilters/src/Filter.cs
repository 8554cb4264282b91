/*
 * Provides the shared base for filters. Every setting lives in a TransactionalPropertyBag keyed by
 * property name: the common Name, Mode, Enabled and Comment, plus whatever data a derived filter
 * adds. Validation runs when the bag raises Preparing. Serialization writes the properties named
 * by DataProperties plus the four common ones as name/value pairs in XML. CreateAttributes asks
 * the derived filter for its attributes and writes each one that is missing into a scripting
 * document, and ValueBasedFilter passes a display value into the description and result tokens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.GroupPolicy.Filters.AttributeTypes;
using Obrotro.GroupPolicy.Filters.Resources;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Trace=System.Diagnostics.Trace;

namespace Obrotro.GroupPolicy.Filters
{
    public abstract class FilterBase : IFilter, INotifyPropertyChanged
    {
        /// <summary>
        /// Hooking Validate to Preparing means a derived override's checks run whenever the bag
        /// raises that event, and any exception from Validate comes out of that event.
        /// </summary>
        internal FilterBase()
        {
            PropertyBag = new TransactionalPropertyBag(this);
            PropertyBag.Preparing += (s, e) => Validate();
        }

        /// <summary>
        /// Copies every entry into this filter's own bag instead of adopting the given one, so the
        /// bag in use is the one with the Preparing handler attached.
        /// </summary>
        protected FilterBase(TransactionalPropertyBag initialState)
            : this()
        {
            foreach (KeyValuePair<string, object> entry in initialState)
            {
                PropertyBag.Set<object>(entry.Key, entry.Value);
            }
        }

        public string Name
        {
            get { return PropertyBag.Get<string>("Name"); }
            // The name is checked before it is stored, so this setter never puts an invalid name
            // into the bag.
            set
            {
                ValidateName(value);
                PropertyBag.Set<string>("Name", value);
            }
        }

        public string FilterType
        {
            get
            {
                // Single throws unless exactly one FilterAttribute, counting inherited ones, is
                // found on the concrete type.
                return (GetType().GetCustomAttributes(typeof(FilterAttribute), true).Cast<FilterAttribute>()).Single().Name;
            }
        }

        public Mode Mode
        {
            // Missing entries fall back to defaults: Allow mode, enabled, and an empty comment.
            get { return PropertyBag.Get<Mode>("Mode", Mode.Allow); }
            set { PropertyBag.Set<Mode>("Mode", value); }
        }

        protected string LocalizedMode
        {
            get { return (Mode.ToString() == "Allow" ? Strings.Allow : Strings.Deny); }
        }

        protected string ModeToken
        {
            get { return FilterStringTable.Tokenize(Mode.ToString()); }
        }

        public bool Enabled
        {
            get { return PropertyBag.Get<bool>("Enabled", true); }
            set { PropertyBag.Set<bool>("Enabled", value); }
        }

        public string Comment
        {
            get { return PropertyBag.Get<string>("Comment", string.Empty); }
            set { PropertyBag.Set<string>("Comment", value); }
        }

        public virtual void Validate()
        {
            ValidateName(Name);
        }

        /// <summary>
        /// Rejects null, empty, and any name with a character from Path.GetInvalidFileNameChars.
        /// The error message lists those characters with control characters removed so the message
        /// stays printable.
        /// </summary>
        private static void ValidateName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException(Strings.ErrorNoName);
            }

            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                throw new InvalidOperationException(Strings.ErrorInvalidName(new string(
                    Path.GetInvalidFileNameChars().Where(c => !char.IsControl(c)).ToArray())));
            }
        }

        /// <summary>
        ///     Gets the bag holding the information specific to the filter type.
        /// </summary>
        /// <remarks>
        ///     This class contains all the global properties that are common to every filter.
        ///     Derived classes should add properties to this bag for any data that's unique to the
        ///     particular filter type, such as registry attributes.
        /// </remarks>
        protected TransactionalPropertyBag PropertyBag { get; private set; }

        public virtual string DescriptionToken()
        {
            // The resource key is the filter type name plus "Description", for example
            // "AccessControlDescription", with the mode token as its argument.
            return FilterStringTable.Tokenize(this.FilterType + "Description", this.ModeToken);
        }

        public virtual string ReportingDescriptionToken()
        {
            return FilterStringTable.Tokenize(this.FilterType + "Reporting" + this.Mode.ToString());
        }

        public virtual String ResultTokenModifier()
        {
            return string.Empty;
        }

        public virtual IEnumerable<String> ResultTokenArguments()
        {
            return new string[] {};
        }

        internal abstract IEnumerable<Obrotro.GroupPolicy.Filters.AttributeTypes.IAttribute> GetAttributes(Phase phase);
        public abstract String Synopsis { get; }
        public abstract string Expression();
        public abstract bool Matches(string search);
        public abstract bool Overlaps(IFilter other);
        public abstract IFilter Clone();

        /// <summary>
        /// Writes an object array of alternating property names and values, derived filter data
        /// first and then Name, Enabled, Mode and Comment. An access control filter has 7
        /// properties and so produces 14 items. The XML declaration is left out.
        /// </summary>
        public virtual byte[] Serialize()
        {
            MemoryStream stream = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings()
            {
                ConformanceLevel = ConformanceLevel.Document,
                OmitXmlDeclaration = true
            });

            List<object> items = new List<object>();
            foreach (PropertyInfo prop in AllDataProperties)
            {
                items.Add(prop.Name);
                items.Add(prop.GetValue(this, null));
            }
            XmlSerializer serializer = CreateSerializer();
            serializer.Serialize(writer, items.ToArray());
            stream.Position = 0;
            return stream.ToArray();
        }

        /// <summary>
        /// Clears the bag and reads the pairs back two items at a time, using each name as the bag
        /// key, so a property's bag key must equal its name for the round trip to restore it.
        /// </summary>
        public virtual void Deserialize(byte[] contents)
        {
            PropertyBag.Clear();

            XmlSerializer serializer = CreateSerializer();
            object[] items = (object[])serializer.Deserialize(new MemoryStream(contents));
            for (int i = 0; i < items.Length; i += 2)
            {
                PropertyBag.Set<object>((string)(items[i]), items[i+1]);
            }
        }

        protected abstract IEnumerable<string> DataProperties { get; }
        
        private IEnumerable<PropertyInfo> AllDataProperties
        {
            get
            {
                // Each name is looked up as an instance property of the concrete type, public or
                // not, so every DataProperties entry must match a property name exactly.
                IEnumerable<string> all = DataProperties.Concat(new string[] { "Name", "Enabled", "Mode", "Comment" });
                return all.Select(s => GetType().GetProperty(s, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance));
            }
        }

        private XmlSerializer CreateSerializer()
        {
            XmlSerializer serializer;
            // One serializer is built per concrete filter type and cached, because the known types
            // depend on that type's properties. Passing the property types as extra types lets
            // values such as enums be written inside the object array.
            if (!_serializers.TryGetValue(GetType(), out serializer))
            {
                IEnumerable<Type> knownTypes = AllDataProperties.Select(p => p.PropertyType).Distinct();
                serializer = new XmlSerializer(typeof(object[]), knownTypes.ToArray());
                _serializers[GetType()] = serializer;
            }
            return serializer;
        }

        private static Dictionary<Type, XmlSerializer> _serializers = new Dictionary<Type,XmlSerializer>();

        /// <summary>
        /// Attributes already in the document under the same name are left alone, so filters that
        /// share an attribute name add it only once. When no object type is registered for an
        /// attribute's type name, the attribute is traced and skipped and the loop moves on.
        /// </summary>
        public virtual void CreateAttributes(IDictionary<string, ScriptingLib.IGPFObjectType> attrTypes, Phase phase, ScriptingLib.IGPFDocument doc)
        {
            using (Utilities.ComDisposer d = new Utilities.ComDisposer())
            {
                ScriptingLib.IGPFAttributeCollection attrs = d.Add(doc.Attributes);
                
                foreach (Obrotro.GroupPolicy.Filters.AttributeTypes.IAttribute attr in GetAttributes(phase))
                {
                    if (d.Add(attrs[attr.AttributeName]) == null)
                    {
                        ScriptingLib.IGPFObjectType type;
                        if (!attrTypes.TryGetValue(attr.AttributeType, out type))
                        {
                            Trace.WriteLine("No attribute type found for " + attr.AttributeName);
                            continue;
                        }

                        attr.SaveAttribute(d.Add(doc.CreateAttribute(attr.AttributeName, type)));
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new, unattached property bag with the same values as the current one.
        /// </summary>
        /// <remarks>
        /// This method is used by derived classes to implement <see cref="Clone"/>.  It is safe
        /// to modify the returned bag without affecting the filter's property bag. 
        /// </remarks>
        protected TransactionalPropertyBag CopyPropertyBag()
        {
            // Built without an owner, unlike the bag made in the constructor, and filled with the
            // same keys and values.
            TransactionalPropertyBag newBag = new TransactionalPropertyBag();
            foreach (KeyValuePair<string, object> entry in PropertyBag)
            {
                newBag.Set<object>(entry.Key, entry.Value);
            }
            return newBag;
        }

        /// <summary>
        /// Returns true if <paramref name="lhs"/> is the same as <paramref name="rhs"/>.
        /// </summary>
        private static bool AreEqual<T>(T lhs, T rhs)
        {
            // Checks both directions so a null on either side doesn't throw. Two nulls compare as
            // not equal, because neither side gets to call Equals.
            return (lhs != null && lhs.Equals(rhs)) || (rhs != null && rhs.Equals(lhs));
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are kept by the bag together with this filter, so notifications follow
            // changes made through the bag.
            add { PropertyBag.AddPropertyChangedHandler(this, value); }
            remove { PropertyBag.RemovePropertyChangedHandler(this, value); }
        }
    }

    /// <summary>
    /// Base for filters with one display value: FilterValue becomes an argument of the description,
    /// reporting and result tokens.
    /// </summary>
    public abstract class ValueBasedFilter : FilterBase
    {
        internal ValueBasedFilter()
            : base()
        {
        }

        protected ValueBasedFilter(TransactionalPropertyBag initialState)
            : base(initialState)
        {
        }

        public abstract string FilterValue { get; set; }

        public override string DescriptionToken()
        {
            return FilterStringTable.Tokenize(this.FilterType + "Description", this.ModeToken, this.FilterValue);
        }

        public override string ReportingDescriptionToken()
        {
            return FilterStringTable.Tokenize(this.FilterType + "Reporting" + this.Mode.ToString(), this.FilterValue);
        }

        /// <summary>
        /// Yields exactly one argument, the FilterValue current at the time the sequence is
        /// enumerated.
        /// </summary>
        public override IEnumerable<String> ResultTokenArguments()
        {
            yield return FilterValue;
        }
    }
}
