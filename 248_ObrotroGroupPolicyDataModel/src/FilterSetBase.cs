/*
 * Holds the state shared by filter sets: name, localized name, description, category tree and one
 * setting instance per setting definition of the set's phase, all kept in a
 * TransactionalPropertyBag, plus a filter collection. Each instance creates its own child
 * container with itself registered in it, and resolves its filters and settings from that
 * container. CopyFrom replaces the whole bag with another set's entries and then rebuilds the
 * filters and creates fresh setting instances. LoadSettings merges settings read from a document
 * group into the dictionary and the category tree.
 */
namespace Obrotro.GroupPolicy.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using Obrotro.GroupPolicy.DataModel.ContainerData;
    using Obrotro.GroupPolicy.Filters;
    using Obrotro.GroupPolicy.Utilities;
    using Obrotro.GroupPolicy.Utilities.Transactions;
    using Microsoft.Practices.Unity;
    using ScriptingLib;

    public abstract class FilterSetBase : INotifyPropertyChanged
    {
        private readonly Phase _phase;
        private readonly IUnityContainer _container;
        private readonly TransactionalPropertyBag _propertyBag;

        protected FilterSetBase(IUnityContainer container, Phase phase)
        {
            this._propertyBag = new TransactionalPropertyBag(this);
            // This set is registered in its child container before anything else is resolved, so
            // the resolutions below that ask for FilterSetBase get this set.
            this._container = container.CreateChildContainer2();
            this._container.RegisterInstance<FilterSetBase>(this);
            this._phase = phase;

            var defn = this._container.Resolve<SettingDefinitions>();
            var filtered = from d in defn where d.Phase == phase select d;
            // One SettingInstance per definition of this phase, keyed by definition.
            var settings = filtered.ToDictionary(d => d, d => new SettingInstance(Container, d));
            this.Settings = new ReadOnlyDictionary<SettingDefinition, SettingInstance>(settings);

            var filters = this._container.Resolve<FilterCollection>();
            this.Filters = filters;
            // Registered after the filters are resolved, so later resolutions from this container
            // can get a read-only view of the same collection.
            this._container.RegisterInstance(new ReadOnlyFilterCollection(filters));
        }

        public virtual string Name
        {
            get
            {
                return this._propertyBag.Get<string>("Name");
            }

            set
            {
                if (this.Name == value)
                {
                    return;
                }

                this.ValidateName(value);

                var allFilterSets = this._container.Resolve<FilterSetCollection<FilterSet>>();
                // The check ignores case and covers every set in the collection.
                if (allFilterSets.Select(fs => fs.Name).Contains(value, StringComparer.CurrentCultureIgnoreCase))
                {
                    throw new InvalidOperationException(Resources.Strings.DuplicateName(value));
                }

                // Only reset the display name if it was already same as the name
                var oldName = this.Name;
                this._propertyBag.Set("Name", value);
                // Example: a set named a with LocalizedName a, renamed to b, also gets
                // LocalizedName b. With LocalizedName Alpha, the localized name stays Alpha. The
                // first name a set receives always becomes its LocalizedName too.
                if (oldName == null || this._propertyBag.Get<string>("LocalizedName", null) == oldName)
                {
                    this._propertyBag.Set("LocalizedName", value);
                }
            }
        }

        public virtual string LocalizedName
        {
            get { return this._propertyBag.Get<string>("LocalizedName"); }
            set { this._propertyBag.Set("LocalizedName", value); }
        }

        public virtual string Description
        {
            get { return this._propertyBag.Get<string>("Description"); }
            set { this._propertyBag.Set("Description", value); }
        }

        public FilterCollection Filters { get; private set; }

        public CategoryTree CategoryTree
        {
            // With no tree of its own stored, the set uses the tree that CategoryTrees gives for
            // its phase.
            get { return this._propertyBag.Get<CategoryTree>("CategoryTree") ?? this._container.Resolve<CategoryTrees>().GetTree(Phase); }
            set { this._propertyBag.Set("CategoryTree", value); }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public ReadOnlyDictionary<SettingDefinition, SettingInstance> Settings
        {
            // Kept in the property bag, so CopyFrom carries the dictionary over before
            // CopySettingsFrom replaces it with new instances.
            get { return this._propertyBag.Get<ReadOnlyDictionary<SettingDefinition, SettingInstance>>("Settings"); }
            protected set { this._propertyBag.Set("Settings", value); }
        }

        public Phase Phase
        {
            get { return this._phase; }
        }

        public virtual bool IsUnfiltered
        {
            // FilterSet overrides this to match on its name.
            get { return true; }
        }

        internal abstract IEnumerable<FilterSetBase> Siblings { get; }

        public abstract void Commit();

        public override string ToString()
        {
            return this.Name;
        }

        protected virtual void ValidateName(string value)
        {
            // Whitespace-only names are refused, and a null value throws at Trim.
            if (string.IsNullOrEmpty(value.Trim()))
            {
                throw new InvalidOperationException(Resources.Strings.ErrorFilterGroupNameEmpty);
            }

            if (value.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                // The message lists the invalid file name characters, leaving out control
                // characters.
                throw new InvalidOperationException(
                    Resources.Strings.ErrorFilterGroupNamePathChars(
                        new string(Path.GetInvalidFileNameChars().Where(c => !char.IsControl(c)).ToArray())));
            }
        }

        public void CopyFrom(FilterSetBase other)
        {
            // Keeps the other set's name and includes settings whose type is not installed.
            this.CopyFrom(other, other.Name, true);
        }

        public virtual void CopyFrom(FilterSetBase other, string newName)
        {
            // Virtual entry point that renames the copy and drops uninstalled settings.
            this.CopyFrom(other, newName, false);
        }

        private void CopyFrom(FilterSetBase other, string newName, bool includeUninstalled)
        {
            if (other.Phase != this.Phase)
            {
                throw new ArgumentException(Resources.Strings.ErrorInvalidPhase, "other");
            }

            // The bag is cleared first, so entries absent from other do not survive the copy.
            this._propertyBag.Clear();
            foreach (var pair in other._propertyBag)
            {
                this._propertyBag.Set(pair.Key, pair.Value);
            }

            // Set directly in the bag, which skips the validation and duplicate check of the Name
            // setter.
            this._propertyBag.Set("Name", newName);

            if (!includeUninstalled)
            {
                // A category tree copied from other is replaced by the phase default.
                this.CategoryTree = this._container.Resolve<CategoryTrees>().GetTree(this.Phase);
            }

            // Checked after the new name is stored. A FilterSet copied under the name Unfiltered
            // therefore has its filters cleared instead of copied.
            if (this.IsUnfiltered)
            {
                this.Filters.Clear();
            }
            else
            {
                this.Filters.CopyFrom(other.Filters);
            }

            this.CopySettingsFrom(other, includeUninstalled);
        }

        public void CopySettingsFrom(FilterSetBase other, bool includeUninstalled)
        {
            // Each copied setting is a new instance bound to this set's container. Settings whose
            // type is not installed are left out unless includeUninstalled is true.
            var settings = new Dictionary<SettingDefinition, SettingInstance>(other.Settings.Count);
            foreach (var otherSetting in other.Settings.Values)
            {
                if (includeUninstalled || otherSetting.Definition.InstalledSettingType)
                {
                    var setting = new SettingInstance(this._container, otherSetting.Definition);
                    setting.CopyFrom(otherSetting, false);
                    settings[otherSetting.Definition] = setting;
                }
            }

            // The whole dictionary is replaced, so definitions that were not carried over are no
            // longer present.
            this.Settings = new ReadOnlyDictionary<SettingDefinition, SettingInstance>(settings);
        }

        protected void LoadSettings(IGPFGroup group, bool keepComObjects)
        {
            var loadedSettings = SettingInstance.LoadDocument(group, this.Settings.Values, keepComObjects);
            // When the document yields settings, each is placed in this set's category tree and
            // stored in the dictionary, replacing any instance for the same definition.
            if (loadedSettings.Any())
            {
                var categoryTree = this.PropertyBag.Get<CategoryTree>("CategoryTree");
                // With no stored tree, a deep copy of the phase default is stored first, so
                // PlaceNewChild changes this set's tree and not the one the getter falls back to.
                if (categoryTree == null)
                {
                    categoryTree = this.CategoryTree.DeepCopy();
                    this.CategoryTree = categoryTree;
                }

                // The dictionary is copied instead of edited in place, because the exposed one is
                // read-only.
                var settings = new Dictionary<SettingDefinition, SettingInstance>(this.Settings);
                foreach (var setting in loadedSettings)
                {
                    categoryTree.PlaceNewChild(setting.Definition);
                    settings[setting.Definition] = setting;
                }

                this.Settings = new ReadOnlyDictionary<SettingDefinition, SettingInstance>(settings);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // Subscriptions are held by the property bag, not by this class.
            add { this._propertyBag.AddPropertyChangedHandler(this, value); }
            remove { this._propertyBag.RemovePropertyChangedHandler(this, value); }
        }

        protected IUnityContainer Container
        {
            get { return this._container; }
        }

        protected TransactionalPropertyBag PropertyBag
        {
            get { return this._propertyBag; }
        }
    }
}
