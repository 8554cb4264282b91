namespace Obrotro.GroupPolicy.DataModel.ResultantSetOfPolicy
{
    using System;
    using System.Collections.Generic;
    using System.DirectoryServices.AccountManagement;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using ScriptingLib;
    using Utilities;
    using ObrotroRSoPComponentFactoryClass = ObrotroRsopInteropLib.ObrotroRSoPComponentFactoryClass;
    using RsopInteropHelperClass = ObrotroRsopInteropLib.RsopInteropHelperClass;

    /// <summary>
    /// Provides access to RSoP (Resultant set of policy) functionality.
    /// </summary>
    public static class RsopEngine
    {
        /// <summary>
        /// Name of the current user variable.
        /// </summary>
        public const string RSOPUSER = "RSoP_User";

        /// <summary>
        /// Name of the users security group list variable.
        /// </summary>
        public const string RSOPSECURITYGROUPS = "RSoP_SecurityGroups";

        /// <summary>
        /// Performs an RSoP in planning mode by using client side extension information.
        /// </summary>
        /// <param name="computerPrivateGpos">Private GPO streams for computer policies.</param>
        /// <param name="userPrivateGpos">Private GPO streams for user policies.</param>
        /// <param name="context">RSoP planning mode context information.</param>
        /// <param name="format">Format to return the report in.</param> 
        /// <param name="filterEvidence">Optional filter evaluation parameters from the Interop library.</param>
        /// <param name="modelingComputerResult">Returns computer RSoP results.</param>
        /// <param name="modelingUserResult">Returns user RSoP results.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "5#")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "6#")]
        public static void GetPlanningModeRsop(
            IEnumerable<RsopStreamEntry> computerPrivateGpos,
            IEnumerable<RsopStreamEntry> userPrivateGpos,
            RsopContext context,
            RsopFormat format,
            IDictionary<string, object> filterEvidence,
            out string modelingComputerResult,
            out string modelingUserResult)
        {
            // The disposer owns every COM object added to it and releases them when the block
            // ends, so the factory stays alive for both section calculations below.
            using (var disposer = new ComDisposer())
            {
                var componentFactory = disposer.Add<ObrotroRSoPComponentFactoryClass>(new ObrotroRSoPComponentFactoryClass());

                // Null evidence is allowed and simply adds nothing; any caller-supplied keys are
                // registered before the per-section code adds its own user and group entries.
                if (filterEvidence != null)
                {
                    foreach (var item in filterEvidence)
                    {
                        componentFactory.AddFilterEvidence(item.Key, item.Value);
                    }
                }

                // Stays null when the domain is unreachable or session creation fails, which makes
                // each section fall back to private GPOs with local machine evidence.
                string baseNameSpace = null;

                // A failed planning session (including the nonzero-result COMException thrown by
                // CreatePlanningRsop) is swallowed so the report can still be built from private
                // GPOs alone.
                try
                {
                    if ((context.DomainControllerName != null) && context.CanAccessDomain)
                    {
                        using (var planningClass = GetPlanningManagementClass(context.DomainControllerName))
                        {
                            baseNameSpace = CreatePlanningRsop(planningClass, context);
                        }
                    }
                }
                catch (COMException)
                {
                }

                // Both sections share one factory, so evidence added while computing the computer
                // section is still present when the user section is computed.
                modelingComputerResult = CalculateRsopString(computerPrivateGpos, context, format, RsopSection.Computer, baseNameSpace, componentFactory);
                modelingUserResult = CalculateRsopString(userPrivateGpos, context, format, RsopSection.User, baseNameSpace, componentFactory);
            }
        }

        /// <summary>
        /// Runs a rsop operation to return the GPO settings from a stream.  This will combine options from a domain if they are specified.
        /// </summary>
        /// <param name="privateGpos">Private Gpos to include in the RSoP calculation.</param>
        /// <param name="context">RSoP planning mode context information.</param>
        /// <param name="format">Format to return the report in.</param> 
        /// <param name="section">the RSoP section (user or computer).</param>
        /// <param name="baseNameSpace">namespace to load model filters from.</param>
        /// <param name="componentFactory">interop layer for filters.</param>
        /// <returns>String representing the channel that holds the XML document.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static string CalculateRsopString(IEnumerable<RsopStreamEntry> privateGpos, RsopContext context, RsopFormat format, RsopSection section, string baseNameSpace, ObrotroRSoPComponentFactoryClass componentFactory)
        {
            using (var disposer = new ComDisposer())
            {
                // Starts empty so the "nothing to report" check below works when no domain files
                // are gathered.
                IEnumerable<Pair<string, string>> gpoFilenames = new List<Pair<string, string>>();

                if (!string.IsNullOrEmpty(baseNameSpace) && !(context.DomainControllerName == null) && context.CanAccessDomain)
                {
                    gpoFilenames = GetDomainGpoFilenames(section, context, baseNameSpace, componentFactory);
                }
                else
                {
                    try
                    {
                        // Without domain access the filter evidence is taken from the local
                        // machine: the user's SID and the SIDs of its authorization groups.
                        componentFactory.AddFilterEvidence(RSOPUSER, context.UserIdentity.Translate(typeof(SecurityIdentifier)).Value);

                        var ctx = new PrincipalContext(ContextType.Machine);
                        var user = UserPrincipal.FindByIdentity(ctx, context.UserIdentity.Value);

                        // FindByIdentity returns null for an unknown user; the resulting exception
                        // is swallowed along with any lookup failure, leaving evidence partly or
                        // wholly unset.
                        componentFactory.AddFilterEvidence(RSOPSECURITYGROUPS, user.GetAuthorizationGroups().Select(g => g.Sid.Value).ToArray());
                    }
                    catch (Exception)
                    {
                    }
                }

                // nothing to report
                if ((privateGpos == null || !privateGpos.Where(e => e.Stream.Length != 0).Any()) && !gpoFilenames.Any())
                {
                    // Returns null rather than an empty report when every private stream has zero
                    // length and no domain file was found.
                    return null;
                }

                var gpf = disposer.Add(new GPFClass());

                // The double cast through object converts between the two interop assemblies'
                // views of the same COM factory.
                gpf.ComponentFactory = (IGPFComponentFactory)(object)componentFactory;

                var flags = gpf.Constants;

                var engine = disposer.Add(gpf.CreatePolicyEngine());
                var documents = disposer.Add(engine.Documents);

                // Private GPOs are appended before domain GPOs, so they come first in the document
                // order handed to the merge.
                LoadPrivateGpos(gpf, privateGpos, section, flags, documents);

                // Then load the filesystem domain GPOs
                foreach (var file in gpoFilenames)
                {
                    using (var stream = new ComStream(File.OpenRead(file.First)))
                    {
                        var doc = disposer.Add(gpf.CreateDocument(section == RsopSection.Computer ? GPFDocumentTarget.gpfTargetIsComputer : GPFDocumentTarget.gpfTargetIsUser));
                        // The file path opens the stream while the GPO name from the link is
                        // passed as the document name.
                        disposer.Add(doc.Load(stream, file.Second, ((int)(section == RsopSection.Computer ? flags.DocumentTargetComputer : flags.DocumentTargetUser) | flags.DocumentFormatBinary | 96)));
                        documents.Append(doc);
                    }
                }

                disposer.Add(engine.MergePolicy(0));

                var result = disposer.Add(engine.ResultantSetOfPolicy);
                var reportDoc = disposer.Add(gpf.CreateReportingEngine());
                
                var report = disposer.Add(reportDoc.GenerateRsopReport((uint)(format == RsopFormat.Html ? flags.ReportTypeHtml : flags.ReportTypeGpmcXml), result));
                
                // The XML report type goes through the instance translator; the HTML report type
                // uses the HTML translator.
                if (format != RsopFormat.Html)
                {
                    var translator = new CGPReportTranslator();
                    return translator.TranslateRsopReport(report.Report);
                }

                return CGPReportTranslator.TranslateRsopHtmlReport(report.Report);
            }
        }

        /// <summary>
        /// Gets filenames for each GPO applied by links and filters.
        /// </summary>
        /// <param name="section">Whether to user user or computer policies.</param>
        /// <param name="context">Details of the RSoP planning mode request.</param>
        /// <param name="baseNameSpace">Namespace to load filter data from.</param>
        /// <param name="componentFactory">Interop layer that provides filter evaluation.</param>
        /// <returns>Enumerable list of filenames.</returns>
        private static IEnumerable<Pair<string, string>> GetDomainGpoFilenames(RsopSection section, RsopContext context, string baseNameSpace, ObrotroRSoPComponentFactoryClass componentFactory)
        {
            using (new ComDisposer())
            {
                // Keyed by linkOrder; Add throws if two enabled links report the same order value.
                var orderList = new Dictionary<uint, Pair<string, string>>();
                var domainNamespace = section == RsopSection.Computer ? "computer" : "user";

                // The provider's namespace is re-pointed at the domain controller and narrowed to
                // the computer or user sub-namespace, e.g. \\host\root\x becomes
                // \\dc\root\x\computer.
                domainNamespace = RsopNamespace.Append(RsopNamespace.ChangeServer(baseNameSpace, context.DomainControllerName), domainNamespace);

                var conOptions = new ConnectionOptions
                {
                    Impersonation = ImpersonationLevel.Impersonate,
                    Authentication = AuthenticationLevel.Packet,
                };

                var scope = new ManagementScope(domainNamespace, conOptions);

                var findGpo = new ObjectQuery("SELECT * from RSOP_GPLink WHERE enabled = true");

                var getOptions = new ObjectGetOptions();

                using (var searcher = new ManagementObjectSearcher(scope, findGpo))
                {
                    foreach (var link in searcher.Get())
                    {
                        // Where a GPO is blocked from applying beneath a certain OU.
                        if (!(bool)link.Properties["noOverride"].Value)
                        {
                            // Only links without noOverride are checked against a block on their
                            // scope of management; enforced links apply regardless of blocking.
                            var somPath = (string)link.Properties["SOM"].Value;
                            var wmiSom = new ManagementObject(domainNamespace, somPath, getOptions);

                            if ((bool)wmiSom.Properties["blocked"].Value)
                            {
                                // GPO isn't actually applied
                                continue;
                            }
                        }

                        // Link level enable/disable switch - in gpedit
                        if ((bool)link.Properties["enabled"].Value)
                        {
                            var gpoPath = (string)link.Properties["GPO"].Value;
                            var wmiGpo = new ManagementObject(domainNamespace, gpoPath, getOptions);

                            // If the GPO is GPO disabled ...
                            if ((bool)wmiGpo.Properties["enabled"].Value && (bool)wmiGpo.Properties["accessDenied"].Value == false)
                            {
                                // We know the gpo is applicable because it has passed
                                // all the filters.
                                var file = (string)wmiGpo.Properties["fileSystemPath"].Value;
                                file = Path.Combine(file, @"Obrotro\GroupPolicy\Policies.gpf");

                                if (File.Exists(file))
                                {
                                    orderList.Add((uint)link.Properties["linkOrder"].Value, new Pair<string, string>(file, wmiGpo.Properties["name"].Value as string));
                                }
                            }
                        }
                    }
                }

                // Session-level security groups are queried after the links and added as filter
                // evidence for later document evaluation.
                findGpo = new ObjectQuery("SELECT * from RSOP_Session");

                using (var searcher = new ManagementObjectSearcher(scope, findGpo))
                {
                    foreach (var obj in searcher.Get())
                    {
                        var evidence = obj.GetPropertyValue("SecurityGroups");

                        if (evidence != null)
                        {
                            componentFactory.AddFilterEvidence(RSOPSECURITYGROUPS, evidence);
                        }
                    }
                }

                // Sorting by linkOrder gives ascending application order regardless of query
                // return order.
                return orderList.OrderBy(entry => entry.Key).Select(entry => entry.Value);
            }
        }

        /// <summary>
        /// Loads GPOs private to session into the GPF object.
        /// </summary>
        /// <param name="gpf">Interop object for GPO storage.</param>
        /// <param name="privateGpos">Enumerator of Gpos to load.</param>
        /// <param name="section">Whether we are looking at user or computer policies.</param>
        /// <param name="gpfFlags">Constants interop object for calling generic functions.</param>
        /// <param name="documents">Current collection to load GPOs into.</param>
        private static void LoadPrivateGpos(IGPF gpf, IEnumerable<RsopStreamEntry> privateGpos, RsopSection section, IGPFConstants gpfFlags, IGPFDocumentCollection documents)
        {
            if (privateGpos == null)
            {
                return;
            }

            using (var disposer = new ComDisposer())
            {
                // Zero-length streams are skipped, matching the empty check in
                // CalculateRsopString.
                var nonEmptyGpoList = privateGpos.Where(s => s.Stream.Length > 0);

                foreach (var entry in nonEmptyGpoList)
                {
                    var document = disposer.Add(gpf.CreateDocument(section == RsopSection.Computer ? gpfFlags.DocumentTargetComputer : gpfFlags.DocumentTargetUser));
                    disposer.Add(document.Load(new ComStream(entry.Stream), "private", (int)(section == RsopSection.Computer ? gpfFlags.DocumentTargetComputer : gpfFlags.DocumentTargetUser) | (int)entry.DocumentType | 96));
                    documents.Append(document);
                }
            }
        }

        /// <summary>
        /// Does a planning session to get the base namespace.
        /// </summary>
        /// <param name="managementClass">RSoP management object.</param>
        /// <param name="context">Details of the RSoP planning mode request.</param>
        /// <returns>RSoP namespace string.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        private static string CreatePlanningRsop(ManagementClass managementClass, RsopContext context)
        {
            // Each context switch maps to one high bit of the session flags, e.g. NoGpoFilter plus
            // AssumeSlowLink gives 0xA0000000.
            var sessionFlags =
                (RsopCreateSessionFlags)(
                    (context.NoGpoFilter ? 0x80000000u : 0u) |
                    (context.NoCseInvoke ? 0x40000000u : 0u) |
                    (context.AssumeSlowLink ? 0x20000000u : 0u) |
                    (context.LoopbackMerge ? 0x10000000u : 0u) |
                    (context.LoopbackReplace ? 0x08000000u : 0u) |
                    (context.AssumeUserWqlFilterTrue ? 0x04000000u : 0u) |
                    (context.AssumeComputerWqlFilterTrue ? 0x02000000u : 0u));

            // Argument order must match the provider method signature; slots 10 and 11 receive the
            // namespace and the result code after the call.
            var parameters = new object[]
            {
                sessionFlags,
                context.ComputerIdentity == null ? null : context.ComputerIdentity.Translate(typeof(NTAccount)).Value,
                string.IsNullOrEmpty(context.ComputerSom) ? null : context.ComputerSom,
                context.ComputerSecurityGroups,
                context.ComputerGpoFilters,
                context.UserIdentity == null ? null : context.UserIdentity.Translate(typeof(NTAccount)).Value,
                string.IsNullOrEmpty(context.UserSom) ? null : context.UserSom,
                context.UserSecurityGroups,
                context.UserGpoFilters,
                context.Site,
                null, // baseMofUri OUT
                null, // result from call OUT
                null,
            };

            managementClass.InvokeMethod("RsopCreateSession", parameters);

            // Any nonzero result is raised as a COMException carrying that code as its HRESULT.
            var result = (uint)parameters[11];

            if (result != 0)
            {
                throw new COMException("Call to WMI RSoP provider method RSoPCreateSession failed", (int)result);
            }

            return (string)parameters[10];
        }

        /// <summary>
        /// Generates a report of a point in time result.
        /// </summary>
        /// <param name="format">Format to return the report in.</param>
        /// <param name="computerName">Computer name we are running logging mode RSoP against.</param>
        /// <param name="userIdentity">persona we are checking against for this RSoP operation.</param>
        /// <returns>Report as a string.</returns>
        public static string GetLoggingModeRsop(RsopFormat format, string computerName, IdentityReference userIdentity)
        {
            using (var disposer = new ComDisposer())
            {
                using (var managementClass = GetLoggingManagementClass(computerName))
                {
                    // Slot 2 receives the session namespace written back by the provider.
                    var parameters = new object[]
                    {
                        0, // flags
                        userIdentity.Translate(typeof(SecurityIdentifier)).Value, // SID passed in
                        null, // baseMofUri OUT
                        null,
                        null
                    };

                    managementClass.InvokeMethod("RsopCreateSession", parameters);

                    var baseSessionMof = (string)parameters[2];

                    // update machine name
                    baseSessionMof = RsopNamespace.ChangeServer(baseSessionMof, computerName);

                    // add computer/user to end of Namespace
                    baseSessionMof = RsopNamespace.Append(baseSessionMof, "Computer");

                    var gpf = disposer.Add(new GPFClass());
                    var flags = gpf.Constants;
                    var doc = disposer.Add(gpf.CreateRsopDocument());

                    var helper = disposer.Add(new RsopInteropHelperClass());
                    helper.LoadWmiStreamIntoDocument(baseSessionMof, (ObrotroRsopInteropLib.IGPFResultantSetOfPolicy)(object)doc);

                    var reportDoc = disposer.Add(gpf.CreateReportingEngine());
                    var report = disposer.Add(reportDoc.GenerateRsopReport((uint)(format == RsopFormat.Html ? flags.ReportTypeHtml : flags.ReportTypeGpmcXml), doc));
                    return report.Report;
                }
            }
        }

        /// <summary>
        /// Transforms a CGP logging database stream back into a report.
        /// </summary>
        /// <param name="stream">Binary logging file that GPF can read.</param>
        /// <param name="format">What format should the report be generated in.</param>
        /// <returns>String report in a proper format.</returns>
        public static string TransformLoggingReport(Stream stream, RsopFormat format)
        {
            using (var disposer = new ComDisposer())
            {
                var gpf = disposer.Add(new GPFClass());
                var flags = disposer.Add(gpf.Constants);
              
                // GPF interface for GPO data storage
                var doc = disposer.Add(gpf.CreateRsopDocument());
                var docStream = new ComStream(stream);
                doc.Load(docStream, null, flags.DocumentFormatBinary | 96);

                // GPF GMPC reporting interface
                var reportDoc = disposer.Add(gpf.CreateReportingEngine());
                // GpmcXml output goes through the instance translator; every other format uses the
                // HTML translator.
                var report = disposer.Add(reportDoc.GenerateRsopReport((uint)(format == RsopFormat.Xml ? flags.ReportTypeGpmcXml : flags.ReportTypeHtml), doc));
             
                if (format == RsopFormat.Xml)
                {
                    var translator = new CGPReportTranslator();
                    return translator.TranslateRsopReport(report.Report);
                }

                return CGPReportTranslator.TranslateRsopHtmlReport(report.Report);
            }
        }

        /// <summary>
        /// Gets a collection of users available to perform logging mode RSoP on.
        /// </summary>
        /// <param name="computerName">Name of computer to get users from.</param>
        /// <returns>Collection of users represented as security identifiers.</returns>
        public static IdentityReferenceCollection GetAvailableLoggingUsers(string computerName)
        {
            using (var managementClass = GetLoggingManagementClass(computerName))
            {
                var parameters = new object[2];

                managementClass.InvokeMethod("RsopEnumerateUsers", parameters);

                // A null or non-array output yields an empty collection rather than an error.
                var sidList = parameters[0] as string[];

                if (sidList == null)
                {
                    return new IdentityReferenceCollection();
                }

                var result = new IdentityReferenceCollection(sidList.Length);

                foreach (var sid in sidList)
                {
                    result.Add(new SecurityIdentifier(sid));
                }

                return result;
            }
        }

        /// <summary>
        /// Gets a connection to the logging management class.
        /// </summary>
        /// <param name="computerName">Computer we are connecting to.</param>
        /// <returns>Returns an object to the logging interface.</returns>
        private static ManagementClass GetLoggingManagementClass(string computerName)
        {
            return GetManagementClass(computerName, "RsopLoggingModeProvider");
        }

        /// <summary>
        /// Gets a connection to the management class.
        /// </summary>
        /// <param name="computerName">Computer we are connecting to.</param>
        /// <returns>Returns an object to the planning interface.</returns>
        public static ManagementClass GetPlanningManagementClass(string computerName)
        {
            return GetManagementClass(computerName, "RsopPlanningModeProvider");
        }

        /// <summary>
        /// Gets a management class for a specific provider.
        /// </summary>
        /// <param name="computerName">Computer we are connecting to.</param>
        /// <param name="providerName">Name of the provider we are connecting to.</param>
        /// <returns>Returns an object to the provider interface.</returns>
        private static ManagementClass GetManagementClass(string computerName, string providerName)
        {
            var conOptions = new ConnectionOptions
            {
                Impersonation = ImpersonationLevel.Impersonate,
                Authentication = AuthenticationLevel.Packet,
            };

            // Produces \\computer\root\RSOP; Append adds no extra separator because the suffix
            // already starts with one.
            var scope = new ManagementScope(RsopNamespace.Append(@"\\" + computerName, @"\root\RSOP"), conOptions);
            var path = new ManagementPath(providerName);
            var managementClass = new ManagementClass(scope, path, new ObjectGetOptions());

            return managementClass;
        }
    }
}
