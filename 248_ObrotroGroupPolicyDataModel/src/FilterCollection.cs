using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ScriptingLib;
using Obrotro.GroupPolicy.DataModel.ContainerData;
using Obrotro.GroupPolicy.DataModel.Resources;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Microsoft.Practices.Unity;


namespace Obrotro.GroupPolicy.DataModel
{
    /// <summary>
    /// Holds the filter nodes of one policy. Nodes are matched across copies by Id, and to stored
    /// metadata by MetadataName.
    /// </summary>
    public class FilterCollection : TransactionalCollection<FilterNode>
    {
        private readonly IUnityContainer _container;

        internal FilterCollection(IUnityContainer container)
        {
            _container = container;
        }

        public IEnumerable<FilterAttribute> AvailableFilters
        {
            get
            {
                // Only filter types declared for the current phase are offered.
                var phase = _container.Resolve<Phase>();

                var types = _container.Resolve<FilterTypes>();

                return types.Values.Where(fa => fa.Phases.Contains(phase));
            }
        }

        /// <summary>
        /// Add a new filter; for casual use (e.g., PowerShell)
        /// </summary>
        public FilterNode Add(string name, string type, object value)
        {
            // A read-only template rejects additions before any node is built, so a refused call
            // leaves the collection unchanged.
            var template = _container.Resolve<FilterSetBase>() as Template;
            if (template != null && template.ReadOnly)
                throw new InvalidOperationException(Strings.ModifyReadOnlyTemplate(template.Name));

            var node = _container.Resolve<FilterNode>();
            // CreateFilter assigns Filter, and that setter runs the duplicate-name check and
            // Validate before the node joins the collection.
            node.CreateFilter(name, type, value);

            var  attr = node.Attribute;
            // A singleton type may appear only once per collection, matched by attribute name
            // regardless of the filter's own name.
            if (attr.IsSingletonFilter)
            {
                if (this.Any(f => f.Attribute.Name == attr.Name))
                {
                    throw new InvalidOperationException(Strings.ErrorMultipleSingletonFilters(attr.Name));
                }
            }
            // Add + validate; results in the node being in a path-to-success state
            Add(node);
            return node;
        }

        /// <summary>
        /// Add a new filter; for casual use (e.g., PowerShell)
        /// </summary>
        public FilterNode Add(IFilter filter)
        {
            var template = _container.Resolve<FilterSetBase>() as Template;
            if (template != null && template.ReadOnly)
                throw new InvalidOperationException(Strings.ModifyReadOnlyTemplate(template.Name));

            // The attribute is looked up from the filter's runtime type, so the singleton check
            // runs before any node exists.
            var attr = GetAttribute(filter);
            if (attr.IsSingletonFilter)
            {
                if (this.Any(f => f.Attribute.Name == attr.Name))
                {
                    throw new InvalidOperationException(Strings.ErrorMultipleSingletonFilters(attr.Name));
                }
            }

            var node = _container.Resolve<FilterNode>();
            // The setter validates the name and content and throws before the node is added if
            // either fails.
            node.Filter = filter;
            
            // Add + validate; results in the node being in a path-to-success state
            Add(node);
            return node;
        }


        /// <summary>
        /// Obtain attribute data on provided filter object
        /// </summary>
        public FilterAttribute GetAttribute(IFilter filter)
        {
            // The indexer is keyed by the concrete filter type, so a subclass needs its own
            // registration.
            return _container.Resolve<FilterTypes>()[filter.GetType()];
        }


        /// <summary>
        /// The incoming collection is the reference. Nodes are paired by Id, and nodes without a
        /// partner are removed before new ones are added.
        /// </summary>
        internal void CopyFrom(FilterCollection rhs)
        {
            // Pair up filters of this collection with filters from incoming collection
            var pairings =
                (from other in rhs
                 join mine in this on other.Id equals mine.Id into joined
                 select new { other, mine = joined.FirstOrDefault() }).ToArray();

            // Any of my filters that aren't INCLUDED in the incoming filters are trash
            var purge = (from p in pairings where p.mine != null select p.mine).ToArray();
            var trash = this.Except(purge).ToArray();

            foreach (var node in trash)
            {
                Remove(node);
            }

            // Otherwise, create new if required, and in either case, copy.
            foreach (var p in pairings)
            {
                if (p.mine != null)
                {
                    // An existing node keeps its identity and only takes the content of the
                    // incoming node.
                    p.mine.CopyFrom(p.other);
                }
                else
                {
                    var node = _container.Resolve<FilterNode>();
                    node.CopyFrom(p.other);
                    Add(node);
                }
            }
        }


