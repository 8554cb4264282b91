/*
 * Holds a filter-set template that is either read-only, backed by resources in an extension
 * assembly, or editable and saved under a file name. Its name, description, settings and metadata
 * are read from a group-policy COM group. Editing goes through BeginEdit, which makes a detached
 * copy; Commit checks that copy's name against sibling templates and then writes it back into its
 * origin or adds it to the shared template scope. Several getters read lazily from the group
 * metadata and cache the result in the property bag, so LoadDocument clears those caches before
 * reading a new group, and SaveDocument writes the same values back as metadata.
 */
#define CODE_ANALYSIS
namespace Obrotro.GroupPolicy.DataModel.Templates
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using Obrotro.GroupPolicy.DataModel.ContainerData;
    using Obrotro.GroupPolicy.Filters;
    using Obrotro.GroupPolicy.Utilities;
    using ScriptingLib;

    public sealed class Template : FilterSetBase
    {
        /// <summary>
        /// Assembly-backed constructor: a non-null assembly makes the template ReadOnly and lets
        /// FindLocalizedResource look up its texts, and the group is kept for later metadata reads.
        /// </summary>
        internal Template(Unity.IUnityContainer container, IGPFGroup group, Assembly assembly)
            : this(container, group)
        {
            this._assembly = assembly;
            this.LoadDocument(group, true);
        }

        /// <summary>
        /// File-backed constructor: the template stays editable, and the kept group lets later
        /// SaveDocument calls update that group in place.
        /// </summary>
        internal Template(Unity.IUnityContainer container, IGPFGroup group, string file)
            : this(container, group)
        {
            this.FileName = file;
            this.LoadDocument(group, true);
        }

        /// <summary>
        /// Builds an empty editable template with the default file name, as BeginEdit does for
        /// working copies; the phase is registered in this template's container.
        /// </summary>
        internal Template(Unity.IUnityContainer container, Phase phase)
            : base(container, phase)
        {
            this.FileName = "templates.gpt";
            this.Container.RegisterInstance(Phase);
        }

        /// <summary>
        /// Shared by the two loading constructors; the phase is taken from the group through
        /// GetPhase and registered in the container.
        /// </summary>
        private Template(Unity.IUnityContainer container, IGPFGroup group)
            : base(container, group.GetPhase())
        {
            this.Container.RegisterInstance(this.Phase);
        }

        public bool ReadOnly
        {
            get
            {
                return _assembly != null;
            }
        }

        public override string Name
        {
            get
            {
                return base.Name;
            }

            set
            {
                // Setting the same name returns early, so the localized-name sync below runs only
                // on a real rename.
                if (Name == value)
                {
                    return;
                }
                string oldLocalizedName = Name;
                base.Name = value;

                // If localized name is the same as the old name, then keep it synced with the name
                if (PropertyBag.Get("LocalizedName", (string)null) == oldLocalizedName)
                {
                    PropertyBag.Set("LocalizedName", value);
                }
            }
        }


        public override string LocalizedName
        {
            get
            {
                // A null value means not cached yet: read-only templates look up '<Name>_Name' in
                // their assembly, while editable ones get null from FindLocalizedResource and fall
                // back to Name; the result is cached.
                var localizedName = PropertyBag.Get<string>("LocalizedName", null);
                if (localizedName == null)
                {
                    localizedName = FindLocalizedResource("Name") ?? Name;
                    PropertyBag.Set("LocalizedName", localizedName);
                }
                return localizedName;
            }

            set
            {
                PropertyBag.Set("LocalizedName", value);

            }
        }

        public override string Description
        {
            get
            {
                string description = PropertyBag.Get("Description", (string)null);
                // On a cache miss, read-only templates use the '<Name>_Description' resource and
                // editable ones use the base description; the value is then cached in the property
                // bag.
                if (description == null)
                {
                    description = ReadOnly ? FindLocalizedResource("Description") : base.Description;
                    PropertyBag.Set("Description", description);
                }

                return description;
            }

            set
            {
                // The getter call primes the cache, so an unchanged value is compared against the
                // resolved description and skipped.
                if (Description == value)
                {
                    return;
                }

                base.Description = value;
            }
        }

        public Type PrereqControlType
        {
            get
            {
                // Resolved once: the type name comes from the PrereqControlType metadata entry and
                // is mapped to a type by the container's IExtensionTypes; a null result is looked
                // up again on the next read.
                if (_prereqControlType == null)
                {
                    var uiTypeName = Metadata.ValueOrDefault(PrereqUIMetaData);  
                    _prereqControlType = Container.Resolve<IExtensionTypes>().FindUserControl(uiTypeName);
                }

                return _prereqControlType;
            }
        }


        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults",
        MessageId = "System.DateTime.TryParse(System.String,System.IFormatProvider,System.Globalization.DateTimeStyles,System.DateTime@)", Justification = "Default value is acceptable in this case")]
        public DateTime ModifiedOn
        {
            get
            {
                var modifiedOn = PropertyBag.Get<DateTime>(ModifiedOnMetaData);
                // default(DateTime) marks an unloaded value; the metadata text is parsed in
                // invariant culture as UTC, and if parsing fails the result stays
                // default(DateTime) and is reloaded on the next read.
                if (modifiedOn == default(DateTime))
                {
                    var metadatadate = Metadata.ValueOrDefault(ModifiedOnMetaData);
                    DateTime.TryParse(metadatadate, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeUniversal, out modifiedOn);
                    PropertyBag.Set(ModifiedOnMetaData, modifiedOn);
                }

                return modifiedOn;
            }

            private set
            {
                PropertyBag.Set(ModifiedOnMetaData, value);
            }
        }

        public string ModifiedBy
        {
            get
            {
                var modifiedBy = PropertyBag.Get<string>(ModifiedByMetaData);
                // Null or empty means not loaded yet, so the ModifiedBy metadata entry is used and
                // cached.
                if (string.IsNullOrEmpty(modifiedBy))
                {
                    modifiedBy = Metadata.ValueOrDefault(ModifiedByMetaData);
                    PropertyBag.Set(ModifiedByMetaData, modifiedBy);
                }

                return modifiedBy;
            }

            private set
            {
                PropertyBag.Set(ModifiedByMetaData, value);
            }
        }

        public IDictionary<string, string> Metadata
        {
            get
            {
                // Built once from the group's metadata strings, keyed by name ignoring case, with
                // double quotes trimmed from both ends of each value; ToDictionary throws if two
                // names differ only by case. Without a group the shared empty dictionary is used.
                if (_metadata == null)
                {
                    if (_group != null)
                    {
                        using (var disposer = new ComDisposer())
                        {
                            IEnumerable<IGPFMetaDataString> nodes = disposer.Unwrap<IGPFMetaDataString>(_group.MetaData);
                            var metadata = nodes.ToDictionary(m => m.Name, m => m.Text.Trim(new[] { '\"' }),
                                                              StringComparer.OrdinalIgnoreCase);
                            _metadata = new ReadOnlyDictionary<string, string>(metadata);
                        }
                    }
                    else
                    {
                        _metadata = ReadOnlyDictionary<string, string>.Empty;
                    }
                }

                return _metadata;
            }
        }

        public Template BeginEdit()
        {
            // Read-only templates cannot be edited; the copy's _base points back here, so Commit
            // updates this instance instead of adding a new one.
            if (ReadOnly)
            {
                throw new InvalidOperationException(DataModel.Resources.Strings.ModifyReadOnlyTemplate(Name));
            }
            var template = new Template(Container, Phase);
            template.CopyFrom(this);
            template._base = this;
            return template;
        }

        public override void Commit()
        {
            ValidateName(Name);

            // The template being edited (_base) is left out, so committing an edit without
            // renaming does not collide with itself; names are compared ignoring case in the
            // current culture.
            IEnumerable<string> names = from fs in Siblings where (fs != _base) select fs.Name;
            if (names.Contains(Name, StringComparer.CurrentCultureIgnoreCase))
            {
                throw new InvalidOperationException(DataModel.Resources.Strings.DuplicateName(Name));
            }

            // Stamps the current user and local time; SaveDocument converts the time to UTC when
            // writing it.
            ModifiedBy = Environment.UserName;
            ModifiedOn = DateTime.Now;
            if (_base != null)
            {
                _base.CopyFrom(this);
            }
            else
            {
                // A template with no base is new, so it is added to the shared template scope.
                TemplateManager.LoadTemplates().Add(this);    
            }
        }

        internal override IEnumerable<FilterSetBase> Siblings
        {
            get
            {
                // All templates in the container's FilterSetCollection<Template>, used by Commit's
                // duplicate-name check.
                return Container.Resolve<FilterSetCollection<Template>>().Cast<FilterSetBase>();
            }
        }

        internal string FileName { get; private set; }


        internal bool LoadDocument(IGPFGroup group, bool keepComObjects)
        {
            // keepComObjects decides whether this instance holds on to the group for metadata
            // reads and in-place saving; Import passes false because its document is temporary.
            if (keepComObjects)
            {
                _group = group;
            }

            // Clears the cached metadata and modification stamp so their getters reload from the
            // new group.
            _metadata = null;
            ModifiedOn = default(DateTime);
            ModifiedBy = null;

            // A null group leaves only the cleared state and still returns true.
            if (group == null)
            {
                return true;
            }

            // The name goes straight into the bag, bypassing the Name setter and its
            // localized-name sync; read-only templates take their description from resources
            // instead.
            PropertyBag.Set("Name", group.DecodeName());
            if (!ReadOnly)
            {
                Description = group.Description;
            }
            LoadSettings(group, keepComObjects);

            return true;
        }

        internal void SaveDocument(IGPFDocument doc, bool keepComObjects)
        {
            // Read-only templates are never written back to their own group, but with
            // keepComObjects false they can still be exported into another document.
            if (ReadOnly && keepComObjects) return;
            using (var disposer = new ComDisposer())
            {
                IGPFGroup newGroup;
                if (keepComObjects)
                {
                    // The kept group is created on the first save and renamed in place later with
                    // the encoded name; the export path always gets a group by name from the
                    // target document.
                    if (_group == null)
                        _group = doc.EnsureGroup(Name);
                    else
                        _group.Name = SelbeVelExtensions.EncodeName(Name, 0);
                    newGroup = _group;
                }
                else
                {
                    newGroup = doc.EnsureGroup(Name);
                }

                newGroup.Description = Description;

                newGroup.EnsureMetaData(disposer, PhaseMetaData, Phase.ToString());
                newGroup.EnsureMetaData(disposer, ModifiedByMetaData, ModifiedBy ?? string.Empty);
                // Written as UTC in invariant format, which the ModifiedOn getter parses back with
                // AssumeUniversal.
                newGroup.EnsureMetaData(disposer, ModifiedOnMetaData, ModifiedOn.ToUniversalTime().ToString(CultureInfo.InvariantCulture.DateTimeFormat));
                SettingInstance.SaveDocument(newGroup, Settings.Values, keepComObjects);
            }
        }


        public override void CopyFrom(FilterSetBase other, string newName)
        {
            // Keeps read-only templates from being overwritten by a copy.
            if (ReadOnly)
            {
                throw new InvalidOperationException(DataModel.Resources.Strings.ModifyReadOnlyTemplate(Name));
            }
            base.CopyFrom(other, newName);
        }


        private string FindLocalizedResource(string resourceName)
        {
            // The resource key is '<Name>_<resourceName>', so a template named Audit looks up
            // 'Audit_Description'; editable templates return null.
            return _assembly != null ? Container.Resolve<ExtensionResources>()[_assembly].GetString(Name + "_" + resourceName) : null;
        }


        private const string PhaseMetaData = "Phase";
        private const string PrereqUIMetaData = "PrereqControlType";
        private const string ModifiedOnMetaData = "ModifiedOn";
        private const string ModifiedByMetaData = "ModifiedBy";
        private Type _prereqControlType;
        private ReadOnlyDictionary<string, string> _metadata;
        private IGPFGroup _group;
        private Template _base;
        private readonly Assembly _assembly;
    }
}
