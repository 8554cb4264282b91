namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Resources;

    using Obrotro.GroupPolicy.Utilities;

    using ScriptingLib;

    /// <summary>
    /// Maps a schema enum name, in internal and, when given, external form, to a table from
    /// extension enum value to display text.
    /// </summary>
    internal class EnumerationMap : ReadOnlyDictionary<string, IDictionary>
    {
        // A table indexed by enum type returning 
        // a dictionary from string to string (as enum name to text display).
        private static IDictionary<Type, IDictionary<string, string>> _enumValues =
                new Dictionary<Type, IDictionary<string, string>>();

        public EnumerationMap(
                IExtensionTypes extTypes, IEnumerable<IGPFSchema> schemas, IExtensionResources resources)
                : base(LoadTypes(extTypes, schemas, resources))
        {
        }

        /// <summary>
        /// Given a table of the result of new EnumerationMap(), return the inner type of the enumeration
        /// </summary>
        public static Type GetEnumType(IDictionary table)
        {
            var tableType = table.GetType();
            if (!tableType.IsGenericType
                || tableType.GetGenericTypeDefinition() != typeof(EnumMap<>))
            {
                // Only EnumMap<T> tables carry their enum type in the generic argument, so any
                // other dictionary is rejected.
                throw new ArgumentException("Table not created by EnumerationMap");
            }

            return tableType.GetGenericArguments()[0];
        }

        private static Dictionary<string, IDictionary> LoadTypes(
                IExtensionTypes extTypes, IEnumerable<IGPFSchema> schemas, IExtensionResources resources)
        {
            // Keys are "Namespace.Name"; an external-name alias points to the same table instance.
            var dict = new Dictionary<string, IDictionary>();

            // We don't know which extension type correlates to which declared enum type, so we let
            // extension developers cheat by giving the enum the same fully-qualified name as the
            // schema enum. Later, we may provide a more sophisticated extension mechanism, but no
            // what we need to do is find the extension enum type that corresponds to the schema 
            // enum. for each name, we'll assume the enum's full name is the schema namepsace
            // with the schema enum name appended. When we find that, we're done.
            var allEnums = extTypes.Where(t => t.IsEnum);
            // An extension enum matched by several schema enums is mapped only for the first one
            // encountered; later matches are skipped.
            var handledEnumTypes = new List<Type>();

            // We forcibly add type converters to the enums we know about. This forced addition is 
            // necessary because the type being added to is not in our assembly, so one cannot
            // annotate the type with TypeDescriptionProviderAttribute, and one cannot associate
            // a provider instance with a non-owned type.
            RegisterStateConverters(allEnums);

            // COM objects unwrapped during the scan are released when this block ends, so nothing
            // from them may be kept beyond it except copied strings.
            using (var com = new ComDisposer())
            {
                foreach (var kvp in GetEnums(com, schemas))
                {
                    var metaData = com.Unwrap<IGPFMetaDataString>(kvp.Value.MetaData);
                    // SingleOrDefault throws if the metadata holds more than one "ExternalName"
                    // entry.
                    var externalNamePair = metaData.SingleOrDefault(s => s.Name.Equals(
                                                    "ExternalName", System.StringComparison.OrdinalIgnoreCase));
                    string externalName = kvp.Key + "." + 
                        (externalNamePair != null ? externalNamePair.Text : kvp.Value.Name);

                    var internalName = kvp.Key + "." + kvp.Value.Name;
                    // Matching is case-insensitive on the full type name; FirstOrDefault takes the
                    // first of several case-variant matches.
                    var enumType = allEnums.Where(
                                                e => e.FullName.Equals(externalName, System.StringComparison.OrdinalIgnoreCase))
                                                .FirstOrDefault();
                    
                    if (enumType != null && !handledEnumTypes.Contains(enumType))
                    {
                        handledEnumTypes.Add(enumType);
                        // The remaining metadata pairs act as value renames: name is the schema
                        // value name, text is the enum member name. Duplicate names make
                        // ToDictionary throw.
                        var metaAsDict = metaData.Where(s => !(s == externalNamePair)).ToDictionary(s => s.Name, s => s.Text);
                        if (metaAsDict.Any())
                        {
                            // The schema converter is attached only when renames exist, because it
                            // reads _enumValues for this type and would find no entry otherwise.
                            TypeDescriptor.AddAttributes(
                                enumType, 
                                new TypeConverterAttribute(typeof(SchemaEnumConverter)));
                            // Static and shared across instances; a later map for the same enum
                            // type overwrites earlier renames.
                            _enumValues[enumType] = metaAsDict;
                        }

                        var members = com.Unwrap<IGPFNamedValue>(kvp.Value.Members);
                        // Only enum members whose underlying value equals a schema member value
                        // are kept; the (int) cast throws for enums whose underlying type cannot
                        // unbox to int.
                        var enums = from m in members
                                    join e in Enum.GetValues(enumType).Cast<object>() on m.Value equals (int)e
                                    select e;
                        // The table must be built by reflection because T is only known at run
                        // time.
                        var tableType = typeof(EnumMap<>).MakeGenericType(enumType);

                        // The signature must match the EnumMap constructor exactly, or
                        // GetConstructor returns null and Invoke fails.
                        var ctor = tableType.GetConstructor(
                                new[] { 
                                    typeof(IEnumerable<object>), typeof(string), typeof(Dictionary<string, string>), 
                                    typeof(IExtensionResources) 
                                });
                        var table =
                                (IDictionary)ctor.Invoke(new object [] { enums, internalName, metaAsDict, resources });         
                        dict[internalName] = table;

                        // If the schema enum has an external name, we'll also register that
                        if (externalNamePair != null)
                        {
                            dict[externalName] = table;
                        }
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Enums named State, StateDefault or StateAllowed in any namespace get the on/off
        /// converter, whether or not a schema declares them.
        /// </summary>
        private static void RegisterStateConverters(IEnumerable<Type> allEnums)
        {
            foreach (var t in allEnums.Where(t => t.Name == "State" || t.Name == "StateDefault" || t.Name == "StateAllowed"))
            {
                TypeDescriptor.AddAttributes(t, new TypeConverterAttribute(typeof(StateEnumConverter)));
            }
        }

        private static IEnumerable<KeyValuePair<string, IGPFEnumerationType>> GetEnums(
                ComDisposer com, IEnumerable<IGPFSchema> schemas)
        {
            // Only property types that are enumerations are yielded, each paired with its owning
            // schema's namespace.
            return (from schema in schemas from propertyType in com.Unwrap<IGPFPropertyType>(schema.PropertyTypes) select new { schema, propertyType })
                    .Where(a => a.propertyType is IGPFEnumerationType)
            .Select(a => new KeyValuePair<string, IGPFEnumerationType>(a.schema.Namespace, (IGPFEnumerationType)a.propertyType));
        }

        private class EnumMap<T> : ReadOnlyDictionary<T, string>
        {
            public EnumMap(
                    IEnumerable<object> enumValues, string internalName,
                    Dictionary<string, string> renamedValues, IExtensionResources resources)
                    : base(CreateDictionary(enumValues, internalName, renamedValues, resources))
            {
            }

            static Dictionary<T, string> CreateDictionary(
                    IEnumerable<object> enumValues, string internalName,
                    Dictionary<string, string> renamedValues, IExtensionResources resources)
            {
                // Extension enum types must be declared in extension assemblies
                var mgrs = resources.ValueOrDefault(typeof(T).Assembly);
                // An enum type from an assembly with no resource entry yields an empty table, so
                // no value has display text.
                if (mgrs == null)
                {
                    return new Dictionary<T, string>();
                }

                return enumValues.ToDictionary(
                        k => (T)k,

                        // It's not a typo: we ToString() twice below.
                        // First use is to use ToString() to refer to the ENUM NAME
                        // Second, our string return type is to use ToString() to refer to the ENUM VALUE
                        // This distinction is important when extension can have arbitrary underlying types.
                        k => 
                        {
                            // Check for a value rename before doing anything else, save the original value string, and use
                            // the renamed value for any subsequent lookups.
                            string asString = k.ToString();
                            // Renames are searched by target member name, so the schema name is
                            // the lookup key; an unmatched value gives a default pair whose null
                            // key keeps the member name.
                            var kvp = renamedValues.FirstOrDefault(p => p.Value.Equals(asString, System.StringComparison.OrdinalIgnoreCase));
                            // E.g. with rename {"On": "Enabled"}, member Enabled is looked up as
                            // "On".
                            string valueName = string.IsNullOrEmpty(kvp.Key) ? asString : kvp.Key;
                            
                            // After checking for a rename, see if there's a value under enum-specific key
                            string enumSpecific = GetString(mgrs, internalName, valueName);
                            if (enumSpecific != null)
                            {
                                return enumSpecific;
                            }

                            // otherwise fall back to locating by uniquified resource and value
                            return mgrs.GetString(typeof(T), asString);
                        });
            }

            /// <summary>
            /// E.g. prefix "Corp.Net.Mode" and key "On" tries "Corp.Net.Mode_On", then "Mode_On";
            /// null if neither exists.
            /// </summary>
            static string GetString(IEnumerable<ResourceManager> mgrs, string prefix, string key)
            {
                // We try first to look up the qualified name, if that fails, we fall back
                // to looking up "Ns_" + key

                var fqe = prefix + "_" + key;
                var value = mgrs.GetString(fqe);
                if (value != null)
                {
                    return value;
                }

                // With no '.' in the prefix, LastIndexOf returns -1 and the whole prefix is kept.
                var fallback = prefix.Substring(prefix.LastIndexOf('.') + 1) + "_" + key;
                return mgrs.GetString(fallback);
            }
        }

        private class SchemaEnumConverter : EnumConverter
        {
            public SchemaEnumConverter(Type t) : base(t) { }

            // We override to convert from the underlying integral values of the enum
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "The type contract guarantees that the parameter type will not be null.")]
            public override object ConvertFrom(
                    ITypeDescriptorContext context, CultureInfo culture, object value)
            {

                // our value must be a non-null integral value
                // If that value corresponds to the underlying value of the enum we specialize on, convert directly
                // otherwise, go to the scriptingDict entries to locate the integer we are converting from
                if (value == null)
                {
                    // Null cannot be mapped to any member, so it is reported as a format error
                    // instead of reaching the base converter.
                    throw new System.FormatException();
                }

                // Raw underlying numbers convert directly but must name a defined member;
                // undefined numbers fail.
                if (value.GetType() == Enum.GetUnderlyingType(this.EnumType))
                {
                    var name = Enum.GetName(this.EnumType, value);
                    if (string.IsNullOrEmpty(name))
                    {
                        throw new FormatException();
                    }

                    return Enum.Parse(this.EnumType, name);
                }

                // Throws KeyNotFoundException if no renames were registered for this enum type.
                var metaData = _enumValues[this.EnumType];
                var key = value.ToString();
                string mapped;
                // A schema value name is translated to the member name before parsing; unknown
                // strings go to the base converter unchanged.
                return base.ConvertFrom(context, culture, metaData.TryGetValue(key, out mapped) ? mapped : value);
            }
        }

        private class StateEnumConverter : EnumConverter
        {
            public StateEnumConverter(Type t) : base(t) { }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                var s = value as string;
                if (s != null)
                {
                    // Upper-casing with the invariant culture keeps the match independent of the
                    // current culture, e.g. Turkish casing of "i".
                    switch (s.ToUpper(CultureInfo.InvariantCulture))
                    {
                        case "ENABLED":
                        case "ALLOWED":
                            // Affirmative words map to underlying value 1 whether or not the enum
                            // defines it.
                            return Enum.ToObject(this.EnumType, 1);
                        case "DISABLED":
                        case "USEDEFAULT":
                        case "PROHIBITED":
                            // Negative or default words map to underlying value 2; other strings
                            // fall through to normal name parsing.
                            return Enum.ToObject(this.EnumType, 2);
                    }
                }

                return base.ConvertFrom(context, culture, value);
            }
        }
    }
}