        /// <summary>
        /// Load in the collection given a GPO filter metadatum.
        /// </summary>
        internal void LoadDocument(IEnumerable<IGPFMetaDataString> metaData)
        {
            // Disposes the COM wrappers created while reading the metadata.
            using (new ComDisposer())
            {
                // semi-outer join
                var pairings =
                    from filter in this
                    join meta in
                        from m in metaData
                        where !string.IsNullOrEmpty(m.Text)
                        select m
                     on filter.MetadataName equals meta.Name into matched
                    select new { filter, meta = matched.SingleOrDefault() };


                // Any filter nodes that don't have metadata get the can
                // - Also load in matches
                foreach (var p in pairings.ToArray())
                {
                    // Metadata with empty text is left out of the join, so a filter whose only
                    // match has empty text is removed as well. SingleOrDefault throws if two
                    // non-empty entries share a name.
                    if (p.meta == null)
                    {
                        Remove(p.filter);
                    }
                    else
                    {
                        p.filter.LoadDocument(p.meta);
                    }
                }

                // Any remaining metadata will go into a new filter (probably)
                var unmatched = from meta in metaData.Except(from p in pairings select p.meta)
                                where !string.IsNullOrEmpty(FilterNode.GetFilterType(meta))
                                select meta;

                // Only entries named with the "Filter:" prefix become new nodes. Other metadata on
                // the group is ignored.
                foreach (var meta in unmatched)
                {
                    var node = _container.Resolve<FilterNode>();
                    node.LoadDocument(meta);
                    Add(node);
                }
            }
        }

        private void CheckForDuplicateNames(object s, EventArgs e)
        {
            var duplicates =
                from g in this.GroupBy(f => f.Filter.Name, StringComparer.OrdinalIgnoreCase)
                where g.Count() > 1
                select g.First().Filter.Name;

            if (duplicates.Any())
            {
                throw new InvalidOperationException(Strings.DuplicateName(duplicates.First()));
            }
        }


        /// <summary>
        /// Only entries with the "Filter:" prefix are touched, so other metadata on the group is
        /// preserved.
        /// </summary>
        internal void SaveMetaData(IGPFGroup gpfGroup)
        {
            using (var com = new ComDisposer())
            {
                // Only metadata we know and love, please
                var myMetadata = from meta in com.Unwrap<IGPFMetaDataString>(gpfGroup.MetaData)
                                 where FilterNode.GetFilterType(meta) != null
                                 select meta;

                // Full outer join
                var pairings =
                    (from meta in myMetadata
                     join node in this on meta.Name equals node.MetadataName into matched
                     select new { meta, node = matched.SingleOrDefault() }).ToArray();


                // If the node doesn't exist, it gets the can.
                foreach (var p in pairings)
                {
                    // A stored entry with no matching node is deleted. A matched entry is
                    // rewritten with the node's current encoded content.
                    if (p.node == null)
                        p.meta.Delete();
                    else
                        gpfGroup.EnsureMetaData(com, p.meta.Name, p.node.MetadataText);
                }


                // If metadata doesn't exist, we create it.
                var extra = this.Except(from p in pairings select p.node);
                // Nodes that have no stored entry yet get one under their MetadataName.
                foreach (var n in extra)
                {
                    gpfGroup.EnsureMetaData(com, n.MetadataName, n.MetadataText);
                }
            }
        }

