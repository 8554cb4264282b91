/*
 * Represents filter sets held in an ordered collection resolved from the container, where a set's
 * position gives its 1-based priority, and saves them to and loads them from a ScriptingLib
 * document. Edits go through BeginEdit, whose MutableFilterSet copy keeps name and priority in its
 * own property bag until Commit checks the name against the other sets and then writes the copy
 * into the original or adds it as a new set. Every instance listens to the collection's
 * InternalCollectionChanged event to cache its priority, and stops listening once removed.
 * SaveDocument writes a set as a top-level group, and LoadDocument reads one back.
 */
namespace Obrotro.GroupPolicy.DataModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Obrotro.GroupPolicy.DataModel.ContainerData;
    using Obrotro.GroupPolicy.Utilities;
    using Microsoft.Practices.Unity;
    using ScriptingLib;

    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "FxCop bug")]
    public class FilterSet : FilterSetBase
    {
        /// <summary>
        /// Name reserved for the set that IsUnfiltered reports; ValidateName refuses to rename that
        /// set to anything else.
        /// </summary>
        public const string Unfiltered = "Unfiltered";
        /// <summary>
        /// Metadata key under which SaveDocument writes Enabled and LoadDocument reads it back.
        /// </summary>
        private const string EnabledMetaData = "IsEnabled";

        /// <summary>
        /// Editable copy returned by BeginEdit. Its name and priority live only in its own property
        /// bag until Commit writes them to the original set or to a new one.
        /// </summary>
        internal class MutableFilterSet : FilterSet
        {
            /// <summary>
            /// The set being edited, or null when the copy describes a set that does not exist yet.
            /// </summary>
            private FilterSet _base;

            public MutableFilterSet(IUnityContainer container)
                : base(container)
            {
                // int.MaxValue puts a new set last on Commit. With 3 sets, the Priority setter
                // adds the set, giving 4, and computes Min(int.MaxValue, 4) - 1 = 3, which is the
                // last position.
                this.PropertyBag.Set("Priority", int.MaxValue);
            }

            public MutableFilterSet(FilterSet baseSet)
                : base(baseSet.Container)
            {
                this._base = baseSet;
                // The copy takes every property-bag entry of the base, including any priority
                // cached by filterSets_CollectionChanged, which the Priority getter below reads.
                this.CopyFrom(baseSet);
            }

            public override string Name
            {
                get
                {
                    return this.PropertyBag.Get<string>("Name");
                }
                set
                {
                    // Unlike the base setter, this one skips the duplicate check and the
                    // LocalizedName update, so a name already taken by another set is caught only
                    // in Commit.
                    if (this.Name == value)
                    {
                        return;
                    }

                    this.ValidateName(value);
                    this.PropertyBag.Set("Name", value);
                }
            }

            public override int Priority
            {
                // Here priority is a stored value and not the collection index, so changing it
                // moves nothing until Commit.
                get { return this.PropertyBag.Get<int>("Priority"); }
                set { this.PropertyBag.Set("Priority", value); }
            }

            public override void Commit()
            {
                this.ValidateName(this.Name);
                // The original being edited is left out, so keeping its own name does not count as
                // a duplicate. The comparison ignores case.
                var others = from fs in this.Siblings where fs != this._base select fs.Name;
                if (others.Contains(this.Name, StringComparer.CurrentCultureIgnoreCase))
                {
                    throw new InvalidOperationException(Resources.Strings.DuplicateName(this.Name));
                }

                if (this._base != null)
                {
                    // CopyFrom must run before priority is set, because the FilterSet Priority
                    // setter finds the set in the collection by name.
                    this._base.CopyFrom(this);
                    this._base.Priority = this.Priority;
                }
                else
                {
                    // A new set joins the collection only through its Priority setter, which adds
                    // the set when no set of that name is found.
                    var filterSet = new FilterSet(this.Container);
                    filterSet.CopyFrom(this);
                    filterSet.Priority = this.Priority;
                }
            }
        }

        /// <summary>
        /// Every instance subscribes to the shared collection, editable copies included.
        /// </summary>
        internal FilterSet(IUnityContainer container)
            : base(container, container.Resolve<Filters.Phase>())
        {
            this.AddListeners();
        }

        private void AddListeners()
        {
            var filterSets = this.Container.Resolve<FilterSetCollection<FilterSet>>();
            filterSets.InternalCollectionChanged += this.filterSets_CollectionChanged;
        }

        public bool Enabled
        {
            // A set with no stored value counts as enabled.
            get { return this.PropertyBag.Get<bool>("Enabled", true); }
            set { this.PropertyBag.Set("Enabled", value); }
        }

        public virtual int Priority
        {
            // This is the 1-based position by name in the collection, and a set not in it reports
            // 0.
            get { return IndexByName(this.Name, this.Siblings) + 1; }
            set
            {
                // Works on the collection directly rather than on Siblings, so it can add this set
                // and move it.
                var allFilterSets = this.Container.Resolve<FilterSetCollection<FilterSet>>();
                var oldPriority = IndexByName(this.Name, allFilterSets.Cast<FilterSetBase>());
                if (oldPriority == -1)
                {
                    allFilterSets.Add(this);
                    oldPriority = IndexByName(this.Name, allFilterSets.Cast<FilterSetBase>());
                }

                // Turns the 1-based value into a clamped 0-based index. With 4 sets, 2 gives 1, 0
                // or a negative gives 0, and 9 gives 3.
                var newPriority = Math.Max(0, Math.Min(value, allFilterSets.Count) - 1);
                if (newPriority != oldPriority)
                {
                    allFilterSets.Move(oldPriority, newPriority);
                }
            }
        }

        public override bool IsUnfiltered
        {
            // Exact, case-sensitive match on the reserved name.
            get { return this.Name == Unfiltered; }
        }

        internal override IEnumerable<FilterSetBase> Siblings
        {
            get { return this.Container.Resolve<FilterSetCollection<FilterSet>>().Cast<FilterSetBase>(); }
        }

        public FilterSet BeginEdit()
        {
            // Changes made to the returned copy reach this set only when the copy's Commit is
            // called.
            return new MutableFilterSet(this);
        }

        public override void Commit()
        {
            // Only editable copies from BeginEdit can be committed.
            throw new InvalidOperationException();
        }

        public override void CopyFrom(FilterSetBase other, string newName)
        {
            // Through this overload, uninstalled settings are dropped and the category tree is
            // reset to the phase default.
            base.CopyFrom(other, newName);

            var fs = other as FilterSet;
            if (fs != null)
            {
                // Copying the priority also moves this set in the collection, or adds it when its
                // name is not there yet.
                this.Priority = fs.Priority;
            }
        }

        public FilterSet Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the property bag, container and
            // filter collection with this set.
            var copy = (FilterSet)this.MemberwiseClone();
            // The collection's subscription targets the original object, so the clone subscribes
            // on its own to get priority updates.
            copy.AddListeners();
            return copy;
        }

        internal static bool IsFilterSet(ComDisposer com, IGPFGroup group)
        {
            // Filter sets have no parents
            return com.Add(group.Parent) == null;
        }

        internal bool LoadDocument(IGPFGroup group)
        {
            using (var com = new ComDisposer())
            {
                // Goes through the Name setter, so an invalid name, or one already in the
                // collection, throws.
                this.Name = group.DecodeName();
                this.Description = group.Description;
                foreach (var md in com.Unwrap<IGPFMetaDataString>(group.MetaData))
                {
                    if (md.Name.Equals(EnabledMetaData, StringComparison.OrdinalIgnoreCase))
                    {
                        // bool.Parse accepts the True/False text that SaveDocument writes and
                        // throws on anything else.
                        this.Enabled = bool.Parse(md.Text);
                    }
                }

                // Metadata is unwrapped a second time for the filter collection, which reads its
                // own entries from it.
                this.Filters.LoadDocument(com.Unwrap<IGPFMetaDataString>(group.MetaData));

                // SaveDocument nests filter groups and puts the settings in the innermost one, so
                // settings are read from the end of that chain.
                var settingHost = FindLastGroup(com, group);
                this.LoadSettings(settingHost, keepComObjects: true);
                return true;
            }
        }

        private static IGPFGroup FindLastGroup(ComDisposer com, IGPFGroup group)
        {
            // SingleOrDefault throws when a group has more than one subgroup, so only a single
            // chain of nested groups can be loaded.
            var subgroup = com.Unwrap<IGPFGroup>(group.Groups).SingleOrDefault();
            if (subgroup != null)
            {
                return FindLastGroup(com, subgroup);
            }

            return group;
        }

        internal void SaveDocument(IGPFDocument doc, int index)
        {
            var types = this.Container.Resolve<AttributeTypes>();
            // Filter attributes are created in the document before the group that uses them is
            // written.
            foreach (var f in this.Filters)
            {
                f.Filter.CreateAttributes(types, this.Phase, doc);
            }

            using (var com = new ComDisposer())
            {
                // Reuses the group whose encoded name matches at depth 0, so saving again updates
                // the same group.
                var group = com.Add(doc.EnsureGroup(this.Name));
                group.Description = this.Description;
                group.EnsureMetaData(com, EnabledMetaData, this.Enabled.ToString());
                this.Filters.SaveMetaData(group);

                IGPFGroup settingsHost = group;
                // Any existing filter is deleted, so the filter written below replaces it instead
                // of adding to it.
                var filter = com.Add(group.Filter);
                if (filter != null)
                {
                    filter.Delete();
                }

                // A disabled set keeps its settings but gets a single "and" filter whose element
                // is false, so the group never applies.
                if (!this.Enabled)
                {
                    filter = com.Add(group.CreateFilter());
                    filter.LogicalType = "and";
                    var element = com.Add(filter.CreateElement("false"));
                    element.Description = "#(Model: FilterGroupDisabledDescription)";
                    element.ReportingDescriptionValue = "#(Model: FilterGroupDisabledReportingDescription)";
                    element.ReportingTrueResultValue = "#(Model: FilterGroupDisabledTrue)";
                    element.ReportingFalseResultValue = "#(Model: FilterGroupDisabledFalse)";
                    // Settings from all nested groups are gathered into the top group, which then
                    // hosts them, and the nested groups are removed.
                    var oldSubgroups = com.Unwrap<IGPFGroup>(group.Groups).ToArray();
                    MoveSettings(com, group, oldSubgroups);
                    DeleteGroups(com, oldSubgroups);
                }
                else
                {
                    // SaveFilters returns the group that should hold the settings. Settings still
                    // on the top group or on other groups below it are moved there, and anything
                    // nested under that host is deleted.
                    settingsHost = this.Filters.SaveFilters(com, group);
                    MoveSettings(com, settingsHost, group);
                    DeleteGroups(com, com.Unwrap<IGPFGroup>(settingsHost.Groups).ToArray());
                }

                SettingInstance.SaveDocument(com.Forget(settingsHost), this.Settings.Values, keepComObjects: true);

                // Places the group at the given position in the document's group list.
                doc.EnsureGroupPriority(com, group, index);
            }
        }

        /// <summary>
        /// Works depth-first, appending the settings of every group in the given trees to dest. Any
        /// group with dest's name is skipped, so dest's own settings are not appended to
        /// themselves.
        /// </summary>
        private static void MoveSettings(ComDisposer com, IGPFGroup dest, params IGPFGroup[] groups)
        {
            var newSettings = com.Add(dest.Settings);
            foreach (var g in groups)
            {
                if (g.Name != dest.Name)
                {
                    foreach (var setting in com.Unwrap<IGPFSetting>(g.Settings))
                    {
                        newSettings.Append(setting);
                    }
                }

                // Recursion continues below a skipped dest, so its subgroups are still drained.
                MoveSettings(com, dest, com.Unwrap<IGPFGroup>(g.Groups).ToArray());
            }
        }

        private static void DeleteGroups(ComDisposer com, IEnumerable<IGPFGroup> groups)
        {
            foreach (var g in groups)
            {
                DeleteGroups(com, com.Unwrap<IGPFGroup>(g.Groups));
                // Children are deleted before their parent.
                g.Delete();
            }
        }

        protected override void ValidateName(string value)
        {
            base.ValidateName(value);

            // this.Name still holds the old name here, so only renaming away from the reserved
            // name is refused.
            if (this.Name == Unfiltered && value != Unfiltered)
            {
                throw new InvalidOperationException(Resources.Strings.ErrorRenameUnfiltered);
            }
        }

        private void filterSets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var filterSets = (FilterSetCollection<FilterSet>)sender;
            // The index comes from the collection's current contents and is -1 when this set is no
            // longer in it.
            var index = IndexByName(this.Name, filterSets.Cast<FilterSetBase>());

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    // Matched by name: when this set is among the removed or replaced items, it
                    // stops listening.
                    if (IndexByName(this.Name, e.OldItems.Cast<FilterSetBase>()) != -1)
                    {
                        filterSets.InternalCollectionChanged -= this.filterSets_CollectionChanged;
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:
                    // After a reset, a set that is missing from the rebuilt collection stops
                    // listening.
                    if (index < 0)
                    {
                        filterSets.InternalCollectionChanged -= this.filterSets_CollectionChanged;
                    }

                    break;
            }

            // The cached priority becomes index + 1, which is 0 once the set is gone. An editable
            // copy keeps its pending priority.
            if (!(this is MutableFilterSet))
            {
                this.PropertyBag.Set("Priority", index + 1);
            }
        }

        private static int IndexByName(string name, IEnumerable<FilterSetBase> sets)
        {
            // Each set maps to its index or -1. The nullable cast makes FirstOrDefault return null
            // when nothing matches, rather than a 0 that would read as the first position. With
            // names A, B, C and name C, the sequence is -1, -1, 2, giving 2.
            var index = sets.Select((fs, i) => (int?)(fs.Name == name ? i : -1)).FirstOrDefault(i => i >= 0);
            return index.HasValue ? index.Value : -1;
        }
    }
}
