/*
 * Wraps a group policy object type read through COM and derives from it, on first read, what a
 * settings UI needs: names, localized text, category, supported versions, phase, view and edit
 * control types, the CLR setting type and its default property values. Each value is computed once
 * and cached in a field; several getters do that first computation under one lock object, while
 * others cache without locking. COM metadata and input parameters are read inside ComDisposer
 * scopes and copied into read-only dictionaries. Data objects come from the setting type's first
 * public constructor, with arguments resolved from the Unity container, and then have the Defaults
 * applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Controls;
using Obrotro.GroupPolicy.DataModel.ContainerData;
using Obrotro.GroupPolicy.DataModel.Resources;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;
using Microsoft.Practices.Unity;
using ScriptingLib;

namespace Obrotro.GroupPolicy.DataModel
{
    [DebuggerDisplay("SettingDefinition {_name}")]
    [SuppressMessage( "Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "SettingDefitions with a GpfObjectType live forever" )]
    public class SettingDefinition
    {
        /// <summary>
        /// Guards the lazy initialisation in Name, LocalizedCategory, StringTables, Metadata,
        /// Defaults, SettingTypeName, Parameters and DefaultDataObject. C# lock is reentrant on one
        /// thread, so nested reads such as StringTables, then BuildStringTables, then Metadata do
        /// not deadlock. DisplayName, LocalizedExplanation, Category, SupportedVersions, Phase,
        /// SettingType and the control types cache without it.
        /// </summary>
        private readonly object _loadLock = new object();
        /// <summary>
        /// Fallback key prefix used by GetGenericType when the plain VIEWUI or EDITUI entry is
        /// missing or empty.
        /// </summary>
        private const string TemplatePrefix = "TEMPLATE.";
        private const string TemplateParameterPrefix = "TEMPLATE.PARAMETER."; //This functions differently than TemplatePrefix, and will be used to get the PHASE metadata (as it is stored with a different prefix)
        private const string ViewUIMetaData = "VIEWUI";
        private const string EditUIMetaData = "EDITUI";
        private const string SupportedVersionMetaData = "SV";
        private const string EnumMetaData = "ENUMERATIONTYPE";
        private const string DefaultMetaData = "DEFAULT";
        private const string PhaseMetaData = "PHASE";
        private const string CategoryMetaData = "CATEGORY";
        private const string DisplayNameResxToken = "Name";
        private const string ExplanationResxToken = "Explanation";
        private const string StateParameterName = "STATE";
        private const string ValueParameterName = "VALUE";
        private const string ValuesParameterName = "VALUES";
        private string _name;
        private string _displayName;
        private string _localizedExplanation;
        private string _category;
        private string _localizedCategory;
        private VersionToken? _supportedVersions;
        private ReadOnlyDictionary<Type, IDictionary> _stringTables;
        /// <summary>
        /// Keys compare case-insensitively, and values have surrounding double quotes trimmed.
        /// </summary>
        private ReadOnlyDictionary<string, string> _metadata;
        private Type _viewControlType;
        private Type _editControlType;
        private string _fullInternalName;
        private ReadOnlyDictionary<PropertyInfo, object> _defaults;
        /// <summary>
        /// Phase.None marks the phase as not yet computed.
        /// </summary>
        private Phase _phase;
        private Type _settingType;
        private string _settingTypeName;
        private ReadOnlyDictionary<string, GPFPropertyType> _parameters;
        private object _defaultDataObject;
        /// <summary>
        /// Null for definitions from CreateNullDefinition, so that factory presets the cached
        /// fields that would otherwise be resolved from the container, such as the string tables,
        /// setting type and localized category.
        /// </summary>
        private readonly IUnityContainer _container;

        /// <summary>
        /// Leaves every cached field null, so each value is derived from objectType on its first
        /// read.
        /// </summary>
        internal SettingDefinition( IUnityContainer container, IGPFObjectType objectType )
        {
            _container = container;
            GpfObjectType = objectType;
            InstalledSettingType = true;
        }

        /// <summary>
        /// Builds a definition for an object type with no installed setting type. It uses the
        /// external name for both names, NullDataObject as the setting type, all versions enabled
        /// and empty tables, so the lazy getters return these preset values instead of querying.
        /// </summary>
        internal static SettingDefinition CreateNullDefinition( IGPFObjectType objectType )
        {
            var definition = new SettingDefinition( null, objectType )
                   {
                       _name = objectType.ExternalName(),
                       _displayName = objectType.ExternalName(),
                       _localizedExplanation = Strings.UnknownSettingExplanation,
                       _settingType = typeof( NullDataObject ),
                       _settingTypeName = objectType.FullExternalName(),
                       _fullInternalName = objectType.FullInternalName(),
                       _supportedVersions = new VersionToken().EnableAll(),
                       _stringTables = ReadOnlyDictionary<Type, IDictionary>.Empty,
                       _metadata = ReadOnlyDictionary<string, string>.Empty,
                       _defaults = ReadOnlyDictionary<PropertyInfo, object>.Empty,
                       _parameters = ReadOnlyDictionary<string, GPFPropertyType>.Empty,
                       InstalledSettingType = false
                   };

            // Taken from the raw COM metadata text without the quote trimming the Metadata getter
            // applies, and used unlocalized for both category fields.
            var category = string.Empty;
            using( var com = new ComDisposer() )
            {
                foreach( var metaData in com.Unwrap<IGPFMetaDataString>( objectType.MetaData ) )
                {
                    // Only the first CATEGORY entry counts. The category is left empty when
                    // none exists.
                    if( metaData.Name.Equals( CategoryMetaData, StringComparison.OrdinalIgnoreCase ) )
                    {
                        category = metaData.Text;
                        break;
                    }
                }
            }
            definition._category = category;
            definition._localizedCategory = category;

            return definition;
        }

        public string Name
        {
            get
            {
                lock( _loadLock )
                {
                    if( _name == null )
                        _name = GpfObjectType.ExternalName();
                    return _name;
                }
            }
        }

        public string DisplayName
        {
            get
            {
                // StringTables has resource keys with their type prefix stripped, so an entry such
                // as "MySetting_Name" is found here as "Name". When no such entry exists, the
                // setting's Name is used.
                if( _displayName == null )
                    _displayName = (string)StringTables[SettingType][DisplayNameResxToken] ?? Name;
                return _displayName;
            }
        }

        public string LocalizedExplanation
        {
            get
            {
                if( _localizedExplanation == null )
                    _localizedExplanation = (string)StringTables[SettingType][ExplanationResxToken] ?? Name;
                return _localizedExplanation;
            }
        }

        public string Category
        {
            get
            {
                // A missing CATEGORY entry gives an empty string, which is then cached.
                if( _category == null )
                    _category = Metadata.ValueOrDefault( CategoryMetaData ) ?? string.Empty;
                return _category;
            }
        }

        public string LocalizedCategory
        {
            get
            {
                lock( _loadLock )
                {
                    if( _localizedCategory == null )
                        _localizedCategory = CategoryTree.JoinCategory( CategoryTree.LocalizeCategory( this, _container.Resolve<IExtensionResources>() ).ToArray() );
                    return _localizedCategory;
                }
            }
        }

        public VersionToken SupportedVersions
        {
            get
            {
                // A missing SV entry is decoded from an empty string, and the result is cached.
                if( !_supportedVersions.HasValue )
                    _supportedVersions = VersionTokenDecoder.CreateFromString( Metadata.ValueOrDefault( SupportedVersionMetaData ) ?? string.Empty );
                return _supportedVersions.Value;
            }
        }

        public IDictionary<Type, IDictionary> StringTables
        {
            get
            {
                lock( _loadLock )
                {
                    if( _stringTables == null )
                        _stringTables = BuildStringTables();
                    return _stringTables;
                }
            }
        }

        public IDictionary<string, string> Metadata
        {
            get
            {
                lock( _loadLock )
                {
                    if( _metadata == null )
                    {
                        using( var com = new ComDisposer() )
                        {
                            var metaData = com.Unwrap<IGPFMetaDataString>( GpfObjectType.MetaData );
                            // Any two metadata names that differ only by case make ToDictionary
                            // throw ArgumentException. A value stored as "\"Foo\"" comes out as
                            // Foo.
                            _metadata = new ReadOnlyDictionary<string, string>(
                                metaData.ToDictionary( m => m.Name, m => m.Text.Trim( '"' ), StringComparer.OrdinalIgnoreCase ) );
                        }
                    }
                    return _metadata;
                }
            }
        }

        public Type ViewControlType
        {
            get
            {
                if( _viewControlType == null )
                    _viewControlType = GetUiType( ViewUIMetaData );
                return _viewControlType;
            }
        }

        public Type EditControlType
        {
            get
            {
                if( _editControlType == null )
                    _editControlType = GetUiType( EditUIMetaData );
                return _editControlType;
            }
        }

        public bool InstalledSettingType { get; private set; }

        internal string FullInternalName
        {
            get
            {
                // Uses IsNullOrEmpty, so an empty cached name is read again from the COM object on
                // each access.
                if( string.IsNullOrEmpty( _fullInternalName ) )
                    _fullInternalName = GpfObjectType.FullInternalName();
                return _fullInternalName;
            }
        }

        public IDictionary<PropertyInfo, object> Defaults
        {
            get
            {
                lock( _loadLock )
                {
                    if( _defaults == null )
                        _defaults = ReadDefaults();
                    return _defaults;
                }
            }
        }

        internal Phase Phase
        {
            get
            {
                // The plain PHASE entry is preferred, and TEMPLATE.PARAMETER.PHASE is used only
                // when it is absent. Only the text after the last dot is compared,
                // case-sensitively: "Scope.Machine" gives Machine, which maps to Phase.Computer. A
                // string with no dot is compared whole, because LastIndexOf returns -1 and -1 + 1
                // is 0. Any other value throws.
                if( _phase == Phase.None )
                {
                    // Try to find the PHASE metadata, if it does not exist, then apply the template prefix
                    string phaseString = ((Metadata.ValueOrDefault( PhaseMetaData ) ?? Metadata.ValueOrDefault( TemplateParameterPrefix + PhaseMetaData )));

                    switch( phaseString.Substring( phaseString.LastIndexOf( '.' ) + 1 ) )
                    {
                        case "User":
                            _phase = Phase.User;
                            break;
                        case "Machine":
                            _phase = Phase.Computer;
                            break;
                        default:
                            throw new InvalidOperationException( "Could not determine phase for " + GpfObjectType.FullExternalName() );
                    }
                }
                return _phase;
            }
        }

        public Type SettingType
        {
            get
            {
                if( _settingType == null )
                    //Return the first found type for the SettingTypeName
                    _settingType = _container.Resolve<IExtensionTypes>().Where( t => SettingTypeName.Equals( t.FullName, StringComparison.OrdinalIgnoreCase ) ).FirstOrDefault();

                return _settingType;
            }
        }

        internal string SettingTypeName
        {
            get
            {
                lock( _loadLock )
                {
                    if( _settingTypeName == null )
                        _settingTypeName = GpfObjectType.FullExternalName();

                    return _settingTypeName;
                }
            }
        }

        private IDictionary<string, GPFPropertyType> Parameters
        {
            get
            {
                lock( _loadLock )
                {
                    if( _parameters == null )
                    {
                        using( var com = new ComDisposer() )
                        {
                            var parameters = com.Unwrap<IGPFInputType>( GpfObjectType.Inputs ).SelectMany( i => com.Unwrap<IGPFParameterType>( i.Parameters ) );
                            // Flattens the parameters of all inputs into one map keyed by name
                            // with the default, case-sensitive comparer. The same name on two
                            // inputs makes ToDictionary throw.
                            _parameters = new ReadOnlyDictionary<string, GPFPropertyType>( parameters.ToDictionary( p => p.Name, p => com.Add( p.PropertyType ).PropertyType ) );
                        }
                    }
                    return _parameters;
                }
            }
        }

        public object DefaultDataObject
        {
            get
            {
                lock( _loadLock )
                {
                    if( _defaultDataObject == null )
                    {
                        var nullDataObject = CreateDataObject();
                        // Any change to the cached instance drops it, so the next read builds a
                        // fresh object with untouched defaults. Callers that already hold the
                        // changed instance keep it.
                        nullDataObject.PropertyChanged += ( s, e ) => { _defaultDataObject = null; };
                        _defaultDataObject = nullDataObject;
                    }
                    return _defaultDataObject;
                }
            }
        }

        internal INotifyPropertyChanged CreateDataObject()
        {
            // Every constructor parameter is resolved from the container by its type. Defaults are
            // applied after construction, so they overwrite whatever the constructor set.
            var constructor = SettingType.GetConstructors().First();
            var args = constructor.GetParameters().Select( pi => _container.Resolve( pi.ParameterType ) ).ToArray();
            var dataObject = (INotifyPropertyChanged)constructor.Invoke( args );
            foreach( var p in Defaults )
                SettingInstance.SetProperty( dataObject, p.Key, p.Value );
            return dataObject;
        }

        internal IGPFObjectType GpfObjectType { get; private set; }

        private Type GetUiType( string metaDataName )
        {
            Type type = GetGenericType( metaDataName );

            // An open generic control such as SomeView<> is closed over the setting type, giving
            // SomeView<MySetting>.
            if( type.IsGenericTypeDefinition )
                type = type.MakeGenericType( SettingType );

            return type;
        }

        private Type GetGenericType( string metaDataName )
        {
            Trace.WriteLine( "Looking up UI type for " + Name );

            var controlName = Metadata.ValueOrDefault( metaDataName );

            if( string.IsNullOrEmpty( controlName ) )
                controlName = Metadata.ValueOrDefault( TemplatePrefix + metaDataName );

            // When no control name is found under either key, a plain UserControl is returned.
            return !string.IsNullOrEmpty( controlName ) ? _container.Resolve<IExtensionTypes>().FindUserControl( controlName ) : typeof( UserControl );
        }

        /// <summary>
        /// Fills one table per enumeration type from the EnumerationMap, then one table keyed by
        /// SettingType from the assembly's resources. DisplayName and LocalizedExplanation read
        /// from that last table.
        /// </summary>
        private ReadOnlyDictionary<Type, IDictionary> BuildStringTables()
        {
            var tables = new Dictionary<Type, IDictionary>();

            {
                var map = _container.Resolve<EnumerationMap>();
                var schemaName = GpfObjectType.Namespace;
                var enumName = Metadata.ValueOrDefault( EnumMetaData );
                if( !string.IsNullOrEmpty( enumName ) )
                {
                    // Looks up the map under the object type's namespace plus the ENUMERATIONTYPE
                    // value, for example "Ns.Colors".
                    var dictionary = map[schemaName + "." + enumName];
                    tables[EnumerationMap.GetEnumType( dictionary )] = dictionary;
                }
                // Every enum-typed parameter other than STATE gets its own table, looked up as
                // namespace plus parameter name. A later entry for the same enum type replaces an
                // earlier one.
                var extraEnums = from p in Parameters
                                 where !p.Key.Equals( StateParameterName, StringComparison.OrdinalIgnoreCase )
                                 where p.Value == GPFPropertyType.enum_plt
                                 select map[schemaName + "." + p.Key];
                foreach( IDictionary dictionary in extraEnums )
                    tables[EnumerationMap.GetEnumType( dictionary )] = dictionary; 
            }

            {
                // When the setting type's assembly has no registered resources, no SettingType
                // table is added.
                var resourceCultures = _container.Resolve<IExtensionResources>().ValueOrDefault( SettingType.Assembly );
                if( resourceCultures != null )
                {
                    // GetResourceSet is called with createIfNotExists and tryParents both true, so
                    // missing culture sets fall back to parent cultures. Entries whose key has no
                    // recognised prefix, or nothing after it, are dropped.
                    var stringTableEntries = from mgr in resourceCultures
                                             let a = new
                                                     {
                                                         mgr,
                                                         set = mgr.GetResourceSet( CultureInfo.CurrentUICulture, true, true )
                                                     }
                                             from DictionaryEntry entry in a.set
                                             let stripped = StripTypePrefix( SettingType, GpfObjectType.Name, (string)entry.Key )
                                             where !string.IsNullOrEmpty( stripped )
                    select new { Key = stripped, Value = (string)entry.Value };
                    // The same stripped key arising twice, across several managers or from two
                    // prefix forms such as "Foo_Name" and "Ns.Foo_Name", makes ToDictionary throw.
                    // Resource values are cast to string.
                    tables[SettingType] = stringTableEntries.ToDictionary( s => s.Key, s => s.Value );
                }
            }

            return new ReadOnlyDictionary<Type, IDictionary>( tables );
        }

        /// <summary>
        /// Tries the prefixes in a fixed order: short type name, full type name, internal name,
        /// then the internal name's last dot segment, each followed by an underscore and matched
        /// case-insensitively. For example, with type Ns.Foo the key "foo_Explanation" gives
        /// "Explanation". Returns null when nothing matches.
        /// </summary>
        private static string StripTypePrefix( Type type, string internalName, string s )
        {
            if( s.StartsWith( type.Name + "_", StringComparison.OrdinalIgnoreCase ) )
                return s.Substring( type.Name.Length + 1 );
            if( s.StartsWith( type.FullName + "_", StringComparison.OrdinalIgnoreCase ) )
                return s.Substring( type.FullName.Length + 1 );
            if( s.StartsWith( internalName + "_", StringComparison.OrdinalIgnoreCase ) )
                return s.Substring( internalName.Length + 1 );
            var shortInternal = internalName.Substring( internalName.LastIndexOf( '.' ) + 1 );
            if( s.StartsWith( shortInternal + "_", StringComparison.OrdinalIgnoreCase ) )
                return s.Substring( shortInternal.Length + 1 );
            return null;
        }

        /// <summary>
        /// Each parameter is paired with the public property of the same name on SettingType, and
        /// its default string is converted through that property's TypeConverter. For example, an
        /// int property Count with DEFAULTCOUNT "5" gets 5.
        /// </summary>
        private ReadOnlyDictionary<PropertyInfo, object> ReadDefaults()
        {
            var defaults = new Dictionary<PropertyInfo, object>();
            foreach( var p in Parameters.Keys )
            {
                var property = SettingType.GetProperty( p );
                var def = DefaultForProperty( p );
                defaults[property] = ConvertibleType( property.PropertyType )
                                         ? TypeDescriptor.GetConverter( property.PropertyType ).ConvertFrom( def )
                                         : def;
            }
            return new ReadOnlyDictionary<PropertyInfo, object>( defaults );
        }

        /// <summary>
        /// STATE always defaults to "NotConfigured". VALUE and VALUES take DEFAULT first, then
        /// DEFAULTVALUE or DEFAULTVALUES. Any other parameter, such as Count, reads DEFAULTCOUNT.
        /// </summary>
        private string DefaultForProperty( string property )
        {
            switch( property.ToUpperInvariant() )
            {
                case StateParameterName:
                    return State.NotConfigured.ToString();
                case ValueParameterName:
                case ValuesParameterName:
                    return (Metadata.ValueOrDefault( DefaultMetaData ) ?? Metadata[DefaultMetaData + property.ToUpperInvariant()]);
                default:
                    return Metadata[DefaultMetaData + property.ToUpperInvariant()];
            }
        }

        private static bool ConvertibleType( Type t )
        {
            // Strings, object and string collections keep the raw metadata string, because no
            // conversion is attempted for them.
            return t != typeof( string ) && t != typeof( object ) && !typeof( ICollection<string> ).IsAssignableFrom( t );
        }
    }
}
