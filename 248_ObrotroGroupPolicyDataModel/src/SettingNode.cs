/*
 * Builds and edits a tree of group policy setting nodes. A root is seeded by deep-copying the
 * template registered for the container's current phase. Schema loading places one leaf per
 * setting type under category folder nodes. Document loading and saving move parameter values
 * between the leaves' setting objects and a COM settings group. Each node keeps its comment,
 * setting and configured flag in a transactional property bag that validates on prepare, and reads
 * its name, category, metadata, defaults and strings from a SchemaData record. Edits go through
 * BeginEdit, which gives a detached copy, and Commit, which validates the copy and writes it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Controls;
using Obrotro.GroupPolicy.DataModel.ContainerData;
using Obrotro.GroupPolicy.DataModel.Resources;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Microsoft.Practices.Unity;
using ScriptingLib;

namespace Obrotro.GroupPolicy.DataModel
{
    /// <summary>
    /// The node in the policy definition tree
    /// </summary>
    public class SettingNode : INotifyPropertyChanged
    {
        #region constants

        /// <summary>
        /// Metadata key whose value is the default for Value or Values parameters. Other parameters
        /// use this text joined to the upper-cased parameter name as their key.
        /// </summary>
        private const string DefaultMetaData = "DEFAULT";
        /// <summary>
        /// Prefix for fallback metadata keys. UI lookup retries with it when the plain key is
        /// missing or empty.
        /// </summary>
        private const string TemplatePrefix = "TEMPLATE.";
        private const string TemplateParameterPrefix = TemplatePrefix + "PARAMETER.";
        private const string CategoryMetaData = "CATEGORY";
        private const string ViewUIMetaData = "VIEWUI";
        private const string EditUIMetaData = "EDITUI";
        /// <summary>
        /// PhaseOf reads this key first and then the TEMPLATE.PARAMETER.-prefixed form.
        /// </summary>
        private const string PhaseMetaData = "PHASE";
        private const string EnumMetaData = "ENUMERATIONTYPE";
        private const string CommentMetaData = "COMMENT";

        #endregion

        #region Root Setting Node

        /// <summary>
        /// A root node whose children and contents are copied from the template registered for the
        /// container's current phase. Each root therefore starts as an independent copy rather than
        /// sharing the template's nodes.
        /// </summary>
        internal class RootSettingNode : SettingNode
        {
            #region ctor

            /// <summary>
            /// The chained constructor first deep-copies the template's children. CopyFrom then
            /// replaces the blank schema with the template's schema and copies its comment and
            /// setting. With no template for the phase, the root stays empty and keeps the blank
            /// schema.
            /// </summary>
            internal RootSettingNode(IUnityContainer container)
                : this(container, CloneChildren(container))
            {
                var template = GetTemplate(container);
                if (template != null)
                {
                    CopyFrom(template);
                }
            }

            protected RootSettingNode(IUnityContainer container, IList<SettingNode> children)
                : base(container, children)
            {
                // A blank schema with an empty name, an empty category and a single empty
                // localized segment. Folders created directly under the root get category paths
                // that start from empty, and JoinCategory drops those empty parts.
                _schemaData = SchemaData.CreateEmpty(string.Empty, string.Empty, string.Empty, new[] { string.Empty });
            }

            private static IList<SettingNode> CloneChildren(IUnityContainer container)
            {
                var template = GetTemplate(container);
                if (template != null)
                {
                    // Each child is deep-copied, so edits made under this root never reach the
                    // template tree.
                    return template.Children.Select(s => s.DeepCopy()).ToList();
                }
                return new List<SettingNode>();
            }

            private static RootSettingNode GetTemplate(IUnityContainer container)
            {
                SettingNode result = null;
                // TryGetValue leaves result null when the phase has no entry. The cast then yields
                // null, which both callers treat as "no template".
                container.Resolve<RootSettingNodes>().TryGetValue(container.Resolve<Phase>(), out result);
                return (RootSettingNode)result;
            }

            #endregion
        }

        #endregion

        #region ctors

        private readonly IUnityContainer _container;
        /// <summary>
        /// Mutable backing list for Children. PlaceNewChild and DeepCopyFrom append to it directly,
        /// and the read-only wrapper shows those additions.
        /// </summary>
        private readonly IList<SettingNode> _children;

        /// <summary>
        /// Null until a root constructor, CopyFrom or an object initializer assigns it. The name
        /// and category accessors dereference it.
        /// </summary>
        private SchemaData _schemaData = null;
        private readonly TransactionalPropertyBag _propertyBag;
        /// <summary>
        /// Set only on nodes returned by BeginEdit. Commit refuses to run without it.
        /// </summary>
        private SettingNode _baseSettingNode;

        /// <summary>
        /// Per-node helper that does schema and document reading and writing for this node and
        /// recurses through each child's own helper.
        /// </summary>
        private readonly SelbeVelReadWrite SelbeVel;

        protected SettingNode(IUnityContainer container, IList<SettingNode> children)
        {
            _propertyBag = new TransactionalPropertyBag(this);
            _container = container;
            _children = children;
            Children = new ReadOnlyCollection<SettingNode>(_children);
            SelbeVel = new SelbeVelReadWrite(this);
            // Runs the setting object's Validate method whenever the property bag raises
            // Preparing.
            _propertyBag.Preparing += (s, e) => Validate();
        }

        #endregion

        #region impl of properties & inpc

        #region static data properties

        public string Name { get { return _schemaData.Name; } }
        public string DisplayName { get { return _schemaData.LocalizedSettingName; } }
        public string LocalizedExplanation { get { return _schemaData.LocalizedExplanation; } }

        /// <summary>
        /// Untranslated category path separated by backslashes or slashes, used to place and find
        /// nodes. LocalizedCategory is the translated path joined with backslashes.
        /// </summary>
        public string Category { get { return _schemaData.Category; } }

        public string LocalizedCategory { get { return _schemaData.LocalizedJoinedCategory; } }

        #endregion

        /// <summary>
        /// LoadDocument fills this from the setting's COMMENT metadata, and SaveDocument writes it
        /// back under the same key.
        /// </summary>
        public string Comment
        {
            get { return _propertyBag.Get(() => Comment); }
            set { _propertyBag.Set(() => Comment, value); }
        }

        public object Setting
        {
            get { return _propertyBag.Get(() => Setting); }
            // Moves the PropertyChanged subscription from the old object to the new one, so only
            // the current setting drives SettingChanged. It then recomputes State and Configured.
            // Any non-null value must implement INotifyPropertyChanged, or the cast throws.
            private set
            {
                if (Setting != null)
                {
                    ((INotifyPropertyChanged)Setting).PropertyChanged -= SettingChanged;
                }
                _propertyBag.Set(() => Setting, value);
                if (Setting != null)
                {
                    ((INotifyPropertyChanged)Setting).PropertyChanged += SettingChanged;
                }
                SetConfigured();
            }
        }

        public ReadOnlyCollection<SettingNode> Children { get; private set; }

        /// <summary>
        /// State is read and written by reflection through a public property named State on the
        /// setting object. A node with no setting reads as NotConfigured. Writing requires a
        /// setting whose type has a settable State.
        /// </summary>
        public State State
        {
            get
            {
                if (Setting != null)
                {
                    return (State)Setting.GetType().GetProperty("State").GetValue(Setting, null);
                }
                return State.NotConfigured;
            }
            set { Setting.GetType().GetProperty("State").SetValue(Setting, value, null); }
        }

        /// <summary>
        /// Mirrors State != NotConfigured. SetConfigured keeps it in step whenever the setting or
        /// its State changes.
        /// </summary>
        public bool Configured
        {
            get { return _propertyBag.Get(() => Configured); }
            private set { _propertyBag.Set(() => Configured, value); }
        }

        /// <summary>
        /// False only for nodes holding a NullDataObject, which come from document entries with no
        /// matching node. Folder nodes have a null Setting, and null is not a NullDataObject, so
        /// they report true.
        /// </summary>
        public bool InstalledSettingType
        {
            get
            {
                return !(Setting is NullDataObject);
            }
        }

        #region reflection based ui control lookup

        public Type ViewControlType { get { return GetUiType(ViewUIMetaData); } }

        public Type EditControlType { get { return GetUiType(EditUIMetaData); } }

        /// <summary>
        /// For a generic control type definition, the definition is closed over the runtime type of
        /// the setting. For example, a control Foo&lt;&gt; for a setting of type Bar becomes
        /// Foo&lt;Bar&gt;. This path requires a non-null Setting.
        /// </summary>
        private Type GetUiType(string metaDataName)
        {
            var type = GetGenericType(metaDataName);
            if (type.IsGenericTypeDefinition)
            {
                type = type.MakeGenericType(Setting.GetType());
            }
            return type;
        }

        private Type GetGenericType(string metaDataName)
        {
            Trace.WriteLine("Looking up UI type for " + Name);
            // The plain VIEWUI or EDITUI key is tried first. A missing or empty value falls back
            // to the TEMPLATE.-prefixed key. If both are empty, the base UserControl type is
            // returned.
            var ui = Metadata.ValueOrDefault(metaDataName);
            if (string.IsNullOrEmpty(ui))
            {
                ui = Metadata.ValueOrDefault(TemplatePrefix + metaDataName);
            }
            if (string.IsNullOrEmpty(ui))
            {
                Trace.WriteLine("No type found in schema");
                return typeof(UserControl);
            }
            // Only extension types deriving from UserControl are candidates. Names are compared
            // without regard to case.
            var uiControls = _container.Resolve<IExtensionTypes>().Where(t => typeof(UserControl).IsAssignableFrom(t));

            // first try to find an exact match
            var exact = uiControls.Where(t => ui.Equals(t.FullName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (exact != null)
            {
                Trace.WriteLine("Found exact match: " + exact.FullName);
                return exact;
            }

            // and then (or fall back to if there is no exact match) start with
            var matches = uiControls.Where(t => t.FullName.StartsWith(ui, StringComparison.OrdinalIgnoreCase));
            if (matches.Count() == 1)
            {
                var match = matches.First();
                Trace.WriteLine("Found single match: " + match.FullName);
                return match;
            } 
            
            if (matches.Count() == 0)
            {
                Trace.WriteLine("Could not find type matching: " + ui);
                return typeof(UserControl);
            }

            var firstMatch = matches.First();
            Trace.WriteLine("Cannot distinguish between " + matches.Count() + " matches, using: " + firstMatch.FullName);
            return firstMatch;
        }

        #endregion

        public IDictionary<Type, IDictionary> StringTables { get { return _schemaData.StringTables; } }

        /// <summary>
        /// Metadata read by ReadMetaData ignores key case. The blank schema from CreateEmpty has no
        /// entries.
        /// </summary>
        public IDictionary<string, string> Metadata { get { return _schemaData.MetaData; } }

        #region nested objectModel

        /// <summary>
        /// Setting object for document entries that have no matching node or setting type. It keeps
        /// the entry's raw parameters in UnknownData and allows only limited State changes.
        /// </summary>
        internal class NullDataObject : INotifyPropertyChanged
        {
            private readonly TransactionalPropertyBag _propertyBag;

            public NullDataObject()
            {
                _propertyBag = new TransactionalPropertyBag(this);
                UnknownData = new Dictionary<string, object>();
            }

            public State State
            {
                get { return _propertyBag.Get(() => State); }
                set
                {
                    // The guard allows moves to or from NotConfigured but blocks any change
                    // between configured states. Enabled to Disabled throws, and so does
                    // re-setting Enabled to Enabled. Enabled to NotConfigured passes, and so does
                    // NotConfigured to Enabled.
                    if (State != State.NotConfigured && value != State.NotConfigured)
                    {
                        throw new ArgumentException(Strings.ErrorModifyingUninstalledSetting);
                    }
                    _propertyBag.Set(() => State, value);
                }
            }

            /// <summary>
            /// PlaceUnknownSetting replaces this with a read-only copy of the entry's parameters,
            /// minus State.
            /// </summary>
            public IDictionary<string, object> UnknownData { get; internal set; }

            /// <summary>
            /// Forwarded to the bag, so the owning node's SettingChanged handler sees State
            /// changes.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyBag.PropertyChanged += value; }
                remove { _propertyBag.PropertyChanged -= value; }
            }
        }

        #endregion

        /// <summary>
        /// The copy gets an empty child list, so only this node's own comment, schema and setting
        /// are edited. CopyFrom resolves a fresh setting instance and copies properties into it, so
        /// the original stays untouched until Commit.
        /// </summary>
        public SettingNode BeginEdit()
        {
            var newNode = new SettingNode(_container, new Collection<SettingNode>());
            newNode.CopyFrom(this);
            newNode._baseSettingNode = this;
            return newNode;
        }

        public void Commit()
        {
            // Commit is valid only on a node returned by BeginEdit. Any other node throws
            // InvalidOperationException.
            if(_baseSettingNode == null)
            {
                throw new InvalidOperationException();
            }
            Validate();
            
            // Any state other than Enabled resets every property to schema defaults, including
            // State, whose default is NotConfigured. The saved state is then restored. For
            // example, a Disabled edit commits as schema defaults with State Disabled.
            var oldState = State;
            if (State != State.Enabled)
            {
                SetToDefaults();
                State = oldState;
            }

            // CopyFrom reuses the base node's existing setting instance. That instance keeps its
            // identity and its SettingChanged subscription while receiving the edited values.
            _baseSettingNode.CopyFrom(this);
        }

        /// <summary>
        /// Finds a public method named Validate by reflection and calls it with no arguments. An
        /// exception thrown inside it is unwrapped from TargetInvocationException and rethrown as
        /// InvalidOperationException carrying the inner message. A setting type without Validate
        /// passes.
        /// </summary>
        private void Validate()
        {
            if (Setting == null)
            {
                return;
            }
            try
            {
                var validator = Setting.GetType().GetMethod("Validate");
                if(validator != null)
                {
                    validator.Invoke(Setting, null);
                }
            }
            catch(TargetInvocationException e)
            {
                throw new InvalidOperationException(e.InnerException.Message, e.InnerException);
            }
        }


        /// <summary>
        /// Children are deep-copied recursively first, then this node's own data is copied in.
        /// </summary>
        internal SettingNode DeepCopy()
        {
            var newNode = new SettingNode(_container, Children.Select(s => s.DeepCopy()).ToList());
            newNode.CopyFrom(this);
            return newNode;
        }

        /// <summary>
        /// The schema record is shared by reference, not copied. When this node has no setting yet,
        /// one of the source's runtime type is resolved from the container through the Setting
        /// setter, which also subscribes to it. A null source setting leaves this node's setting as
        /// it is.
        /// </summary>
        internal void CopyFrom(SettingNode rhs)
        {
            Comment = rhs.Comment;
            _schemaData = rhs._schemaData;
            if (rhs.Setting != null)
            {
                if (Setting == null)
                {
                    Setting = _container.Resolve(rhs.Setting.GetType());
                }
                CopySetting(Setting, rhs.Setting);
            }
        }

        /// <summary>
        /// Children are paired by Name, taking the first own child with a matching name. Matched
        /// pairs merge recursively. An unmatched source child is deep-copied in only when it is a
        /// folder (null setting) or configured. Own children absent from the source are kept.
        /// </summary>
        internal void DeepCopyFrom(SettingNode rhs)
        {
            CopyFrom(rhs);
            var children = rhs.Children.GroupJoin(
            Children,
            other => other.Name,
            mine => mine.Name,
            (other, joined) => new { other, mine = joined.FirstOrDefault() }
            );
            foreach (var child in children)
            {
                if (child.mine != null)
                {
                    child.mine.DeepCopyFrom(child.other);
                }
                else if (child.other.Setting == null || child.other.State != State.NotConfigured)
                {
                    _children.Add(child.other.DeepCopy());
                }
            }
        }

        private static void CopySetting(object lhs, object rhs)
        {
            // Every public, non-indexed instance property of the source's type is read from the
            // source and applied to the target through SetProperty. Callers pass objects of the
            // same type.
            foreach (var prop in rhs.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (prop.GetIndexParameters().Length == 0)
                {
                    SetProperty(lhs, prop, prop.GetValue(rhs, null));
                }
            }
        }

        private static void SetProperty(object obj, PropertyInfo property, object value)
        {
            // Setters of any visibility count, since GetSetMethod(true) includes non-public ones.
            // A read-only string collection is cleared and refilled in place. Other read-only
            // properties are skipped silently.
            if (property.GetSetMethod(true) != null)
            {
                property.SetValue(obj, value, null);
            }
            else if (typeof(ICollection<string>).IsAssignableFrom(property.PropertyType))
            {
                var collection = (ICollection<string>)property.GetValue(obj, null);
                collection.Clear();
                if (value is ICollection<string>)
                {
                    foreach (var item in (ICollection<string>)value)
                    {
                        collection.Add(item);
                    }
                }
                else if (value is byte[] || value is string)
                {
                    // Byte arrays are decoded as UTF-16. Strings are also split on the
                    // two-character backslash-zero sequence, and empty parts are dropped. For
                    // example, the bytes of "a\0b\0\0" become ["a", "b"].
                    var valueString = value is byte[] ? Encoding.Unicode.GetString((byte[])value) : (string)value;
                    var values = valueString.Split(new[] { "\0", "\\0" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in values)
                    {
                        collection.Add(item);
                    }
                }
                else
                {
                     throw new ArgumentException(Strings.ErrorCantTranslate(value.ToString(), property.PropertyType.ToString()), "value");
                }
            }
        }

        /// <summary>
        /// Resolves a fresh object of the setting's type and applies the schema defaults to it. It
        /// then copies all of that object's properties onto the current setting, so the instance
        /// and its subscription survive. Properties with no schema default take whatever the fresh
        /// object holds. Recursion makes a call on the root reset the whole tree.
        /// </summary>
        public void SetToDefaults()
        {
            if (Setting != null)
            {
                var defaultObject = _container.Resolve(Setting.GetType());
                foreach (var property in _schemaData.Defaults)
                {
                    SetProperty(defaultObject, property.Key, property.Value);
                }
                CopySetting(Setting, defaultObject);
            }
            foreach (var child in Children)
            {
                child.SetToDefaults();
            }
        }

        private void SettingChanged(Object sender, PropertyChangedEventArgs e)
        {
            // A null or empty property name signals that all properties changed, so State is
            // recomputed then too.
            if (e.PropertyName == "State" || string.IsNullOrEmpty(e.PropertyName))
            {
                SetConfigured();
            }
        }

        private void SetConfigured()
        {
            var state = State;
            // Pushes the current State into the bag so listeners on this node get a State change,
            // then updates Configured.
            _propertyBag.Set(() => State, state);
            Configured = (state != State.NotConfigured);
        }

        #endregion

        #region Category utilities

        /// <summary>
        /// Both separators are accepted and empty segments are dropped. For example, "A\\B//C"
        /// gives ["A", "B", "C"], and "" gives an empty array.
        /// </summary>
        static string[] SplitCategory(string category)
        {
            return category.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static string JoinCategory(params string[] elements)
        {
            // Null and empty elements are skipped. For example, ("", "B") gives "B" and ("A", "B")
            // gives "A\\B".
            return String.Join("\\", elements.Where(s => !string.IsNullOrEmpty(s)).ToArray());
        }

        #endregion

        #region schemadata

        private class SchemaData
        {
            #region private data properties

            public string Name { get; set; }
            public string Category { get; set; }

            public string LocalizedJoinedCategory { get; set; }
            private IEnumerable<string> _localizedCategory;

            /// <summary>
            /// SettingType keys this setting's own string table. SettingTypeName builds the save
            /// key and the administrator type lookup in SaveDocument.
            /// </summary>
            public Type SettingType { get; set; }
            public string SettingTypeName { get; set; }
            public IDictionary<string, string> MetaData { get; set; }
            /// <summary>
            /// Defaults are keyed by the PropertyInfo of the matching property on SettingType.
            /// </summary>
            public IDictionary<PropertyInfo, object> Defaults { get; set; }
            public IDictionary<Type, IDictionary> StringTables { get; set; }

            #endregion

            #region properties

            public string LocalizedSettingName
            {
                get
                {
                    // Falls back to the schema name when the table's "Name" entry is null. The
                    // explanation below has no fallback.
                    return (string)StringTables[SettingType]["Name"] ?? Name;
                }
            }
            public string LocalizedExplanation
            {
                get
                {
                    return (string)StringTables[SettingType]["Explanation"];
                }
            }
            public IEnumerable<string> LocalizedCategory
            {
                // Keeps the backslash-joined form in step with the segment list. The value must be
                // non-null.
                set
                {
                    _localizedCategory = value;
                    LocalizedJoinedCategory = JoinCategory(value.ToArray());
                }
                get
                {
                    return _localizedCategory;
                }
            }

            #endregion

            /// <summary>
            /// Used for the root, for folder nodes and for unknown settings. SettingType is
            /// NullDataObject, so the string table keyed by that type supplies the given localized
            /// name and a generic explanation.
            /// </summary>
            public static SchemaData CreateEmpty(string name, string localizedName, string category, IEnumerable<string> localizedCategory)
            {
                var data = new SchemaData
                               {
                                   Name = name, 
                                   SettingType = typeof (NullDataObject),
                                   Category = category, 
                                   LocalizedCategory = localizedCategory,
                                   MetaData = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>()),
                                   Defaults = new ReadOnlyDictionary<PropertyInfo, object>(new Dictionary<PropertyInfo, object>())
                               };
                var table = new Dictionary<string, string>();
                table["Name"] = localizedName;
                table["Explanation"] = Strings.UnknownSettingExplanation;
                var stringTable = new Dictionary<Type, IDictionary>();
                stringTable[data.SettingType] = new ReadOnlyDictionary<string, string>(table);
                data.StringTables = new ReadOnlyDictionary<Type, IDictionary>(stringTable);
                return data;
            }
        }

        #endregion

        #region INPC

        public event PropertyChangedEventHandler PropertyChanged
        {
            // The bag receives this node along with the handler when handlers are added and
            // removed.
            add { _propertyBag.AddPropertyChangedHandler(this, value); }
            remove { _propertyBag.RemovePropertyChangedHandler(this, value); }
        }

        #endregion

        #region document access

        internal void LoadSchema(IGPFObjectType objectType)
        {
            SelbeVel.LoadSchema(objectType);
        }

        internal void LoadDocument(IGPFGroup group)
        {
            SelbeVel.LoadDocument(group);
        }

        internal void SaveDocument(IGPFGroup group)
        {
            // The container's AdministratorSettingTypes supplies object types for settings whose
            // saved entry has none.
            SelbeVel.SaveDocument(group, _container.Resolve<AdministratorSettingTypes>());
        }

        internal static Phase PhaseOf(IGPFObjectType objectType)
        {
            // COM objects fetched here are registered with the ComDisposer, which the using block
            // disposes.
            using (var com = new ComDisposer())
            {
                var metadata = com.Add(objectType.MetaData);
                // The plain PHASE key is tried first, then TEMPLATE.PARAMETER.PHASE.
                var phase = com.Add(metadata[PhaseMetaData]) ?? com.Add(metadata[TemplateParameterPrefix + PhaseMetaData]);
                // Only the text after the last dot is matched. For example, "X.Machine" gives
                // Phase.Computer. Any unrecognized suffix falls through to the exception below.
                switch (phase.Text.Substring(phase.Text.LastIndexOf('.') + 1))
                {
                    case "User":
                        return Phase.User;
                    case "Machine":
                        return Phase.Computer;
                    case "Session":
                        Trace.WriteLine("Encountered Phase.Session setting: " + objectType.ExternalName());
                        return Phase.Session;
                }
                throw new InvalidOperationException("Could not determine phase for " + objectType.Namespace + "." + objectType.ExternalName());
            }
        }

        #endregion

        #region SelbeVel

        [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Incorrectly triggering off ComDisposer in lambdas")]
        private class SelbeVelReadWrite
        {
            private SettingNode _node;

            public SelbeVelReadWrite(SettingNode node)
            {
                _node = node;
            }

            #region Schema Load

            public void LoadSchema(IGPFObjectType objectType)
            {
                try
                {
                    using (var com = new ComDisposer())
                    {
                        // The object type maps to an extension type whose full name equals
                        // Namespace.ExternalName, ignoring case. Types with no match are traced
                        // and skipped without error.
                        var typeName = objectType.Namespace + "." + objectType.ExternalName();
                        var settingType = _node._container.Resolve<IExtensionTypes>().Where(t => typeName.Equals(t.FullName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                        if (settingType == null)
                        {
                            Trace.WriteLine("Could not find data object for " + typeName);
                            return;
                        }
                        var parameters = com.Unwrap<IGPFInputType>(objectType.Inputs).SelectMany(i => com.Unwrap<IGPFParameterType>(i.Parameters));
                        var schemaData = new SchemaData();

                        // Resource managers are looked up by the setting type's assembly. An empty
                        // array is used when none are registered.
                        var mgrs = _node._container.Resolve<IExtensionResources>().ValueOrDefault(settingType.Assembly);
                        if (mgrs == null)
                        {
                            mgrs = new ResourceManager[] { };
                        }
                        schemaData.Name = objectType.ExternalName();
                        schemaData.SettingType = settingType;
                        schemaData.SettingTypeName = settingType.FullName;
                        schemaData.MetaData = ReadMetaData(com.Unwrap<IGPFMetaDataString>(objectType.MetaData));
                        schemaData.Defaults = ReadDefaults(settingType, parameters, schemaData.MetaData);
                        // Enumeration tables come first. The setting's own strings are then added
                        // under its type key.
                        var stringTable = ReadEnumerationStrings(objectType.Namespace, schemaData.MetaData.ValueOrDefault(EnumMetaData), parameters);
                        stringTable[settingType] = ReadSettingStrings(settingType, objectType.Name, mgrs);
                        schemaData.StringTables = new ReadOnlyDictionary<Type, IDictionary>(stringTable);
                        schemaData.Category = schemaData.MetaData.ValueOrDefault(CategoryMetaData) ?? string.Empty;
                        // Each category segment is translated separately, so localized segments
                        // line up with the segments PlaceNewChild walks.
                        schemaData.LocalizedCategory = SplitCategory(schemaData.Category).Select(s => mgrs.GetCategory(s)).ToArray();
                        var setting = _node._container.Resolve(settingType);
                        PlaceNewChild(setting, schemaData);
                    }
                }
                catch(Exception e)
                {
                    // Any failure is logged and rethrown with the full type name prepended to the
                    // message.
                    Log.Dump(e);
                    throw new InvalidOperationException("Failed to load " + 
                        objectType.Namespace +"." + objectType.ExternalName() + 
                        ": " + e.Message, e);
                }
            }

            #endregion

            #region Document Load

            public void LoadDocument(IGPFGroup group)
            {
                // The whole subtree is reset to defaults first, so settings missing from the group
                // keep their schema defaults.
                _node.SetToDefaults();
                var prefix = "setting_" + group.GetBaseEncodedName();
                using (var com = new ComDisposer())
                {
                    foreach (var setting in com.Unwrap<IGPFSetting>(group.Settings))
                    {
                        var objectType = setting.Type;
                        if (objectType == null)
                        {
                            var customs = _node._container.Resolve<AdministratorSettingTypes>();
                            // Entries without a type are looked up by the part of their name after
                            // the prefix and one separator character. For example, with prefix
                            // "setting_G", the name "setting_G_NsType" looks up "NsType". Entries
                            // not found are skipped.
                            objectType = customs[setting.Name.Substring(prefix.Length + 1)];
                            if (objectType == null) { continue; }
                        } 
                        // CATEGORY comes from the type's metadata and COMMENT from the setting's
                        // metadata. Both match without regard to case, the first match wins, and
                        // each defaults to empty.
                        var category = string.Empty;
                        foreach (var metadata in com.Unwrap<IGPFMetaDataString>(objectType.MetaData))
                        {
                            if (metadata.Name.Equals(CategoryMetaData, StringComparison.OrdinalIgnoreCase))
                            {
                                category = metadata.Text;
                                break;
                            }
                        }
                        var comment = string.Empty;
                        foreach (var metadata in com.Unwrap<IGPFMetaDataString>(setting.MetaData))
                        {
                            if (metadata.Name.Equals(CommentMetaData, StringComparison.OrdinalIgnoreCase))
                            {
                                comment = metadata.Text;
                                break;
                            }
                        }
                        // The path is the category segments plus the external name, the same path
                        // LoadSchema used to place the leaf.
                        var path = SplitCategory(category).Concat(new[] { objectType.ExternalName() });
                        var node = FindChild(path);
                        var parameters = com.Unwrap<IGPFInput>(setting.Inputs).SelectMany(i => com.Unwrap<IGPFParameter>(i.Parameters));
                        // A missing node, or a folder node with no setting, turns the entry into
                        // an unknown setting that keeps its raw parameters.
                        if (node == null || node.Setting == null)
                        {
                            PlaceUnknownSetting(category, comment, objectType.Namespace, objectType.ExternalName(), parameters);
                        }
                        else
                        {
                            node.Comment = comment;
                            foreach (var parameter in parameters)
                            {
                                // Each parameter is written to the setting property of the same
                                // name. SetProperty also turns multi-string byte arrays into
                                // string collections.
                                SetProperty(node.Setting, node.Setting.GetType().GetProperty(parameter.Name), parameter.Value);
                            }
                        }
                    }
                }
            }

            #endregion

            #region Document Save

            public void SaveDocument(IGPFGroup group, AdministratorSettingTypes types)
            {
                // Children are saved first, depth-first. Folder nodes then stop here.
                foreach (var child in _node.Children)
                {
                    child.SelbeVel.SaveDocument(group, types);
                }
                if (_node.Setting == null)
                {
                    return;
                }
                using (var com = new ComDisposer())
                {
                    var settingType = _node._schemaData.SettingTypeName;
                    // The key is "setting_", the group's encoded name, "_", and the type's full
                    // name with its dots removed. For example, type "A.B.C" ends the key with
                    // "_ABC".
                    var key = "setting_" + group.GetBaseEncodedName() + "_" + settingType.Replace(".", string.Empty);
                    // An unconfigured node deletes any existing entry with its key and writes
                    // nothing.
                    if (_node.State == State.NotConfigured)
                    {
                        var old = com.Add(group.Settings)[key];
                        if (old != null) { com.Add(old).Delete(); }
                        return;
                    }
                    try
                    {
                        _node.Validate();
                    }
                    catch (Exception e)
                    {
                        Log.Dump(e);
                        throw new InvalidOperationException(settingType + ": " + e.Message, e);
                    }
                    var type = types.ValueOrDefault(settingType);
                    var setting = com.Add(group.EnsureSetting(key, type));
                    setting.EnsureMetaData(com, CommentMetaData, _node.Comment ?? string.Empty);
                    // When the administrator types have no entry, the inputs come from the type of
                    // the ensured setting itself.
                    foreach (var inputType in com.Unwrap<IGPFInputType>((type ?? setting.Type).Inputs))
                    {
                        var input = com.Add(com.Add(setting.Inputs)[inputType.Name]);
                        var parameterTypes = com.Unwrap<IGPFParameterType>(inputType.Parameters);
                        // For nodes holding a NullDataObject, only the State parameter is written.
                        if (_node.Setting is NullDataObject)
                        {
                            parameterTypes = parameterTypes.Where(p => p.Name.Equals("State", StringComparison.OrdinalIgnoreCase));
                        }
                        var parameters = parameterTypes.Select(pt => input.EnsureParameter(com, pt.Name)).ToArray();
                        foreach (var parameter in parameters)
                        {
                            var property = _node.Setting.GetType().GetProperty(parameter.Name);
                            // Each parameter maps to the same-named property on the setting, and
                            // its value type is derived from that property's type.
                            var valueType = GetValueType(property.PropertyType);
                            parameter.SetValue(valueType, ConvertToParameter(valueType, property.GetValue(_node.Setting, null)));
                        }
                    }
                }

            }

            /// <summary>
            /// Null values become the type's default. String collections become UTF-16 bytes with a
            /// NUL after each item and one more at the end: ["a", "b"] gives "a\0b\0\0". An empty
            /// collection gives an empty array. Other values pass through unchanged.
            /// </summary>
            private static object ConvertToParameter(GPFParameterValueType gpfType, object value)
            {
                if (value == null)
                {
                    return GetDefaultValue(gpfType);
                }
                switch (gpfType)
                {
                    case GPFParameterValueType.GPF_VT_ARRAY_OF_STRING:
                        var collection = (IEnumerable<string>)value;
                        if (!collection.Any()) { return new byte[] {}; }
                        var withEmpty = collection.Concat(new[] { "\0" });
                        var joined = string.Join("\0", withEmpty.ToArray());
                        return Encoding.Unicode.GetBytes(joined);
                        default:
                        return value;
                }
            }

            #endregion

            #region placemement

            private SettingNode PlaceNewChild(object setting, SchemaData schemaData)
            {
                // Creates the leaf, resets it to schema defaults and places it along its category
                // path.
                var child = new SettingNode(_node._container, new Collection<SettingNode>()) { Setting = setting, _schemaData = schemaData };
                child.SetToDefaults();
                PlaceNewChild(SplitCategory(schemaData.Category), schemaData.LocalizedCategory, child);
                return child;
            }

            private void PlaceNewChild(IEnumerable<string> path, IEnumerable<string> localizedPath, SettingNode child)
            {
                // An empty remaining path appends the child to this node. Otherwise the walk
                // descends into the child named by the next segment, ignoring case, and creates
                // that folder when it is missing. SingleOrDefault requires at most one child with
                // that name.
                var toFind = path.FirstOrDefault();
                if (string.IsNullOrEmpty(toFind))
                {
                    _node._children.Add(child);
                    return;
                }
                var next = _node.Children.SingleOrDefault(n => n.Name.Equals(toFind, StringComparison.CurrentCultureIgnoreCase));
                if (next == null)
                {
                    // A new folder's English category is the parent's category plus the segment.
                    // Its localized path is the parent's localized segments plus the localized
                    // name. For example, category "System\\Logon" under the root creates "System",
                    // then "System\\Logon", and appends the leaf there. The localized path needs
                    // at least as many elements as the remaining path.
                    var localizedName = localizedPath.First();
                    var joinedEnglishPath = JoinCategory(_node.Category, toFind);
                    var localizedPathArray = _node._schemaData.LocalizedCategory.Concat(new[] { localizedName }).ToArray();
                    next = new SettingNode(_node._container, new Collection<SettingNode>()) { _schemaData = SchemaData.CreateEmpty(toFind, localizedName, joinedEnglishPath, localizedPathArray) };
                    _node._children.Add(next);
                }
                next.SelbeVel.PlaceNewChild(path.Skip(1), localizedPath.Skip(1), child);
            }

            private void PlaceUnknownSetting(string category, string comment, string gpfNamespace, string gpfName, IEnumerable<IGPFParameter> parameters)
            {
                // Byte-array values are decoded as UTF-16 and split on NUL into read-only string
                // collections. Other values are kept as they are.
                var pairs = parameters.Select(p =>
                {
                    object value = p.Value;
                    var bytes = value as byte[];
                    if (bytes != null)
                    {
                        var valueString = Encoding.Unicode.GetString(bytes);
                        value = new ReadOnlyCollection<string>(valueString.Split(
                            new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries));
                    }
                    return new { p.Name, value };
                });
                // State is taken out, defaulting to NotConfigured, and removed. The remaining
                // pairs become UnknownData. Duplicate parameter names would make ToDictionary
                // throw.
                var unknownSettings = pairs.ToDictionary(p => p.Name, p => p.value);
                var state = (State)(unknownSettings.ValueOrDefault("State") ?? State.NotConfigured);
                unknownSettings.Remove("State");
                
                IEnumerable<string> leftover;
                var existing = FindLastMatch(SplitCategory(category), out leftover);
                // Starts with the joined localized category of the deepest existing node on the
                // path, followed by the unmatched segments untranslated. For example, "A\\B\\C"
                // where only A exists, localized "LA", gives ["LA", "B", "C"].
                var localizedPathArray = new[] { existing.LocalizedCategory }.Concat(leftover).ToArray();

                var schemaData = SchemaData.CreateEmpty(gpfName, gpfName, category, localizedPathArray);
                // The type name is Namespace.Name, so SaveDocument builds the same key the entry
                // was loaded under.
                schemaData.SettingTypeName = gpfNamespace + "." + gpfName;
                var settingNode = new NullDataObject();
                var child = PlaceNewChild(settingNode, schemaData);
                child.Comment = comment;
                // State and UnknownData are set after placement because SetToDefaults, run inside
                // PlaceNewChild, copies a fresh object's State and empty UnknownData over them.
                settingNode.State = state;
                settingNode.UnknownData = new ReadOnlyDictionary<string, object>(unknownSettings);
            }

            /// <summary>
            /// Exact walk by name, ignoring case. An empty remaining path returns the current node,
            /// and any missing segment returns null.
            /// </summary>
            private SettingNode FindChild(IEnumerable<string> path)
            {
                var next = path.FirstOrDefault();
                if (string.IsNullOrEmpty(next))
                {
                    return _node;
                }
                foreach (var child in _node.Children)
                {
                    if (child.Name.Equals(next, StringComparison.OrdinalIgnoreCase))
                    {
                        return child.SelbeVel.FindChild(path.Skip(1));
                    }
                }
                return null;
            }

            /// <summary>
            /// Same walk as FindChild, but returns the deepest matched node and hands back the
            /// unmatched remainder. A full match leaves an empty remainder.
            /// </summary>
            private SettingNode FindLastMatch(IEnumerable<string> path, out IEnumerable<string> leftover)
            {
                var next = path.FirstOrDefault();
                if (string.IsNullOrEmpty(next))
                {
                    leftover = new string[0];
                    return _node;
                }
                foreach (var child in _node.Children)
                {
                    if (child.Name.Equals(next, StringComparison.OrdinalIgnoreCase))
                    {
                        return child.SelbeVel.FindLastMatch(path.Skip(1), out leftover);
                    }
                }
                leftover = path;
                return _node;
            }

            #endregion

            #region IGPF parsing

            public static IDictionary<string, string> ReadMetaData(IEnumerable<IGPFMetaDataString> metadata)
            {
                // Surrounding double quotes are trimmed from values and keys ignore case.
                // Duplicate names make ToDictionary throw.
                var dic = metadata.ToDictionary(m => m.Name, m => m.Text.Trim('"'), StringComparer.OrdinalIgnoreCase);
                return new ReadOnlyDictionary<string, string>(dic);
            }

            /// <summary>
            /// One default per schema parameter, keyed by the setting property of that name.
            /// String, object and string-collection properties keep the raw metadata text.
            /// Collections are split later by SetProperty. Other types are converted through
            /// TypeDescriptor, for example "NotConfigured" to State or "5" to an int.
            /// </summary>
            private static IDictionary<PropertyInfo, object> ReadDefaults(Type settingType, IEnumerable<IGPFParameterType> parameters, IDictionary<string, string> metadata)
            {
                var dic = new Dictionary<PropertyInfo, object>();
                foreach (var parameter in parameters)
                {
                    var property = settingType.GetProperty(parameter.Name);
                    var value = DefaultForProperty(parameter.Name, metadata);
                    dic[property] = ConvertibleType(property.PropertyType) ? TypeDescriptor.GetConverter(property.PropertyType).ConvertFrom(value) : value;
                }
                return new ReadOnlyDictionary<PropertyInfo, object>(dic);
            }

            private static bool ConvertibleType(Type t)
            {
                return t != typeof (string) && t != typeof (object) && !typeof (ICollection<string>).IsAssignableFrom(t);
            }

            /// <summary>
            /// Builds one string table per enumeration type. Tables come from the ENUMERATIONTYPE
            /// metadata and from each non-State parameter whose property type is an enum instance,
            /// looked up as namespace plus name. A later table for the same enum type replaces an
            /// earlier one.
            /// </summary>
            private Dictionary<Type, IDictionary> ReadEnumerationStrings(string schemaName, string metadata, IEnumerable<IGPFParameterType> parameters)
            {
                var table = new Dictionary<Type, IDictionary>();

                var enumerationMap = _node._container.Resolve<EnumerationMap>();
                if (!string.IsNullOrEmpty(metadata))
                {
                    var dict = enumerationMap[schemaName + "." + metadata];
                    table[EnumerationMap.GetEnumType(dict)] = dict;
                }
                using (var com = new ComDisposer())
                {
                    var dicts = parameters.Where(p => p.Name != "State").
                        Where(p => com.Add(p.PropertyType).PropertyType == GPFPropertyType.GPF_PT_ENUMINSTANCE)
                        .Select(p => enumerationMap[schemaName + "." + p.Name]);
                        foreach (var dict in dicts)
                        {
                            table[EnumerationMap.GetEnumType(dict)] = dict;
                        }
                }
                return table;
            }

            private static Dictionary<string, string> ReadSettingStrings(Type settingType, string internalName, IEnumerable<ResourceManager> resourceMgrs)
            {
                // Scans every entry of each manager's resource set for the current UI culture,
                // falling back to parent cultures. Only entries whose key carries a recognized
                // prefix are kept, with the prefix stripped. Duplicate stripped keys would make
                // ToDictionary throw.
                var q = from mgr in resourceMgrs
                        let set = mgr.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true)
                        from DictionaryEntry entry in set
                        let stripped = StripTypePrefix(settingType, internalName, (string)entry.Key)
                        where !string.IsNullOrEmpty(stripped)
                        select new { stripped, entry.Value };
                return q.ToDictionary(s => s.stripped, s => (string)s.Value);
            }

            /// <summary>
            /// Prefixes are tried in order: short type name, full type name, internal name, then
            /// the internal name after its last dot, each followed by an underscore and ignoring
            /// case. For example, type "Ns.Lock" turns "Lock_Name" into "Name". A key like
            /// "Other_Name" gives null and is dropped.
            /// </summary>
            private static string StripTypePrefix(Type type, string internalName, string s)
            {
                if (s.StartsWith(type.Name + "_", StringComparison.OrdinalIgnoreCase))
                {
                    return s.Substring(type.Name.Length + 1);
                }
                if (s.StartsWith(type.FullName + "_", StringComparison.OrdinalIgnoreCase))
                {
                    return s.Substring(type.FullName.Length + 1);
                }
                if (s.StartsWith(internalName + "_", StringComparison.OrdinalIgnoreCase))
                {
                    return s.Substring(internalName.Length + 1);
                }
                var denormalized = internalName.Substring(internalName.LastIndexOf('.') + 1);
                if (s.StartsWith(denormalized + "_", StringComparison.OrdinalIgnoreCase))
                {
                    return s.Substring(denormalized.Length + 1);
                }
                return null;
            }

            /// <summary>
            /// Enums are written as INT32 and string collections as string arrays. String, Int32
            /// and Boolean are then matched by simple type name. Any other type throws.
            /// </summary>
            private static GPFParameterValueType GetValueType(Type t)
            {
                if (t.IsEnum) { return GPFParameterValueType.GPF_VT_INT32; }
                if (typeof(ICollection<string>).IsAssignableFrom(t))
                {
                    return GPFParameterValueType.GPF_VT_ARRAY_OF_STRING;
                }
                switch (t.Name)
                {
                    case "String": return GPFParameterValueType.GPF_VT_STRING;
                    case "Int32": return GPFParameterValueType.GPF_VT_INT32;
                    case "Boolean": return GPFParameterValueType.GPF_VT_BOOL;
                }
                throw new ArgumentException("Cannot translate type " + t, "t");
            }

            /// <summary>
            /// Supplies the value written when a property is null. Any other value type gets null.
            /// </summary>
            private static object GetDefaultValue(GPFParameterValueType type)
            {
                switch (type)
                {
                    case GPFParameterValueType.GPF_VT_STRING:
                        return string.Empty;
                    case GPFParameterValueType.GPF_VT_BOOL:
                        return false;
                    case GPFParameterValueType.GPF_VT_INT32:
                        return 0;
                    case GPFParameterValueType.GPF_VT_ARRAY_OF_STRING:
                        return new byte[] { };
                    default:
                        return null;
                }
            }

            private static string DefaultForProperty(string property, IDictionary<string, string> metadata)
            {
                // State defaults to "NotConfigured". Value and Values use the plain DEFAULT key
                // first, then DEFAULT plus the upper-cased name, such as "DEFAULTVALUES". Other
                // parameters use that joined key, such as "DEFAULTTIMEOUT" for "Timeout".
                switch (property.ToUpperInvariant())
                {
                    case "STATE":
                        return State.NotConfigured.ToString();
                    case "VALUE":
                    case "VALUES":
                        return metadata.ValueOrDefault(DefaultMetaData) ?? metadata[DefaultMetaData + property.ToUpperInvariant()];
                    default:
                        return metadata[DefaultMetaData + property.ToUpperInvariant()];
                }
            }

            #endregion

        }
        #endregion
    }
}