        /// <summary>
        /// Save Filters to the PO subtree - this could be one or multiple POs, and this will set up intervening
        /// containers
        /// </summary>
        internal IGPFGroup SaveFilters(ComDisposer com, IGPFGroup top)
        {
            // Create filter tree
            var nodes = from f in this.Distinct() where f.Filter.Enabled
                        select new { f, mode = f.Filter.Mode == Mode.Allow };

            // Allow filters are grouped per attribute name, and all deny filters share one group.
            // For example, two allow types plus any deny filters give three groups.
            var groups = from a in nodes
                         group a.f by new { a.mode, name = a.mode ? a.f.Attribute.Name : null};

            var byKind = groups.ToArray();

            // Disabled filters are skipped, so a set with none enabled leaves the tree untouched.
            if (!byKind.Any())
            {
                // No filters -> no-op
                return top;
            }

            // Come up with name priming - will be appended to N for each additional container created.
            var baseName = top.DecodeName();

            // The first group is written into top itself. Each later group is created under the
            // previous one, numbered by i, so three groups give top plus containers for i=1 and
            // i=2.
            IGPFGroup previous = null;
            var current = top;

            // Establish each container, if needed.
            // For first one, we're already running, so we save it, but don't create it
            for (var i=0; i< byKind.Length; ++i)
            {
                if (current == null)
                {
                    current = previous.EnsureGroup(com, baseName, i);
                }
                SaveGroup(byKind[i].Key.mode, current, byKind[i]);
                previous = current;
                current = null;
            }

            // Returns the innermost container so that callers can nest further content beneath it.
            return previous;
        }

        
        private static void SaveGroup(bool allowed, IGPFGroup group, IEnumerable<FilterNode> nodes)
        {
            using (var com = new ComDisposer())
            {
                // Gotta kill 'em all.
                var cond = com.Add(group.Filter);
                // Any existing condition is deleted first, so saving again replaces the filters
                // instead of adding to them.
                if (cond != null) cond.Delete();

                // OR statements for Allow, AND for Deny
                cond = com.Add(group.CreateFilter());

                // Allow filters are joined with "or", so any one of them may match. Deny filters
                // are joined with "and", so every one of them must pass.
                if (allowed)
                {
                    cond.LogicalType = "or";
                    cond.ReportingStartingValue = "#(Model: AllowPrefix) ";
                }
                else
                {
                    cond.LogicalType = "and";
                    cond.ReportingStartingValue = "#(Model: DenyPrefix) ";
                }

                // Now save individual filters
                foreach (var node in nodes)
                {
                    var element = com.Add(cond.CreateElement(string.Empty));
                    node.Save(element);
                    // The validation result is only dumped for diagnostics. It does not stop the
                    // save.
                    com.Add(element.Validate()).Dump("FilterCollection.SaveGroup");
                }
            }
        }
    }

    /// <summary>
    /// A description of how a filter looks, what kind of filter it is, etc.
    /// </summary>
    public class FilterNode
    {
        private const string FilterMetadata = "Filter:";


        readonly IUnityContainer _container;
        FilterAttribute _attribute;
        IFilter _filter;
        FilterNode _baseNode;

        // sequential ids.  Serious caveats
        static int s_nextId;

        /// <summary>
        /// Ids come from a static counter. Edit copies take the original's Id through CopyFrom,
        /// which is how they are paired again later.
        /// </summary>
        internal FilterNode(IUnityContainer container)
        {
            _container = container;
            Id = s_nextId++;
        }

        /// <summary>
        /// Configuration of the filter itself.
        /// </summary>
        public IFilter Filter
        {
            get { return _filter; }
            set
            {
                // Validation runs before assignment, so a rejected filter leaves the previous one
                // in place.
                ValidateUniqueName(value.Name);
                value.Validate();
                _filter = value;
                // The cached attribute is dropped because the new filter may be of another type.
                _attribute = null;   // invalidate; will re-resolve lazily.
            }
        }

        public string LocalizedMode
        {
            get
            {
                if (_filter.Mode == Mode.Allow)
                    return Strings.Allow;
                return Strings.Deny;
            }
        }

        /// <summary>
        /// Describes the kind of filter this is.  Note: there is potentially
        /// a many-to-one relationship between filters and attributes.
        /// </summary>
        public FilterAttribute Attribute
        {
            get
            {
                if (_attribute == null)
                {
                    var f = _container.Resolve<FilterTypes>();
                    _attribute = f[Filter.GetType()];
                }
                return _attribute;
            }
        }


        /// <summary>
        /// Type of window to be used for view mode
        /// </summary>
        public Type ViewControlType { get { return Attribute.ViewControl; } }
        /// <summary>
        /// Type of window to be used for edit mode
        /// </summary>
        public Type EditControlType { get { return Attribute.EditControl; } }

        /// <summary>
        /// Make a transactionalized copy of this node
        /// </summary>
        public FilterNode BeginEdit()
        {
            var template = _container.Resolve<FilterSetBase>() as Template;
            if (template != null && template.ReadOnly)
                throw new InvalidOperationException(Strings.ModifyReadOnlyTemplate(template.Name));

            // The copy records its base node. This keeps the original out of the duplicate-name
            // check and gives Commit a target.
            var node = _container.Resolve<FilterNode>();
            node.CopyFrom(this);
            node._baseNode = this;
            return node;
        }
        
