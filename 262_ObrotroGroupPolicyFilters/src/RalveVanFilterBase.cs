using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading;
using Obrotro.GroupPolicy.Filters.Resources;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.GroupPolicy.Filters
{
    /// <summary>
    ///     Base for filters related to Obrotro RalveVan management. This uses the PowerShell management API to read info about
    ///     RalveVan resources.
    /// </summary>
    public abstract class RalveVanFilterBase : ValueBasedFilter
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="RalveVanFilterBase"/> class.
        /// </summary>
        /// <param name="propertyBag">A bag of properties about the object.</param>
        /// <param name="parameters">The parameters.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected RalveVanFilterBase(TransactionalPropertyBag propertyBag, RalveVanFilterParameters parameters)
            : this(propertyBag)
        {
            // An explicit Uuid wins. The name is looked up only when no FilterValue was passed.
            // Without a Uuid, a non-empty name is resolved through PowerShell, and it throws if
            // zero or several objects match.
            AdminAddress = parameters.AdminAddress;
            AdminVersion = parameters.AdminVersion;
            if (parameters.Uuid != Guid.Empty)
            {
                PropertyBag.Set("Uuid", parameters.Uuid);
                PropertyBag.Set("FilterValue", parameters.FilterValue ?? ConvertToName(parameters.Uuid));
            }
            else if (!string.IsNullOrEmpty(parameters.FilterValue))
            {
                PropertyBag.Set("Uuid", ConvertToUuid(parameters.FilterValue));
                PropertyBag.Set("FilterValue", parameters.FilterValue);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RalveVanFilterBase"/> class.
        /// </summary>
        /// <param name="propertyBag">A bag of properties about the object.</param>
        protected RalveVanFilterBase(TransactionalPropertyBag propertyBag)
            : base(propertyBag)
        {
        }

        /// <summary>
        /// Gets or sets the value of this filter
        /// </summary>
        public override string FilterValue
        {
            get
            {
                // The lock pairs with the background name fill in Deserialize, so a reader does
                // not see a half-finished update.
                lock (PropertyBag)
                {
                    return PropertyBag.Get<string>("FilterValue");
                }
            }

            set
            {
                lock (PropertyBag)
                {
                    // The name is resolved before anything is stored. A lookup failure throws and
                    // leaves both Uuid and FilterValue unchanged.
                    PropertyBag.Set("Uuid", ConvertToUuid(value));
                    PropertyBag.Set("FilterValue", value);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the UUID of the item that this filter refers to. This is different for each RalveVan object type
        /// </summary>
        public Guid Uuid
        {
            get { return PropertyBag.Get<Guid>("Uuid"); }
            set
            {
                PropertyBag.Set("Uuid", value);
                // Setting the Uuid always runs a synchronous PowerShell lookup of the name. If no
                // server answers, FilterValue becomes the text from UnknownUuidName.
                PropertyBag.Set("FilterValue", ConvertToName(value));
            }
        }

        /// <summary>
        /// Gets or sets the administrative address to access.
        /// </summary>
        public string AdminAddress
        {
            get
            {
                return PropertyBag.Get<string>("AdminAddress");
            }

            set
            {
                PropertyBag.Set("AdminAddress", value);
            }
        }

        /// <summary>
        /// Gets or sets the administrative version (corresponds to a PowerShell snap-in)
        /// This can be null to use the installed version.
        /// </summary>
        internal string AdminVersion
        {
            get
            {
                return this.PropertyBag.Get<string>("AdminVersion");
            }

            set
            {
                this.PropertyBag.Set("AdminVersion", value);
            }
        }

        /// <summary>
        /// Validates the filter data. Throws if the filter is invalid.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            if (Uuid == Guid.Empty)
            {
                throw new InvalidOperationException(Strings.InvalidUuid);
            }
        }

        /// <summary>
        /// Deserializes the filter from an array of bytes.
        /// </summary>
        /// <param name="contents">The bytes containing the serialized filter data.</param>
        public override void Deserialize(byte[] contents)
        {
            base.Deserialize(contents);
            // Only the Uuid is kept in storage, which is why the name is filled in afterwards. The
            // update happens on a pool thread, so FilterValue may still be empty just after this
            // returns.
            if (string.IsNullOrEmpty(FilterValue) && Uuid != Guid.Empty)
            {
                // NB: Asynchronous convert name to avoid blocking UI thread
                ThreadPool.QueueUserWorkItem(
                    state =>
                    {
                        lock (PropertyBag)
                        {
                            PropertyBag.Set("FilterValue", ConvertToName(Uuid));
                        }
                    });
            }
        }

        /// <summary>
        /// Gets a collection of names of properties that make up this filter.
        /// </summary>
        /// <value>A collection of names of properties that make up this filter.</value>
        protected override IEnumerable<string> DataProperties
        {
            // FilterValue is left out, so the name is never persisted and is always looked up
            // again from the Uuid.
            get { return new[] { "Uuid", "AdminAddress", "AdminVersion" }; }
        }

        /// <summary>
        /// Returns a value indicating whether this matches the specified search criteria.
        /// </summary>
        /// <param name="search">Search criteria.</param>
        /// <returns>Whether this matches the search criteria</returns>
        public override bool Matches(string search)
        {
            return FilterValue.Contains(search);
        }

        /// <summary>
        /// Returns a value indicating whether this filter overlaps the other specified filter.
        /// </summary>
        /// <param name="other">The other filter.</param>
        /// <returns>Whether this filter overlaps the other specified filter.</returns>
        public override bool Overlaps(IFilter other)
        {
            // Can't compare names, because of the substring matching functionality.
            RalveVanFilterBase o = other as RalveVanFilterBase;
            if (o == null)
            {
                return false;
            }

            return Uuid == o.Uuid;
        }

        /// <summary>
        ///     Gets the list of RalveVan Admin versions installed on the client machine.
        /// </summary>
        /// <value>The list of RalveVan Admin versions.</value>
        internal static IEnumerable<string> InstalledVersions
        {
            get
            {
                lock (_pipelineLock)
                {
                    if (_installedVersions == null)
                    {
                        // Any cached runspace will do, because the query lists every registered
                        // snap-in. The temporary runspace opened here is not added to the cache.
                        Runspace runspace = _runspaces.Values.FirstOrDefault();
                        if (runspace == null)
                        {
                            runspace = RunspaceFactory.CreateRunspace();
                            runspace.Open();
                        }

                        // List the registered broker SDK snap-ins.
                        Pipeline pipeline = runspace.CreatePipeline();
                        Command version = new Command("Get-PSSnapin");
                        version.Parameters.Add(new CommandParameter("Registered"));
                        version.Parameters.Add(new CommandParameter("Name", SnapinPrefix + "*"));
                        pipeline.Commands.Add(version);

                        Collection<PSObject> result = pipeline.Invoke();
                        // The result is computed once for each process and cached, so snap-ins
                        // installed later are not seen. For example, a snap-in named with the
                        // prefix followed by "2" gives the version "2".
                        _installedVersions = result.Select(s => s.Properties["Name"].Value.ToString().Substring(SnapinPrefix.Length)).ToArray();
                    }

                    return _installedVersions;
                }
            }
        }

        #region Name/UUID Conversion Methods

        /// <summary>
        /// Gets the name of the RalveVan object with the provided UUID
        /// </summary>
        /// <param name="uuid">The uuid.</param>
        /// <returns>The name of the object</returns>
        private string ConvertToName(Guid uuid)
        {
            IEnumerable<string> versionsToTry = InstalledVersions;
            // A requested AdminVersion comes first only if it is installed. Otherwise every
            // installed version is tried in the order they are listed.
            if (!string.IsNullOrEmpty(AdminVersion) && InstalledVersions.Contains(AdminVersion, StringComparer.OrdinalIgnoreCase))
            {
                // If we have a specific version and it's installed this will be the first to attempt
                versionsToTry = Enumerable.Concat(new[] { AdminVersion }, InstalledVersions).Distinct(StringComparer.OrdinalIgnoreCase);
            }

            // The configured address comes first, then the default broker (null, passed as an
            // empty string). Distinct removes the repeat when AdminAddress is already null.
            IEnumerable<string> serversToTry = new[] { AdminAddress, null }.Distinct(StringComparer.OrdinalIgnoreCase);
            IEnumerable<string> names =
                serversToTry.SelectMany(
                    server => versionsToTry,
                    (server, version) => ConvertToNameAtAdminAddress(uuid, server, version));

            // These results will be empty if they blocked because we're not authorized or if
            // the snap-in is missing.
            return names.FirstOrDefault(s => !string.IsNullOrEmpty(s)) ?? UnknownUuidName(uuid);
        }

        /// <summary>
        ///     Returns a string that identifies an object which has been deleted/removed or can no longer found.
        /// </summary>
        /// <param name="uuid">The uuid.</param>
        /// <returns>A string representing the deleted object.</returns>
        protected abstract string UnknownUuidName(Guid uuid);

        /// <summary>
        ///     Converts the UUID to a name at the administrative address.
        /// </summary>
        /// <param name="uuid">The UUID of the object to look up.</param>
        /// <param name="address">The administrative address.</param>
        /// <param name="version">The admin version.</param>
        /// <returns>The name of the object or null.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private string ConvertToNameAtAdminAddress(Guid uuid, string address, string version)
        {
            address = address ?? string.Empty;
            // An address that once failed with a missing endpoint or a timeout is skipped for the
            // rest of the process. Keys are upper-cased so the check ignores case.
            if (_knownInvalidServers.Contains(address.ToUpperInvariant()))
            {
                return null;
            }

            try
            {
                lock (_pipelineLock)
                {
                    Pipeline pipeline = CreatePipeline(version);
                    Command command = new Command(CmdletName);
                    command.Parameters.Add(new CommandParameter("UUID", uuid));
                    command.Parameters.Add(new CommandParameter("AdminAddress", address));
                    pipeline.Commands.Add(command);

                    Collection<PSObject> result = pipeline.Invoke();
                    // Anything other than exactly one result counts as not found, and the caller
                    // moves on to the next pair.
                    return result.Count == 1 ? (string)result[0].Properties[CmdletNameParameter].Value : null;
                }
            }
            catch (CmdletInvocationException e)
            {
                // It is expected that some of the server/version pairs won't resolve because
                // we don't know which the user intended and because there might not be other
                // snapins installed. The return results here indicate expected failure
                System.Diagnostics.Trace.WriteLine(e);
                var cmdletException = e.InnerException as InvalidOperationException;
                if (cmdletException != null)
                {
                    var communicationException = cmdletException.InnerException as System.ServiceModel.CommunicationException;
                    if (communicationException != null)
                    {
                        // Only an unreachable endpoint or a timeout marks the address as invalid.
                        // Authorization errors and other failures are retried on the next lookup.
                        if (communicationException.InnerException is System.ServiceModel.EndpointNotFoundException
                            || communicationException.InnerException is TimeoutException)
                        {
                            _knownInvalidServers.Add(address.ToUpperInvariant());
                            return null;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e);
            }

            return null;
        }

        /// <summary>
        ///     Converts the name to a UUID. Returns the first one in any order.
        /// </summary>
        /// <param name="name">The name of the object.</param>
        /// <returns>The associated UUID.</returns>
        private Guid ConvertToUuid(string name)
        {
            lock (_pipelineLock)
            {
                // Unlike ConvertToName, this uses only the configured version and address, with no
                // fallback. A null AdminVersion needs exactly one snap-in installed.
                Pipeline pipeline = CreatePipeline(AdminVersion);
                Command command = new Command(CmdletName);
                command.Parameters.Add(new CommandParameter(CmdletNameParameter, name));
                command.Parameters.Add(new CommandParameter("AdminAddress", AdminAddress ?? string.Empty));
                pipeline.Commands.Add(command);

                Collection<PSObject> result = pipeline.Invoke();
                if (result.Count == 0)
                {
                    throw new InvalidOperationException(Strings.NoItemFound(name));
                }

                if (result.Count > 1)
                {
                    throw new InvalidOperationException(Strings.AmbiguousMatch(name));
                }

                return (Guid)result[0].Properties["UUID"].Value;
            }
        }

        /// <summary>
        ///     Gets the name of the cmdlet to lookup the type of object in question.
        /// </summary>
        /// <value>The name of cmdlet to convert between name and UUID.</value>
        protected abstract string CmdletName { get; }

        /// <summary>
        ///     Gets the name of the cmdlet naming parameter.
        /// </summary>
        /// <value>The name of cmdlet naming parameter to convert between name and UUID.</value>
        protected abstract string CmdletNameParameter { get; }

        /// <summary>
        /// Returns a fully prepared and opened PowerShell pipeline. This also manages a cache
        /// of runspaces for each version, so it may be pre-populated.
        /// </summary>
        /// <param name="version">version of the snap-in to use</param>
        /// <returns>A fully open pipeline ready to be configured</returns>
        protected static Pipeline CreatePipeline(string version)
        {
            Runspace runspace;
            // Runspaces are keyed by version. The empty-string key stands for the single installed
            // version. Callers hold _pipelineLock, because the dictionary and the runspaces are
            // not thread-safe.
            if (_runspaces.TryGetValue(version ?? string.Empty, out runspace))
            {
                return runspace.CreatePipeline();
            }

            runspace = RunspaceFactory.CreateRunspace();
            runspace.Open();

            if (version == null)
            {
                // Use the installed version. Exactly one snap-in must be installed, otherwise a
                // specific version is required.
                IEnumerable<string> versions = InstalledVersions;

                if (!versions.Any())
                {
                    InvalidOperationException exception = new InvalidOperationException(Strings.NoRalveVanSnapin);
                    exception.Data["NoBroker"] = true;
                    throw exception;
                }
                else if (versions.Skip(1).Any())
                {
                    InvalidOperationException exception = new InvalidOperationException(Strings.NeedRalveVanSnapin);
                    exception.Data["NoBroker"] = true;
                    throw exception;
                }

                version = versions.First();
                // The empty key is cached before the snap-in is added, and dropped again if
                // Add-PSSnapin fails.
                _runspaces[string.Empty] = runspace;
            }

            Pipeline pipeline = runspace.CreatePipeline();
            Command command = new Command("Add-PSSnapin");
            command.Parameters.Add(new CommandParameter("Name", SnapinPrefix + version));
            pipeline.Commands.Add(command);
            pipeline.Invoke();

            // Add-PSSnapin reports a missing snap-in as a pipeline error, not an exception, so the
            // error stream has to be checked.
            if (pipeline.Error.Count != 0)
            {
                Runspace cached;
                if (_runspaces.TryGetValue(string.Empty, out cached) && cached == runspace)
                {
                    _runspaces.Remove(string.Empty);
                }
                throw new InvalidOperationException(pipeline.Error.Read().ToString());
            }

            _runspaces[version] = runspace;
            return runspace.CreatePipeline();
        }

        /// <summary>
        /// Reads all objects of a specific type from the specified admin address and admin version.
        /// </summary>
        /// <param name="address">The administrative address.</param>
        /// <param name="version">The administrative version.</param>
        /// <param name="cmdlet">The cmdlet to enumerate the objects</param>
        /// <param name="nameParameter">The name of the parameter that has a name value</param>
        /// <returns>The map of objects with UUID and names.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected static IDictionary<Guid, string> ReadAllObjects(string address, string version, string cmdlet, string nameParameter)
        {
            lock (_pipelineLock)
            {
                Pipeline pipeline = CreatePipeline(version);
                Command command = new Command(cmdlet);
                // int.MaxValue takes away the cmdlet's default cap on records, so every object is
                // returned. A repeated UUID would make ToDictionary throw.
                command.Parameters.Add(new CommandParameter("MaxRecordCount", int.MaxValue));
                command.Parameters.Add(new CommandParameter("AdminAddress", address ?? string.Empty));
                pipeline.Commands.Add(command);

                Collection<PSObject> result = pipeline.Invoke();
                return result.ToDictionary(pso => (Guid)pso.Properties["UUID"].Value, pso => (string)pso.Properties[nameParameter].Value);
            }
        }
        #endregion

        // NB: We want to re-use runspaces for two reasons.
        // 1) Creating runspaces is fairly expensive operation (several seconds)
        // 2) The XD SDK caches XD connections on a per-runspace basis. So we can't blow away the runspace each time or we'll lose all the caches
        // However, we can't have multiple threads work with the same runspace or we get an exception
        // "Run the method or property on the same thread on which the Runspace is running",
        // So we key off the version of the XD SDK since only one thread should be using any given runspace at a time.
        // It may or may not be an issue to leave a dangling runspace or two; it probably doesn't hold many resources once the SDK connection is closed.
        private static readonly Dictionary<string, Runspace> _runspaces = new Dictionary<string, Runspace>();

        /// <summary>
        /// Stores all admin addresses we determined are invalid names to avoid lengthy timeouts
        /// </summary>
        private static readonly List<string> _knownInvalidServers = new List<string>();

        /// <summary>
        /// Stores the list of installed snap-ins
        /// </summary>
        private static IEnumerable<string> _installedVersions;

        /// <summary>
        /// Used to lock the shared pipeline so that it is single-threaded
        /// </summary>
        private static readonly object _pipelineLock = new object();

        /// <summary>
        /// The commonly prefix for all RalveVan SDKs
        /// </summary>
        private const string SnapinPrefix = "Obrotro.Broker.Admin.V";
    }
}
