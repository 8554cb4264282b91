/*
 * Keeps the filter sets of one group policy document, which is reached through a GpoLocation (a
 * file path or a stream) and read and written through the GPF COM interfaces. The first access to
 * FilterSets loads the document: EnsureDocumentLoaded calls LoadDocument, which calls
 * CreateDocument, CheckVersion and ReadFilterSets, then EnsureUnfiltered. Refresh re-reads the
 * document and updates the existing collection in place. Save writes the sets back, deletes groups
 * that no set claims, validates, and saves through the location. _documentLock guards the document
 * and both collections, and the resolved IGPF instance is also locked around document creation and
 * saving.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Obrotro.GroupPolicy.DataModel.ContainerData;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Microsoft.Practices.Unity;
using ScriptingLib;

using f = Obrotro.GroupPolicy.DataModel.Resources.Strings;

namespace Obrotro.GroupPolicy.DataModel
{
    public class Scope : IScope
    {
		/// <summary>
		/// Metadata key for the stored format version: Save stamps it, and CheckVersion reads it
		/// back.
		/// </summary>
		internal const string VersionMetaData = "Version";
        internal static readonly Version CurrentVersion = new Version(3, 0, 0, 0);

        /// <summary>
        /// Monitor locks are reentrant, so the nested paths (Save to EnsureDocumentLoaded to
        /// LoadDocument to CreateDocument) take this lock again on the same thread without
        /// blocking.
        /// </summary>
        private readonly object _documentLock = new object();
        /// <summary>
        /// Default location; the public constructors replace it, but the internal container
        /// constructor keeps it.
        /// </summary>
        private readonly GpoLocation _location = new GpoLocation();
        /// <summary>
        /// Read-only wrapper over _writableFilterSets. Both fields are set back to null when
        /// loading fails, so the next access tries again.
        /// </summary>
        private ReadOnlyTransactionalCollection<FilterSet> _readOnlyFilterSets;
        private FilterSetCollection<FilterSet> _writableFilterSets;
        private readonly IUnityContainer _container;
        private IGPFDocument _gpfDocument;

        public Scope(GpoType type, string path, Filters.Phase phase, bool useXml)
            : this(new PathLocation(type, path) { UseXml = useXml }, phase)
        {
        }

        /// <summary>
        /// The optional save action is wrapped into a Func&lt;long&gt; that always returns 0.
        /// </summary>
        public Scope(Stream stream, Filters.Phase phase, bool useXml, Action saveDocumentAction)
            : this(new StreamLocation(stream) { UseXml = useXml, SaveDocumentFunction = CreateSaveFunction(saveDocumentAction) }, phase)
        {
        }

        /// <summary>
        /// Uses a child container, so the phase and the filter set collection registered later stay
        /// local to this scope.
        /// </summary>
        public Scope(GpoLocation location, Filters.Phase phase)
            : this(GpoModelContainer.GetContainer().CreateChildContainer2(), phase)
        {
            _container.RegisterInstance(phase);
            _location = location;
        }

        /// <summary>
        /// Registers nothing and leaves the default location in place.
        /// </summary>
        internal Scope(IUnityContainer container, Filters.Phase phase)
        {
            _container = container;
            Phase = phase;
        }

        public ReadOnlyTransactionalCollection<FilterSet> FilterSets
        {
            get
            {
                // The wrapper is only assigned after WritableFilterSets returns, so if loading
                // throws, this field stays null and a later read retries the load.
                if (_readOnlyFilterSets == null)
                {
                    _readOnlyFilterSets = new ReadOnlyTransactionalCollection<FilterSet>(WritableFilterSets);
                }
                return _readOnlyFilterSets;
            }
        }

        private FilterSetCollection<FilterSet> WritableFilterSets
        {
            get
            {
                EnsureDocumentLoaded();
                return _writableFilterSets;
            }
        }

        /// <summary>
        /// Held as an object, so that a scope with no dispatcher never loads the dispatcher's type
        /// (hosts without WPF have none).
        /// </summary>
        private object _dispatcher;

        /// <summary>
        /// The cast happens only when the property is read. When it is null, Refresh runs on the
        /// calling thread.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return (Dispatcher)_dispatcher; }
            set { _dispatcher = value; }
        }

        public Filters.Phase Phase { get; private set; }

        public FilterSet CreateFilterSet()
        {
            EnsureDocumentLoaded();
            // The mutable set is returned without being added to the collection.
            return new FilterSet.MutableFilterSet(_container);
        }

        public FilterSet CreateFilterSet(string name)
        {
            // Names are compared without regard to case, so "Default" and "default" collide.
            // Reading FilterSets here also triggers the load.
            if (FilterSets.Any(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException(f.DuplicateName(name));
            }

            // Do not allow MutableFilterSets.  MutableFilterSets may only be passed to existing
            // filter sets.
            var filterSet = new FilterSet(_container) { Name = name };
            WritableFilterSets.Add(filterSet);
            return filterSet;
        }

        public void DeleteFilterSet(FilterSet fs)
        {
            // The Unfiltered set cannot be removed; loading and Refresh also add one back when
            // none exists.
            if (fs.IsUnfiltered)
            {
                throw new InvalidOperationException(f.ErrorDeleteUnfiltered);
            }

            WritableFilterSets.Remove(fs);
        }

        private void EnsureDocumentLoaded()
        {
            lock (_documentLock)
            {
                // Checked both here and again inside LoadDocument under the same lock, so only one
                // thread ever builds the collection.
                if (_writableFilterSets != null)
                {
                    return;
                }

                LoadDocument();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void LoadDocument()
        {
            try
            {
                lock (_documentLock)
                {
                    if (_writableFilterSets != null)
                    {
                        return;
                    }

                    // The collection is registered in the child container, so later resolutions
                    // from that container receive this same instance.
                    _writableFilterSets = _container.Resolve<FilterSetCollection<FilterSet>>();
                    _container.RegisterInstance(_writableFilterSets);
                    var doc = CreateDocument(true);
                    // With no document, the collection stays empty and no Unfiltered set is added.
                    if (doc == null)
                    {
                        return;
                    }
                        
                    CheckVersion(doc);

                    foreach (var filterSet in ReadFilterSets(doc))
                    {
                        _writableFilterSets.Add(filterSet);
                    }

                    EnsureUnfiltered();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                // Clearing both caches lets the next access reload; the rethrow keeps the original
                // stack trace.
                _writableFilterSets = null;
                _readOnlyFilterSets = null;
                throw;
            }
        }

        public void Refresh(bool force)
        {
            // Before the first load there is nothing to update.
            if (_writableFilterSets == null)
            {
                return;
            }

            if (!force && !_location.RereadNeeded())
            {
                return;
            }

            // When called off the dispatcher's thread, the whole refresh runs again there with
            // force set, and this call returns afterwards.
            if (_dispatcher != null && RefreshOnDispatcher())
            {
                return;
            }

            lock (_documentLock)
            {
                using (var com = new ComDisposer())
                {
                    var doc = CreateDocument(true);
                    CheckVersion(doc);

                    var groups = com.Unwrap<IGPFGroup>(doc.Groups);
                    // Takes only the prefixed groups, in reverse document order to match
                    // ReadFilterSets. For example, groups A, B, C become C at index 0, B at 1 and
                    // A at 2. Keys are decoded names, so two groups with the same decoded name
                    // make ToDictionary throw.
                    var items = groups.Where(g => g.Name.StartsWith("ctxgroup_00_", StringComparison.Ordinal))
                        .Reverse()
                        .Select((group, index) => new { index, group })
                        .ToDictionary(pair => pair.group.DecodeName());
                    // A snapshot taken before any insert, so the removal pass sees only the sets
                    // that existed before this refresh.
                    var removeList = new List<FilterSet>(FilterSets);
                    foreach (var pair in items)
                    {
                        var currentPair = pair;
                        // The match is exact and case-sensitive, unlike the check in
                        // CreateFilterSet. SingleOrDefault throws if two sets share a name.
                        var filterSet = FilterSets.SingleOrDefault(fs => fs.Name == currentPair.Key);
                        if (filterSet != null)
                        {
                            filterSet.LoadDocument(items[filterSet.Name].group);
                            var oldIndex = FilterSets.IndexOf(filterSet);
                            // The target index is clamped: with 3 sets, a group at index 5 moves
                            // its set to index 2.
                            var newIndex = pair.Value.index >= FilterSets.Count ? FilterSets.Count - 1 : pair.Value.index;
                            if (oldIndex != newIndex)
                            {
                                WritableFilterSets.Move(oldIndex, newIndex);
                            }
                        }
                        else
                        {
                            // A group with no matching set gets a new set, which is inserted at
                            // the group's position.
                            var loadedFilterSet = _container.Resolve<FilterSet>();
                            loadedFilterSet.LoadDocument(pair.Value.group);
                            WritableFilterSets.Insert(pair.Value.index, loadedFilterSet);
                        }
                    }

                    foreach (var filterSet in removeList)
                    {
                        // The Unfiltered set is kept even when no group for it exists.
                        if (!items.ContainsKey(filterSet.Name) && !filterSet.IsUnfiltered)
                        {
                            WritableFilterSets.Remove(filterSet);
                        }
                    }

                    EnsureUnfiltered();
                }
            }
        }

        /// <summary>
        /// Passes the refresh to the dispatcher's thread when called on another one.
        /// </summary>
        private bool RefreshOnDispatcher()
        {
            // Returning false tells Refresh to continue on the current thread, which is already
            // the dispatcher's thread.
            if (Dispatcher.CheckAccess())
            {
                return false;
            }

            // Invoke blocks until the refresh has finished on the dispatcher's thread.
            Dispatcher.Invoke(delegate { Refresh(true); });
            return true;
        }

        /// <summary>
        /// Reuses _gpfDocument and creates it on the first call. When refresh is true, it reloads
        /// the document from the location. A missing file or directory is not an error: the
        /// document is replaced by a fresh empty one.
        /// </summary>
        private IGPFDocument CreateDocument(bool refresh)
        {
            lock (_documentLock)
            {
                var gpf = _container.Resolve<IGPF>();
                lock (gpf)
                {
                    if (_gpfDocument == null)
                    {
                        RecreateCurrentDocument(gpf);
                    }

                    try
                    {
                        if (refresh)
                        {
                            _location.Load(_gpfDocument);
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        RecreateCurrentDocument(gpf);
                    }
                    catch (DirectoryNotFoundException)
                    {
                        RecreateCurrentDocument(gpf);
                    }
                }

                return _gpfDocument;
            }
        }

        /// <summary>
        /// The old COM document is released before its replacement is created.
        /// </summary>
        private void RecreateCurrentDocument(IGPF gpf)
        {
            if (_gpfDocument != null)
            {
                ComDisposer.Release(_gpfDocument);
            }
            
            // Provide record of whether this GPO is user or computer at the time the policy gets updated
            GPFDocumentTarget gpfDocumentTarget = (this.Phase == Filters.Phase.User) ? 
                GPFDocumentTarget.gpfUserTargeting : 
                GPFDocumentTarget.gpfComputerTargeting;
            // Any phase other than User produces computer targeting.
            _gpfDocument = gpf.CreateDocument(gpfDocumentTarget); 
        }

        private IEnumerable<FilterSet> ReadFilterSets(IGPFDocument doc)
        {
            using (var com = new ComDisposer())
            {
                // Yields only the groups that FilterSet.IsFilterSet accepts, last group first.
                // Because this is an iterator, the ComDisposer is disposed when the caller's
                // foreach ends.
                foreach (var gpfGroup in com.Unwrap<IGPFGroup>(doc.Groups).Reverse())
                {
                    if (FilterSet.IsFilterSet(com, gpfGroup))
                    {
                        var filterSet = _container.Resolve<FilterSet>();
                        filterSet.LoadDocument(gpfGroup);
                        yield return filterSet;
                    }
                }
            }
        }

        private static void CheckVersion(IGPFDocument doc)
        {
            using (var com = new ComDisposer())
            {
                // A document without version metadata is accepted without a check.
                var metaData = com.Add<IGPFMetaDataString>(doc.MetaData[VersionMetaData]);
                if (metaData == null)
                {
                    return;
                }

                if (CurrentVersion < new Version(metaData.Text))
                {
                    throw new InvalidDataException();
                }
            }
        }

        public void Save()
        {
            lock (_documentLock)
            {
                EnsureDocumentLoaded();
                using (var com = new ComDisposer())
                {
                    // After EnsureDocumentLoaded, _gpfDocument is normally set already.
                    var doc = _gpfDocument ?? CreateDocument(true);
                    if (doc == null)
                    {
                        System.Diagnostics.Trace.WriteLine("Scope.Save: Could not create document");
                        return;
                    }

                    doc.Namespace = "Obrotro.Policy.Templates";
                    doc.EnsureMetaData(com, VersionMetaData, CurrentVersion.ToString());
                    // Saves from last to first, passing Count - i. With 3 sets, indices 0, 1 and 2
                    // receive 3, 2 and 1, which mirrors the reverse order used when reading.
                    for (var i = FilterSets.Count - 1; i >= 0; i--)
                    {
                        FilterSets[i].SaveDocument(doc, FilterSets.Count - i);
                    }

                    // Groups whose decoded name matches no set (ignoring case) have their settings
                    // deleted and are then deleted. ToArray collects them first, so deletion does
                    // not happen while the query is still enumerating the groups.
                    var orphanedGroups = com.Unwrap<IGPFGroup>(doc.Groups).Where(g => !FilterSets.Any(
                        fs => g.DecodeName().Equals(fs.Name, StringComparison.OrdinalIgnoreCase)));
                    foreach (IGPFGroup group in orphanedGroups.ToArray())
                    {
                        foreach (var setting in com.Unwrap<IGPFSetting>(group.Settings))
                        {
                            setting.Delete();
                        }

                        group.Delete();
                    }

                    try
                    {
                        bool validationSuccessful;
                        lock (_container.Resolve<IGPF>())
                        {
                            // The document is saved even when validation fails; the exception is
                            // raised only after saving.
                            validationSuccessful = com.Add(doc.Validate()).Dump("Save::Validate");
                            _location.Save(doc);
                            if (!validationSuccessful)
                            {
                                throw new InvalidOperationException("Validation failed");
                            }
                        }
                    }
                    catch (DBConcurrencyException ex)
                    {
                        // Rewrapped with a localized message, keeping the original exception as
                        // the inner exception.
                        throw new DBConcurrencyException(f.ErrorPolicyChanged, ex);
                    }
                }
            }
        }

        private static Func<long> CreateSaveFunction(Action save)
        {
            // With no action, the function does nothing and returns 0.
            if (save == null) return () => { return 0L; };
            return () => { save(); return 0L; };
        }

        private void EnsureUnfiltered()
        {
            // Checks IsUnfiltered rather than the name. When none is found, it adds one enabled
            // set named "Unfiltered".
            if (FilterSets.Any(fs => fs.IsUnfiltered))
            {
                return;
            }

            var fset = _container.Resolve<FilterSet>();
            fset.Name = "Unfiltered";
            fset.Enabled = true;
            WritableFilterSets.Add(fset);
        }
    }
}