        public void Commit()
        {
            // Commit is valid only on a copy made by BeginEdit.
            if (_baseNode == null)
                throw new InvalidOperationException();

            // Validate first
            ValidateUniqueName(Filter.Name);
            Filter.Validate();

            // The rest of this is non revocable

            _baseNode.CopyFrom(this);
        }


        // non-top-level api follows

        /// <summary>
        /// Id to help identify like-objects - in base or edit mode
        /// </summary>
        internal int Id { get; private set; }
        
        /// <summary>
        /// Declare a filter in a node, overriding default.  Could be a new type or a new name
        /// </summary>
        internal void CreateFilter(string name, string type, object value)
        {
            // In order to drive filters, we use Construction Injection, Pass##3
            // ..and we add an instance to the tree (IFilter) to represent us
            // This handles all the polymorphic programming for us.
            try
            {
                // The value is registered in a child container so that it can satisfy the filter's
                // constructor without leaking into the shared container.
                var local = ContainerExtensions.CreateChildContainer2(_container);
                if (value != null) local.RegisterInstance(value.GetType(), value);
                // Filter types are registered under upper-case names, so the type argument is not
                // case-sensitive.
                var filter = local.Resolve<IFilter>(type.ToUpperInvariant());
                filter.Name = name;
                filter.Enabled = true;
                Filter = filter;
            }
            catch (ResolutionFailedException e)
            {
                Exception x = e;
                // Unity wrapping is peeled off so that callers see the filter's own exception. The
                // throw restarts that exception's stack trace.
                while (x is ResolutionFailedException)
                {
                    x = x.InnerException;
                }
                throw x;
            }
        }


        internal void CopyFrom(FilterNode other)
        {
            Id = other.Id;

            // A node being filled for the first time gets a clone. After that the content is
            // copied in place through serialization, so the filter object keeps its identity.
            if (_filter == null)
            {
                _filter = other.Filter.Clone();
            }
            else
            {
                _filter.Deserialize(other.Filter.Serialize());
            }
        }

        private void ValidateUniqueName(string name)
        {
            var collection = _container.Resolve<ReadOnlyFilterCollection>();

            // Throw in the base item if there is one - will be a no-op for our checks
            var dups =
                from node in collection
                where node != this
                where node != _baseNode
                where node.Filter.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase)
                select node;

            if (dups.Any())
            {
                throw new InvalidOperationException(Strings.DuplicateName(name));
            }
        }

        internal void LoadDocument(IGPFMetaDataString data)
        {
            // Ugly - but when parsing from the GPO, we may not have the right object - correct if necessary
            if (_filter == null)
            {
                // A node loaded from the policy has no filter yet, so one is built from the type
                // part of the metadata name.
                _filter = _container.Resolve<IFilter>(GetFilterType(data).ToUpperInvariant());
            }

            // Get the filter loaded
            Filter.Deserialize(Convert.FromBase64String(data.Text));
        }

        /// <summary>
        /// Gives names of the form "Filter:&lt;attribute&gt;:&lt;filter name&gt;". A filter name
        /// containing ':' still parses, because GetFilterType reads only the second segment.
        /// </summary>
        internal string MetadataName { get { return FilterMetadata + Attribute.Name + ":" + Filter.Name; }}
        internal string MetadataText { get { return Convert.ToBase64String(Filter.Serialize()); } }

        /// <summary>
        /// On save, push bits to the GP filter XML.
        /// </summary>
        internal void Save(IGPFFilterElement element)
        {
            // A disabled filter leaves the element unset. SaveFilters already skips disabled
            // filters.
            if (Filter.Enabled)
            {
                element.Description = Filter.DescriptionToken();
                element.Expression = Filter.Expression();
                element.ReportingDescriptionValue = Filter.ReportingDescriptionToken();
                element.ReportingTrueResultValue = FilterStringTable.TrueResultToken(Filter);
                element.ReportingFalseResultValue = FilterStringTable.FalseResultToken(Filter);
            }
        }

        internal static string GetFilterType(IGPFMetaDataString data)
        {
            if (!data.Name.StartsWith(FilterMetadata, StringComparison.OrdinalIgnoreCase))
                return null;
            // "Filter:Foo:Bar" yields "Foo". A bare "Filter:" yields an empty string, which
            // LoadDocument skips.
            return data.Name.Split(':')[1];
        }
    }
}
