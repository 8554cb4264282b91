namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security.Principal;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
    using Authentication;
    using com.obrotro.authentication.tokens;
    using com.obrotro.wing;
    using com.obrotro.wing.core;
    using com.obrotro.wing.types;
    using global::Obrotro.DeliveryServices.CoreUtilities;
    using global::Obrotro.DeliveryServices.Diagnostics;
    using global::Obrotro.DeliveryServices.Mvc.Route;
    using global::Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
    using global::Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
    using global::Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
    using global::Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
    using global::Obrotro.DeliveryServices.Security.Authentication;
    using InternalAPI.MPSSourceApi;
    using global::Obrotro.DeliveryServices.ServiceLocator;
    using ServiceLocation = global::Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
    using global::Obrotro.DeliveryServices.WING;
    using global::Obrotro.DeliveryServices.WING.Adaptors;

    public class PnaResourceUtilities
    {
        /// <summary>
        /// The RADE service action
        /// </summary>
        private const string RadeServiceAction = "RadeService";

        /// <summary>
        /// The RADE service controller
        /// </summary>
        private const string RadeServiceController = "RadeService";

        /// <summary>
        /// The RADE service action url-hint
        /// </summary>
        private const string RadeServiceActionHint = "RadeService.RadeService";

        /// <summary>
        /// The string representation of the "all" hint in the client type list.
        /// </summary>
        private const string ClientTypeAllString = "all";

        /// <summary>
        /// The string representation of the "content" hint in the client type list.
        /// </summary>
        private const string ClientTypeContentString = "content";

        private static readonly Obrotro.DeliveryServices.Diagnostics.Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// The override of the authentication method
        /// </summary>
        private static Func<string, string, string, AuthenticationResult> authenticator = Authenticate;

        /// <summary>
        /// Gets the MIME type ("application/x-ica") for ICA content.
        /// </summary>
        public static readonly string IcaMimeType = "application/x-ica";

        /// <summary>
        /// Gets the Content type ("application/x-ica; charset=UTF-8") for ICA content.
        /// </summary>
        public static readonly string IcaContentType = IcaMimeType + "; charset=UTF-8";

        /// <summary>
        /// Gets the MIME type ("application/x-ctxrade") for RADE content.
        /// </summary>
        public static readonly string RadeMimeType = "application/x-ctxrade";
        
        /// <summary>
        /// Gets the Content type ("application/x-ctxrade; charset=UTF-8") for RADE content.
        /// </summary>
        public static readonly string RadeContentType = RadeMimeType + "; charset=UTF-8";

        /// <summary>
        ///  Special cases launch errors being reported to legacy POST Responses - do not modify the messages associated with these values as
        ///  they are expected by the receiving clients  (and also use a marginally different format)
        /// </summary>
        private static readonly Dictionary<string, string> launchErrorsMap =
            new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    { "CredentialsMustChange", "CharlotteErrorCredentialsMustChange" },
                    { "InvalidCredentials", "CharlotteErrorBadCredentials" },
                    { "InvalidLogonHours", "CharlotteErrorInvalidLogonHours" },
                    { "CredentialsExpired", "CharlotteErrorCredentialsExpired" },
                    { "AccountLockedOut", "CharlotteErrorAccountLockedOut" },
                    { "AccountDisabled", "CharlotteErrorAccountDisabled" },
                    { "AppRemoved", PnaErrorIds.AppRemovedError },
                    { "ResourceError", PnaErrorIds.ResourceUnavailableError },
                    { "NoMoreActiveSessions", PnaErrorIds.SessionLimitError },
                    { "CouldNotConnectToWorkstation",  PnaErrorIds.WorkstationConnectionRefusedError },
                    { "UnavailableDesktop",  PnaErrorIds.NoAvailableWorkstationError }, 
                    { "WorkstationInMaintenance",  PnaErrorIds.WorkstationInMaintenanceError }
                };

        /// <summary>
        /// Sets authenticator back to Authenticate when the type is first used.
        /// </summary>
        static PnaResourceUtilities()
        {
            ResetAuthenticator();
        }

        /// <summary>
        /// Handles the <c>gex</c> exception thrown by the <c>method</c> being called on this class.
        /// Any exception caught in the class should not propagate to the API consumers. Hence exceptions are logged and converted
        /// to a generic <see cref="PnaResourcesException"/>.
        /// </summary>
        public static PnaResourcesException HandleException(Exception gex, string method)
        {
            tracer.WriteError("PnaResourceUtilities: {0} {1} : {2}\n{3}", method, gex.GetType().FullName, gex.Message, gex.StackTrace);

            // Log complete exception as well as cause from innerException
            for (var ex = gex.InnerException; ex != null; ex = ex.InnerException)
            {
                tracer.WriteError("PnaResourcesLogic: {0} Exception cause:\n{1} : {2}\n{3}", method, ex.GetType().FullName, ex.Message, ex.StackTrace);
            }

            // Callers always receive the generic CharlotteError. The details exist only in the
            // trace output above.
            return new PnaResourcesException(PnaErrorIds.CharlotteError);
        }

        /// <summary>
        /// Filters the valid resources by examining the request data.
        /// </summary>
        /// <param name="reqData">The request data for this enumeration.</param>
        /// <param name="requestWrapper">The wrapper for Wing requests.</param>
        /// <param name="resources">The unfiltered resources.</param>
        /// <returns>The filtered resources ready to return to the caller.</returns>
        public static IEnumerable<ResourceWrapper> FilterResources(
            NFuseProtocol.TRequestAppData reqData,
            IRequestWrapper requestWrapper,
            IEnumerable<ResourceWrapper> resources)
        {
            tracer.WriteInformation("PnaResourcesLogic: filtering resources against request");

            // Resources from AppController farms are dropped before any request-driven filtering.
            // The later filters therefore never see them.
            resources = FilterByFarmType(resources);

            // We do the filtering in two stages:
            //  1) By App Name - as this will allow us to retrieve only the relevant attributes.
            Predicate<ResourceWrapper> afterAppNameFilter = CreateAppNameFilter(reqData);
            // Filtering by name comes first, which narrows the set before client-type checks and
            // the per-resource attribute work.
            IEnumerable<ResourceWrapper> filteredRes = Filter(resources, afterAppNameFilter, "appName");

            //  2) By Client Type - so we can filter attributes as necessary.
            Predicate<ResourceWrapper> afterClientTypeFilter = CreateClientTypeFilter(reqData);
            filteredRes = Filter(filteredRes, afterClientTypeFilter, "clientType");

            // The list was materialised by Filter, so the attribute filtering and cookie changes
            // below apply to the same objects that are returned.
            foreach (var res in filteredRes)
            {
                FilterAttributes(reqData, res);

                // This runs once per returned resource. It appends a Scope cookie to whatever
                // cookies the resource already has, so a second pass over the same resource would
                // add a duplicate.
                AddScopeClientCookie(requestWrapper, res);
            }

            if (tracer.TraceInfo)
            {
                tracer.WriteInformation("PnaResourcesLogic: enumeration returned {0} filtered resources", filteredRes.Count());
            }

            return filteredRes;
        }

        /// <summary>
        /// Returns only those enumerated resources that the Storefront client is able to process.
        /// </summary>
        /// <param name="resources">All resources enumerated</param>
        /// <returns>Resources enumerated by SSF</returns>
        private static IEnumerable<ResourceWrapper> FilterByFarmType(IEnumerable<ResourceWrapper> resources)
        {
            return resources.Where(rw => HasValidFarmType(rw.Resource));
        }


        /// <summary>
        /// Determines whether the enumerated resource has a farm type that can be handled by the Storefront client.
        /// </summary>
        /// <param name="resource">The enumerated resource to be checked</param>
        /// <returns><c>true</c> if the resource can be handled by the Storefront client</returns>
        private static bool HasValidFarmType(Resource resource)
        {
            var farmType = resource.GetTypeOfSource();
            var accept = (farmType != FarmType.AppController);

            return accept;
        }

        /// <summary>
        /// Creates the client type filter.
        /// </summary>
        /// <param name="reqData">The req data.</param>
        /// <returns>A predicate that allows us to test a <see cref="ResourceWrapper"/> against client type criteria.</returns>
        private static Predicate<ResourceWrapper> CreateClientTypeFilter(NFuseProtocol.TRequestAppData reqData)
        {
            if (reqData == null)
            {
                throw new ArgumentNullException("reqData");
            }

            var requestedClientTypes = reqData.ClientType;
            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("PnaResourcesLogic: Generating filter for attributes based on client types: {0}", requestedClientTypes.ToArrayString());
            }

            // An empty list, or one holding only null, matches nothing. The result is an empty
            // enumeration rather than an error.
            if (requestedClientTypes.IsNullOrEmpty())
            {
                // PNA spec doesn't preclude the client type list from being empty (or even {null}) - in this case, we just don't show any
                // resources.
                tracer.WriteVerbose("PnaResourcesLogic: None pass filter");
                return resource => false;
            }

            // An exact, case-sensitive "all" short-circuits every check, including the document or
            // application type test.
            if (requestedClientTypes.Any(clientType => ClientTypeAllString.Equals(clientType, StringComparison.Ordinal)))
            {
                // include all resources - that's easy.
                tracer.WriteVerbose("PnaResourcesLogic: All pass filter");
                return resource => true;
            }

            return CreateClientTypeFilter(requestedClientTypes);
        }

        /// <summary>
        /// Creates the client type filter.
        /// This predicate really returns true if the resource might need some filtering later on when attributes
        /// are filtered. We just don't want to throw any application away at the point that we enumerate on the apps in
        /// <see cref="FilterResources"/>
        /// </summary>
        /// <param name="requestedClientTypes">The client types we're interested in.</param>
        /// <returns>A predicate that allows us to test a <see cref="ResourceWrapper"/> against client type criteria.</returns>
        private static Predicate<ResourceWrapper> CreateClientTypeFilter(IEnumerable<string> requestedClientTypes)
        {
            if (requestedClientTypes == null)
            {
                throw new ArgumentNullException("requestedClientTypes");
            }

            // Filter non valid client types
            var clientTypes = (from type in requestedClientTypes
                               select ClientType.fromString(type)
                               into virtualType
                               where IsValidClientType(virtualType)
                               select virtualType.ToString()).Distinct().ToList();

            var documentsAccepted = IsDocumentAccepted(clientTypes);

            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("PnaResourcesLogic: Creating filter for client types {0} DocumentsAccepted:{1}", clientTypes.ToArrayString(), documentsAccepted);
            }

            // A fresh HashSet is built from clientTypes on every predicate call, not once per
            // filter.
            return resource => ResourceMatchesClientTypes(resource, new HashSet<string>(clientTypes), documentsAccepted);
        }

        /// <summary>
        /// Checks if the resource matches the requested client types
        /// </summary>
        /// <param name="resource">The enumerated resource to compare.</param>
        /// <param name="clientTypes">The client types requested</param>
        /// <param name="documentsAccepted">Boolean value to indicate whether documents are requested</param>
        /// <returns><c>true</c> if the resource matches given set of client types</returns>
        private static bool ResourceMatchesClientTypes(ResourceWrapper resource, HashSet<string> clientTypes, bool documentsAccepted)
        {
            // && binds tighter than ||. A document passes only when "content" was requested. An
            // application or desktop passes when it shares a client type. Any other resource type
            // never passes.
            return IsDocument(resource) && documentsAccepted
                   || (IsApplication(resource) && IsClientTypeAccepted(resource, clientTypes));
        }

        /// <summary>
        /// Gets an instance of <see cref="DesiredIcon"/> for each instance of desiredIconData.
        /// </summary>
        /// <param name="reqData">The <see cref="NFuseProtocol.TRequestAppData"/> containing desired icon data.</param>
        /// <returns>An instance of <see cref="DesiredIcon"/> for each instance of desiredIconData.</returns>
        /// <remarks>Internal for testing.</remarks>
        internal static List<DesiredIcon> GetDesiredIconTypes(NFuseProtocol.TRequestAppData reqData)
        {
            List<DesiredIcon> result;
            if (reqData.DesiredIconData != null)
            {
                result = reqData.DesiredIconData.Select(GetDesiredIconType).ToList();
            }
            else
            {
                result = new List<DesiredIcon>();
            }

            tracer.WriteVerbose("PnaResourcesLogic: Icon data required?: {0}", reqData.DesiredIconData != null);

            return result;
        }

        /// <summary>
        /// Gets an instance of <see cref="DesiredIcon"/> for the desiredIconData.
        /// </summary>
        /// <param name="desired">The desired icon data.</param>
        /// <returns>An instance of <see cref="DesiredIcon"/> for the desiredIconData.</returns>
        private static DesiredIcon GetDesiredIconType(NFuseProtocol.TDesiredIconData desired)
        {
            var result = new DesiredIcon { Format = desired.format };

            int size;
            // A size that is empty or not numeric leaves Size null, which later means "any size".
            // The same holds for bpp below.
            if (!string.IsNullOrEmpty(desired.size) && int.TryParse(desired.size, out size))
            {
                result.Size = size;
            }

            int bpp;
            if (!string.IsNullOrEmpty(desired.bpp) && int.TryParse(desired.bpp, out bpp))
            {
                result.Bpp = bpp;
            }

            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("PnaResourcesLogic: desired icon size: {0} bpp: {1} format: {2}", result.Size, result.Bpp, result.Format);
            }

            return result;
        }

        private static bool IsValidClientType(ClientType type)
        {
            return type != null 
                && (!type.Custom
                    || type.ToString().Equals(ClientTypeAllString, StringComparison.Ordinal)
                    || type.ToString().Equals(ClientTypeContentString, StringComparison.Ordinal));
        }
        
        /// <summary>
        /// Older clients expect scope information to be conveyed from StoreFront server to
        /// client via transparent cookies (space limitations dictated the use of these instead
        /// of the HTTP headers used by subsequent protocols).
        /// Here we add a Scope cookie to the resources that are transferred to the Obrotro client (only)
        /// in order to retain that compatibility.
        /// </summary>
        /// <param name="wrapper">The request that contains the Scope header</param>
        /// <param name="resource">Enumerated resource to which the Scope cookie should be added</param>
        private static void AddScopeClientCookie(IRequestWrapper wrapper, ResourceWrapper resource)
        {
            var scope = wrapper.GetScope();
            // With no scope on the request, the resource's cookies are left unchanged.
            if (scope == null)
            {
                return;
            }

            // easy part - our scope resource cookie
            var scopeCookie = new[] { new ClientCookie("Scope", scope, "next") };

            var resourceCookies = resource.Resource.GetClientCookies();
            // A null cookie array is replaced by the scope cookie alone rather than concatenated.
            resourceCookies = (resourceCookies == null) ? scopeCookie : resourceCookies.Concat(scopeCookie).ToArray();
            resource.Resource.SetClientCookies(resourceCookies);
        }

        /// <summary>
        /// Creates a method to determine if an icon passes the current filter or not.
        /// </summary>
        /// <param name="reqData">The request data.</param>
        /// <returns>A predicate that determines whether the given icon passes the filter or not.</returns>
        internal static Func<Icon, bool> CreateIconFilter(NFuseProtocol.TRequestAppData reqData)
        {
            List<DesiredIcon> desiredIcons = GetDesiredIconTypes(reqData);
            if (!desiredIcons.IsNullOrEmpty())
            {
                return icon => PassesIconFilter(icon, desiredIcons);
            }

            // With no desired icon data, every icon is rejected.
            return icon => false;
        }

        /// <summary>
        /// Determines whether the given icon passes the filter criteria or not.
        /// </summary>
        /// <param name="icon">The icon in question.</param>
        /// <param name="desiredIcons">The filters.</param>
        /// <returns>True if the given icon passes the filter.</returns>
        internal static bool PassesIconFilter(Icon icon, IEnumerable<DesiredIcon> desiredIcons)
        {
            // An icon passes if it matches at least one desired entry. An empty list rejects all
            // icons.
            return desiredIcons.Any(desired => PassesIconFilter(icon, desired));
        }

        /// <summary>
        /// Determines whether the given icon passes the filter criteria or not.
        /// </summary>
        /// <param name="icon">The icon in question.</param>
        /// <param name="desired">The filter.</param>
        /// <returns>True if the given icon passes the filter.</returns>
        private static bool PassesIconFilter(Icon icon, DesiredIcon desired)
        {
            if (desired.Size != null)
            {
                if (desired.Size.Value != icon.Size)
                {
                    return false;
                }
            }

            if (desired.Bpp != null)
            {
                if (desired.Bpp.Value != icon.ColorDepth)
                {
                    return false;
                }
            }

            // Only the "raw" format, or no format at all, can pass. Any other requested format
            // rejects every icon.
            if (!string.IsNullOrEmpty(desired.Format) && !"raw".Equals(desired.Format, StringComparison.Ordinal))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Filters the resource attributes.
        /// </summary>
        /// <param name="reqData">The request data.</param>
        /// <param name="res">The resource to filter.</param>
        private static void FilterAttributes(NFuseProtocol.TRequestAppData reqData, ResourceWrapper res)
        {
            var desiredAttributes = new HashSet<string>();
            var undesiredAttributes = new HashSet<string>();
            var acceptAll = false;
            if (reqData.DesiredDetails != null)
            {
                foreach (var detail in reqData.DesiredDetails)
                {
                    // Null entries are skipped, so they neither add the base attributes nor set
                    // acceptAll. If every entry is null, all attributes are removed.
                    if (detail == null)
                    {
                        continue;
                    }

                    // This is obivously run per-resource. If you think this is a good place
                    // to optimise our performance, measure first! Re-ordering this to only
                    // have one hashset created means we send more attributes back to the client
                    // than we need to (for all of offline, rade and icon).

                    desiredAttributes.Add("Obrotro.Id");
                    // The base set is added only when at least one non-null detail exists. A null
                    // or empty DesiredDetails therefore strips every attribute from the resource.
                    desiredAttributes.Add("Obrotro.DisplayName");
                    desiredAttributes.Add("Obrotro.Description");
                    desiredAttributes.Add("Obrotro.TypeOfSource");
                    desiredAttributes.Add("Obrotro.NameOfSource");
                    desiredAttributes.Add("Obrotro.IdAtSource");
                    desiredAttributes.Add("Obrotro.ResourceType");
                    desiredAttributes.Add("Obrotro.MPS.AccessClient");
                    desiredAttributes.Add("Obrotro.MultiImageIcon");
                    if ("icon".Equals(detail, StringComparison.OrdinalIgnoreCase))
                    {
                        desiredAttributes.Add("Obrotro.DisplayIcon");
                    }
                    else if ("file-type".Equals(detail, StringComparison.OrdinalIgnoreCase))
                    {
                        desiredAttributes.Add("Obrotro.MPS.PlaysFileExtension");
                        desiredAttributes.Add("Obrotro.MPS.PlaysFileType");
                        desiredAttributes.Add("Obrotro.MPS.PlaysMIMEType");
                    }
                    else if ("defaults".Equals(detail, StringComparison.OrdinalIgnoreCase))
                    {
                        desiredAttributes.Add("Obrotro.DisplayPath");
                        desiredAttributes.Add("Obrotro.MPS.ShowOnDesktop");
                        desiredAttributes.Add("Obrotro.MPS.StartMenu.Show");
                        desiredAttributes.Add("Obrotro.MPS.StartMenu.Root");
                        desiredAttributes.Add("Obrotro.MPS.StartMenu.Path");
                        desiredAttributes.Add("Obrotro.MPS.RemoteAccessEnabled");
                        desiredAttributes.Add("Obrotro.MPS.HostId");
                        desiredAttributes.Add("Obrotro.MPS.HostId.Type");
                        desiredAttributes.Add("Obrotro.MPS.SessionId");
                        desiredAttributes.Add("Obrotro.MPS.Cookies");
                        desiredAttributes.Add("Obrotro.AccessURL");
                        desiredAttributes.Add("Obrotro.MPS.AppDisplaySize");
                        desiredAttributes.Add("Obrotro.MPS.ColorDepth");
                        desiredAttributes.Add("Obrotro.MPS.AudioQuality");
                        desiredAttributes.Add("Obrotro.MPS.Encryption");
                        desiredAttributes.Add("Obrotro.MPS.PublisherName");
                        desiredAttributes.Add("Obrotro.MPS.SSLEnabled");
                        desiredAttributes.Add("Obrotro.MPS.SessionState");
                        desiredAttributes.Add("Obrotro.MPS.RadeInitialApp");
                        desiredAttributes.Add("Obrotro.MPS.RadeExtraCmdLine");
                        desiredAttributes.Add("Obrotro.MPS.RadeRunSaferLevel");
                    }
                    else if ("rade-offline-mode".Equals(detail, StringComparison.OrdinalIgnoreCase))
                    {
                        desiredAttributes.Add("Obrotro.MPS.RadeOfflineMode");
                        desiredAttributes.Add("Obrotro.MPS.RadeLicenseType");
                    }
                    else if ("icon-info".Equals(detail, StringComparison.OrdinalIgnoreCase))
                    {
                        desiredAttributes.Add("Obrotro.MultiImageIconInfo");
                    }
                    else if ("permissions".Equals(detail, StringComparison.OrdinalIgnoreCase))
                    {
                        desiredAttributes.Add("Obrotro.MPS.DesktopCanPowerOff");
                    }
                    else if (ClientTypeAllString.Equals(detail, StringComparison.OrdinalIgnoreCase))
                    {
                        acceptAll = true;

                        undesiredAttributes.Add("Obrotro.MPS.RadeOfflineMode");
                        undesiredAttributes.Add("Obrotro.MPS.RadeLicenseType");
                        undesiredAttributes.Add("Obrotro.MultiImageIconInfo");
                        undesiredAttributes.Add("Obrotro.MPS.DesktopCanPowerOff");
                    }
                }
            }

            var attributesToRemove = new List<string>();
            // When "all" appears among the details, no attribute is removed for being unrequested.
            // Only the undesired set, less anything explicitly desired, is removed.
            if (!acceptAll)
            {
                // The keys are copied into a list before any removal, so removeAttribute never
                // runs while the attribute dictionary is being enumerated.
                attributesToRemove
                    .AddRange(res.Resource.getAttributesForRead().Keys.Where(name => !desiredAttributes.Contains(name)));
            }

            // Race condition in PNA Storefront means we cannot have the same attribute both popuated 
            // and removed unless remove is performed later. Hence this happens AFTER we remove all
            // non-required attributes.
            undesiredAttributes.ExceptWith(desiredAttributes);
            attributesToRemove.AddRange(undesiredAttributes);

            foreach (var attrib in attributesToRemove)
            {
                res.Resource.removeAttribute(attrib);
            }
        }

        /// <summary>
        /// Filters the specified resources using the filters provided.
        /// </summary>
        /// <param name="resources">The resources.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="name">The name of the filter.</param>
        /// <returns>A list of <see cref="ResourceWrapper"/>s with the filter applied.</returns>
        private static List<ResourceWrapper> Filter(IEnumerable<ResourceWrapper> resources, Predicate<ResourceWrapper> filter, string name)
        {
            // Materialises the filtered list once, so later stages and the trace count do not
            // re-run the predicate or the upstream enumeration. This matters because
            // FilterResources enumerates the result several times.
            List<ResourceWrapper> rslt = resources.Where(resource => filter(resource)).ToList();

            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("PnaResourceUtilites: filter by {0} from {1} to {2} resources", name, resources.Count(), rslt.Count());
            }

            return rslt;
        }

        /// <summary>
        /// Creates an application name filter.
        /// This predicate function will check application resource names against the entries
        /// in the request, but always returns true if no appnames are specified (which means we
        /// should return application details).
        /// </summary>
        /// <param name="reqData">The request we're creating the filter for.</param>
        /// <returns>A test capable of rejecting resources based on their names.</returns>
        private static Predicate<ResourceWrapper> CreateAppNameFilter(NFuseProtocol.TRequestAppData reqData)
        {
            if (reqData.AppName.IsNullOrEmpty())
            {
                tracer.WriteVerbose("PnaResourcesLogic: accepting any named resource");

                return resource => true;
            }

            // Names are matched ordinally, so the match is case-sensitive. They are compared
            // against sanitised resource ids.
            var appNames = new HashSet<string>(reqData.AppName, StringComparer.Ordinal);

            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("PnaResourcesLogic: accepting app names: {0}", appNames.ToArrayString());
            }

            // The resource's raw id is sanitised so it can be compared in the same form the client
            // sent.
            return resource => appNames.Contains(IdSanitiser.GetSanitisedId(resource.Id));
        }

        /// <summary>
        /// Determines whether the specified resource is a document.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <returns>
        /// <c>true</c> if the specified resource is a document; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsDocument(ResourceWrapper resource)
        {
            var resourceType = resource.ResourceType;
            return "Obrotro.MPS.Document".Equals(resourceType, StringComparison.Ordinal);
        }

        /// <summary>
        /// Determines whether the specified resource is an application or desktop.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <returns>
        ///  <c>true</c> if the specified resource is an application or desktop; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsApplication(ResourceWrapper resource)
        {
            var resourceType = resource.ResourceType;
            return "Obrotro.MPS.Application".Equals(resourceType, StringComparison.Ordinal)
                    || "Obrotro.MPS.Desktop".Equals(resourceType, StringComparison.Ordinal);
        }

        /// <summary>
        /// Determines whether the specified client types contains documents.
        /// </summary>
        /// <param name="clientTypes">The client types.</param>
        /// <returns>
        /// <c>true</c> if the specified client types is documents; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsDocumentAccepted(IEnumerable<string> clientTypes)
        {
            return clientTypes.Contains(ClientTypeContentString);
        }

        /// <summary>
        /// Determines whether the specified resource is client type accepted.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="clientTypes">The client types.</param>
        /// <returns>
        /// <c>true</c> if the specified resource is client type accepted; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsClientTypeAccepted(ResourceWrapper resource, HashSet<string> clientTypes)
        {
            var accepted = resource.ClientTypes.Any(clientTypes.Contains);

            tracer.WriteVerbose("PnaResourcesLogic: resource {0} accepted?:{1} by client type", resource.Id, accepted);
            return accepted;
        }

        /// <summary>
        /// Performs the RADE launch required for a 1.0-style client.
        /// </summary>
        /// <param name="controllerContext">The controller context.</param>
        /// <param name="requestWrapper">The wrapped request to access the WING callback.</param>
        /// <param name="resource">The resource being launched.</param>
        /// <param name="settings">The launch settings.</param>
        /// <returns>The result of the rade launch (rade .SO file, contentType).</returns>
        public static PnaLaunchDirectives DoRadeLaunch(
            ControllerContext controllerContext,
            IRequestWrapper requestWrapper, ResourceWrapper resource, LaunchSettings settings)
        {
            IRouteResolver resolver = new MvcAbsoluteRouteResolver(controllerContext.RequestContext);
            var callbackUrl = resolver.ResolveRoute(RouteValueUtilities.CreateActionRouteValues(RadeServiceAction, RadeServiceController), RadeServiceActionHint);

            LaunchResult result = LaunchUtilities.RadeLaunch(requestWrapper, resource.Resource, settings, callbackUrl);

            var radeSuccess = result as RadeLaunchSuccessful;
            if (radeSuccess != null)
            {
                return new PnaLaunchDirectives
                           {
                               ContentType = RadeContentType,
                               Directives = radeSuccess.RadFile,
                           };
            }

            var failed = result as LaunchFailed;
            if (failed != null)
            {
                // The RADE path passes the failure's message key through unchanged. The ICA path,
                // by contrast, maps it through launchErrorsMap.
                throw new PnaResourcesException(failed.MessageKey);
            }

            tracer.WriteError("PnaResourcesLogic: Unrecognised Rade launch return type {0}", result.GetType().FullName);
            throw new PnaResourcesException(PnaErrorIds.ResourceUnavailableError);
        }

        /// <summary>
        /// Performs the Ica launch required for a 1.0-style client.
        /// </summary>
        /// <param name="requestWrapper">The wrapped request.</param>
        /// <param name="resource">The resource being launched.</param>
        /// <param name="settings">The settings required for launch.</param>
        /// <returns>The launch directives (icaFile, contentType) required by the client.</returns>
        public static PnaLaunchDirectives DoIcaLaunch(IRequestWrapper requestWrapper, ResourceWrapper resource, LaunchSettings settings)
        {
            LaunchResult result = LaunchUtilities.IcaLaunch(requestWrapper, resource.Resource, settings, SystemTime.Now, string.Empty);

            return ConvertToIcaLaunchDirectives(result);
        }

        /// <summary>
        /// Converts the given <see cref="LaunchResult"/> to its corresponding directives for the client.
        /// </summary>
        public static PnaLaunchDirectives ConvertToIcaLaunchDirectives(LaunchResult result)
        {
            var icaSuccess = result as IcaLaunchSuccessful;
            if (icaSuccess != null)
            {
                return new PnaLaunchDirectives
                           {
                               ContentType = IcaContentType,
                               Directives = icaSuccess.IcaFile,
                           };
            }

            var failed = result as LaunchFailed;
            if (failed != null)
            {
                // Keys not in launchErrorsMap collapse to the generic CharlotteError. A null key
                // would make TryGetValue throw.
                throw new PnaResourcesException(GetLaunchError(failed.MessageKey));
            }

            var delayed = result as LaunchDelayed;
            if (delayed != null)
            {
                tracer.WriteVerbose("PnaResourcesLogic: retry required");
                var exception = new PnaResourcesException(PnaErrorIds.ResourceUnavailableError);

                var hint = delayed.RetryHint;
                tracer.WriteVerbose("PnaResourcesLogic: Retry-After {0}", hint);

                // The retry hint is formatted with the invariant culture so the header value does
                // not depend on the server locale.
                exception.AdditionalHeaders["Retry-After"] = hint.ToString(CultureInfo.InvariantCulture);

                var retryKey = delayed.RetryKey;
                if (!string.IsNullOrEmpty(retryKey))
                {
                    tracer.WriteVerbose("PnaResourcesLogic: RetryKey {0}", retryKey);
                    exception.AdditionalHeaders["RetryKey"] = retryKey;
                }

                var retryReason = delayed.RetryReason;
                if (!string.IsNullOrEmpty(retryReason))
                {
                    tracer.WriteVerbose("PnaResourcesLogic: RetryReason {0}", retryReason);
                    exception.AdditionalHeaders["RetryReason"] = retryReason;
                }

                throw exception;
            }

            // Any other result type, including a null result, lands here. A null result would
            // throw on GetType instead of raising the PnaResourcesException.
            tracer.WriteError("PnaResourcesLogic: Unrecognised Ica launch return type {0}", result.GetType().FullName);
            throw new PnaResourcesException(PnaErrorIds.ResourceUnavailableError);
        }

        /// <summary>
        /// Certain launch errors are being reported to legacy POST Responses - backward compatibility code is used.
        /// Looks up if a generic error key has a specific key processed by Charlotte client for error reporting.
        /// </summary>
        /// <param name="errorKey">Original error key.</param>
        /// <returns>If no specific key associated generic error key is returned.</returns>
        private static string GetLaunchError(string errorKey)
        {
            string result;
            // The lookup is ordinal, so keys must match the case of the map entries exactly.
            return launchErrorsMap.TryGetValue(errorKey, out result) ? result : PnaErrorIds.CharlotteError;
        }

        /// <summary>
        /// Converts the given <paramref name="windowsIdentity">identity</paramref> to an applicable Wing type.
        /// </summary>
        /// <param name="windowsIdentity">The Windows identity in question.</param>
        /// <returns>An instance of <see cref="WingWindowsAccessToken"/> corresponding to the given identity.</returns>
        public static WingWindowsAccessToken GetAccessToken(WindowsIdentity windowsIdentity)
        {
            var authConfig = ServiceLocation.GetInstance<WingAuthenticationConfiguration>();

            return AccessTokenConverter.GetAccessToken(windowsIdentity, authConfig);
        }

        /// <summary>
        /// Converts the given <paramref name="credentials">credentials</paramref> to an applicable Wing type.
        /// </summary>
        /// <param name="credentials">The credentials in question.</param>
        /// <returns>An instance of <see cref="WingExplicitAccessToken"/> corresponding to the given credentials.</returns>
        public static WingExplicitAccessToken GetAccessToken(Credentials credentials)
        {
            var username = credentials.Username;
            var domain = credentials.Domain;
            var password = credentials.Password;

            var authConfig = ServiceLocation.GetInstance<WingAuthenticationConfiguration>();

            tracer.WriteInformation("PnaResourcesLogic: getting token from request data for {0} {1}", username, domain);

            // When the username already holds a domain in the '@' or '\' form, the separate domain
            // field is cleared so the two cannot conflict.
            if (!string.IsNullOrEmpty(domain) && !string.IsNullOrEmpty(username))
            {
                if (username.IndexOfAny(new[] { '@', '\\' }) != -1)
                {
                    tracer.WriteInformation("PnaResourcesLogic: ignoring domain field - workaround for Mac client 11.4");
                    domain = "";
                }
            }

            WingExplicitAccessToken token;
            try
            {
                token = AccessTokenConverter.GetAccessToken(username, domain, password, String.Empty, authConfig);
            }
            catch (PnaResourcesException ex)
            {
                tracer.WriteError("Error converting credentials to access token: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                tracer.WriteError("Error converting credentials to access token: {0}", ex);
                throw new PnaResourcesException(PnaErrorIds.CharlotteErrorBadCredentials);
            }

            // The fallback authentication runs only when the converter produced no SID.
            if (string.IsNullOrEmpty(token.UserSID))
            {
                try
                {
                    // For Explicit credentials, we do not get the SID from NetSvr since we use username which 
                    // does not contain domain - calling for new SID if absent.
                    var authResult = authenticator(username, domain, password);
                    // Both success statuses fill in the SID and group SIDs. Expired-password
                    // statuses keep the token without a SID but mark its password as expired.
                    // Every other status is treated as bad credentials.
                    if (authResult.AuthenticationStatus == AuthenticationStatus.Success
                        || authResult.AuthenticationStatus == AuthenticationStatus.SuccessInExpiryPeriod)
                    {
                        token.UserSID = authResult.UserInfo.UserSecurityIdentifier;
                        token.GroupSIDs = authResult.UserInfo.Groups.ToArray();
                    }
                    else if (authResult.AuthenticationStatus == AuthenticationStatus.FailedChangeExpiredSecret
                             || authResult.AuthenticationStatus == AuthenticationStatus.FailedSecretExpired)
                    {
                        // Explicit token to indicate that password change should be takes place 
                        // after enumeration.
                        var pwdToken = token.Token as ChangeablePasswordBasedAccessToken;
                        // Only password-based tokens can be marked expired. Other tokens pass
                        // through unchanged.
                        if (pwdToken != null)
                        {
                            pwdToken.ExpirePassword();
                        }
                    }
                    else
                    {
                        throw new PnaResourcesException(PnaErrorIds.CharlotteErrorBadCredentials);
                    }
                }
                catch (PnaResourcesException ex)
                {
                    tracer.WriteError("Error finding user SID: {0}", ex);
                    throw;
                }
                catch (Exception ex)
                {
                    tracer.WriteError("Error finding user SID: {0}", ex);
                    throw new PnaResourcesException(PnaErrorIds.CharlotteErrorBadCredentials);
                }
            }            
            
            return token;
        }

        private static void ResetAuthenticator()
        {
            authenticator = Authenticate;
        }

        private static AuthenticationResult Authenticate(string username, string domain, string password)
        {
            var pnaSection = ServiceLocation.GetInstance<PnaResourcesSection>();
            // RequireAccountSIDs is set because the caller uses this result to obtain the SID and
            // groups.
            var config = new PnaExplicitConfiguration
                    {
                        AllowUserPasswordChange = pnaSection.GetChangePasswordAllowedValue(),
                        HideAccountErrors = false,
                        RequireAccountSIDs = true
                    };

            var authenticator = new Authenticator(config);
            return authenticator.Authenticate(UserInfo.Parse(username, domain, null, password));
        }

        /// <summary>
        /// Extracts the StoreFront id based on the PNA resource id.
        /// </summary>
        /// <param name="pnaId"> The PNA resource id being sent in the request body or the query string.</param>
        /// <returns>The storefront resource id <see cref="string"/> which maps to the PNA resource id given.</returns>
        public static string GetStoreFrontResourceId(string pnaId)
        {
            var resourceId = IdSanitiser.GetRawId(pnaId);
            return resourceId;
        }

        /// <summary>
        /// Gets the resource based on request type and resourceId.
        /// </summary>
        /// <param name="requestWrapper">The request associated to resource id.</param>
        /// <param name="resourceId">The PNA resource id being sent in the request body or the query string.</param>
        /// <returns> The <see cref="ResourceWrapper"/> which maps to the PNA resource id given. </returns>
        /// <exception cref="PnaResourcesException">When the resource is null or not valid.</exception>
        public static ResourceWrapper GetResource(IRequestWrapper requestWrapper, string resourceId)
        {
            var rid = IdSanitiser.GetRawId(resourceId);
            var resource = Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.ResourceUtilities.FindResourceById(requestWrapper, rid, false);

            // A resource that is missing and one that is disabled are reported the same way, as
            // removed.
            if (resource == null || !resource.Enabled)
            {
                tracer.WriteError("PnaResourcesLogic: resource {0} not found", resourceId);
                throw new PnaResourcesException(PnaErrorIds.AppRemovedError);
            }

            return resource;
        }

        /// <summary>
        /// Gets the resources lazily based on request type and resourceId. 
        /// We need to find the resource based the id alone - we shouldn't sanitize this id anymore        
        /// We get an app by ID explicitly because this operation should not fail if the app is hidden from a user.
        /// </summary>
        /// <param name="requestWrapper">The request associated to resource id.</param>
        /// <param name="resourceId">The PNA resource id being sent in the request body or the query string.</param>
        /// <returns>
        /// The enumerable {@link Resource}/{@link ServedContent} which maps to the PNA resource id given.
        /// </returns>
        public static IEnumerable<ResourceWrapper> GetResourcesLazy(IRequestWrapper requestWrapper, string resourceId)
        {
            var rid = IdSanitiser.GetRawId(resourceId);
            return Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.ResourceUtilities.GetAllResourcesForIdLazy(requestWrapper, rid, true);
        }

        /// <summary>
        /// Creates string representation from a given access token.
        /// </summary>
        /// <returns>String containing user name and domain in the form domain/userName.</returns>
        public static string GetUserStringFromAccessToken(WingAccessToken token)
        {
            ITokenUserStringProvider tokenUserStringProvider = ServiceLocation.GetInstance<ITokenUserStringProvider>();

            var user = tokenUserStringProvider.GetUserString(token);

            // A null or empty user string is reported as bad credentials.
            if (string.IsNullOrEmpty(user))
            {
                throw new PnaResourcesException(PnaErrorIds.CharlotteErrorBadCredentials);
            }

            return user;
        }
    }
}
