using System;
using System.Collections.Generic;
using System.Linq;

using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.types;

using InternalAPI.MPSSourceApi;

using PublicAPI.coreapi;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Parsers;
using WingIcon = com.obrotro.wing.Icon;
using WingIcoData = com.obrotro.wing.IcoData;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Adapts a Wing Resource to make it easier to use.  We're deprecating this
    /// class because it makes one item out of Wing resources grouped together.  
    /// Use the ResourceExtensions class to wrap the extension methods.
    /// </summary>
    public class ResourceWrapper
    {
        #region Consts and Fields

        /// <summary>
        /// Shared tracer, so output from this adapter lands in the same trace as the other Wing
        /// adaptors.
        /// </summary>
        private static readonly Tracer Tracer = Obrotro.DeliveryServices.WING.Adaptors.TraceHelper.Tracer;
        // Here instead of in a module so we're able to isolate our changes to ResourceCommon.
        // Anyone can use our API without worrying about composing our code in their app.
        private static readonly IParser<RadeOfflineMode?> RadeOfflineModeParser = new XmlEnumParser<RadeOfflineMode>();
        
       
        /// <summary>
        /// The identity fields below are captured once at construction and never refreshed, so
        /// later changes on the underlying Resource do not show in Id, PublisherName or
        /// PublisherResourceId.
        /// </summary>
        private readonly string id;
        private readonly string publisherResourceId;
        private readonly string publisherName;
        private readonly Resource resource;
        private readonly List<Resource> resources;
        private readonly bool isAggregatedResource;
        

        #endregion

        /// <summary>
        /// Initializes a new instance of <see cref="ResourceWrapper"/> that wraps a single
        /// Wing Resource.
        /// </summary>
        /// <param name="resource">The resources to group or convert and wrap.</param>
        /// <exception cref="ArgumentNullException"><paramref name="resource"/> is <c>null</c>.</exception>
        public ResourceWrapper(Resource resource)
        {
            // A null check is enough here; the single resource becomes both Resource and the only
            // entry of Resources.
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }

            // For a single resource the wrapper Id is the resource's own Id, not an aggregation
            // id.
            this.resource = resource;
            this.id = this.resource.GetId();
            this.resources = new List<Resource> { this.resource };
            this.isAggregatedResource = false;
            this.publisherName = this.resource.GetPublisherName();
            this.publisherResourceId = this.resource.GetIdAtSource();
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ResourceWrapper"/> that wraps multiple
        /// Wing Resources.  In addition to wrapping these resources the AggregatedResources
        /// properties will be available.
        /// </summary>
        /// <param name="resources">The resources to group or convert and wrap.</param>
        /// <exception cref="ArgumentNullException"><paramref name="resources"/> is <c>null</c>.</exception>
        public ResourceWrapper(List<Resource> resources)
        {
            // An empty list is rejected as well as null, because the first element is read below
            // and would throw otherwise.
            if (CollectionUtils.IsNullOrEmpty(resources))
            {
                throw new ArgumentNullException("resources");
            }

            // Both checks below exist only for tracing, so they cost nothing unless verbose
            // tracing is on.
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose(
                    "Aggregating resources: {0}",
                    resources.Select(r => r.GetId()).ToArrayString());

                // Members of one aggregate are expected to share an aggregation id; a mismatch is
                // only logged, never rejected.
                var aggregationIds = resources.
                    Select(r => r.GetAggregationId()).
                    Distinct().
                    ToList();

                if (aggregationIds.Count > 1)
                {
                    Tracer.WriteVerbose("Mismatched aggregated ids:{0}", aggregationIds.ToArrayString());
                }
            }

            // The first resource stands in for the whole group: every single-valued property below
            // reads from it alone.
            var firstResource = resources[0];
            this.resource = firstResource;
            this.resources = resources;
            this.isAggregatedResource = true;
            // For an aggregate the Id is the first resource's aggregation id. If the members
            // disagree, the choice depends on list order.
            this.id = firstResource.GetAggregationId();
            this.publisherName = this.resource.GetPublisherName();
            this.publisherResourceId = this.resource.GetIdAtSource();
        }

        #region Properties

        public Resource Resource
        {
            get
            {
                return this.resource;
            }
        }

        /// <summary>
        /// This returns the live list and not a copy, so callers can change the wrapper's
        /// membership.
        /// </summary>
        public List<Resource> Resources
        {
            get
            {
                return this.resources;
            }
        }

        public string Id
        {
            get
            {
                return this.id;
            }
        }

        public string PublisherResourceId
        {
            get
            {
                return this.publisherResourceId;
            }
        }

        public string PublisherName
        {
            get
            {
                return this.publisherName;
            }
        }
        

        public bool IsAggregatedResource
        {
            get
            {
                return this.isAggregatedResource;
            }
        }

        /// <summary>
        /// Returns null when the type list is null, and also when it is empty, because
        /// FirstOrDefault returns null for an empty array.
        /// </summary>
        public string ResourceType
        {
            get
            {
                var resourceTypes = this.ResourceTypes;
                return resourceTypes == null ? null : resourceTypes.FirstOrDefault();
            }
        }

        public string[] ResourceTypes
        {
            get
            {
                return this.resource.GetResourceTypes();
            }
        }

        /// <summary>
        /// Whether this resource is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this.resource.GetEnabled();
            }
        }

        /// <summary>
        /// List of all client types that this resource can be accessed from.
        /// </summary>
        public string[] ClientTypes
        {
            // Extended client types are computed lazily and cached on the resource as an
            // attribute. Only the first read converts the access client types; later reads return
            // the cached value even if the access types have changed since.
            get
            {
                if (Resource.hasAttribute("Obrotro.MPS.AccessClientExtended") == false)
                {
                    // A missing access client list becomes an empty array, so the cache gets
                    // filled and the conversion is not retried on every read.
                    var clientTypes = this.resource.GetAccessClientTypes() ?? new ClientType[0];
                    this.resource.SetExtendedClientTypes(clientTypes.Select(x => x.ToString()));
                }
                return this.resource.GetExtendedClientTypes();
            }
        }

        /// <summary>
        /// The server type for this resource.  Valid options are XENAPP or
        /// RALVEVAN.
        /// </summary>
        public string ServerType
        {
            get
            {
                return this.resource.GetServerType();
            }
        }

        /// <summary>
        /// The location of the resource as displayed to the user.  This is
        /// the root path plus the display name (everything until the last '\')
        /// </summary>
        public string DisplayPath
        {
            get
            {
                return this.Resource.GetDisplayPath();
            }
        }

        /// <summary>
        /// The name of the resource as displayed to the user.  Basically,
        /// everything after the last '\' in the display path.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.Resource.GetDisplayName();
            }
        }

        /// <summary>
        /// The description displayed to the user.  Can be changed in the Web
        /// Interface or portal.
        /// </summary>
        public string Description
        {
            // Null is normalised to an empty string, so callers never see null here.
            get
            {
                return this.Resource.GetDescription() ?? string.Empty;
            }
        }

        /// <summary>
        /// The original description of the resource as it was set on the farm.
        /// </summary>
        public string OriginalDescription
        {
            get
            {
                return this.Resource.GetOriginalDescription() ?? string.Empty;
            }
        }

        /// <summary>
        /// An array of file extensions and mime-types that the receiver can
        /// handle.
        /// </summary>
        public FileTypePlayer[] FileTypesPlayer
        {
            // Stays null when the resource has no file types, rather than becoming an empty array.
            // Null entries in the list also stay null.
            get
            {
                return ConvertValuesToArray(this.Resource.GetFileTypes(), ConvertWingToModel);
            }
        }

        public string ImageThumbprint
        {
            get
            {
                return this.Resource.GetImageThumbprint();
            }
        }

        public string FullIconHash
        {
            get
            {
                return this.Resource.GetFullIconHash();
            }
        }

        /// <summary>
        /// Gets the resource's display icon.  This is the icon that you'd normally
        /// use, e.g., displaying in a UI.
        /// </summary>
        public WingIcon DisplayIcon
        {
            get
            {
                return this.resource.GetDisplayIcon();
            }
        }

        /// <summary>
        /// Gets the resource's full icon data.
        /// </summary>
        public WingIcoData FullIconData
        {
            get
            {
                return this.resource.GetFullIconData();
            }
        }

        /// <summary>
        /// Returns an array of icons in different sizes.
        /// </summary>
        public WingIcon[] MultiImageIcon
        {
            get
            {
                return this.resource.GetMultiImageIcons();
            }
        }

        /// <summary>
        /// All of the keywords this resource has associated with it.
        /// </summary>
        public string[] Keywords
        {
            get
            {
                return this.resource.GetKeywords();
            }
        }

        /// <summary>
        /// Check if this resource has the specified keyword.
        /// </summary>
        /// <param name="keyword">The keyword to look for.</param>
        /// <returns>True if found, False otherwise.</returns>
        public bool HasKeyword(string keyword)
        {
            return this.resource.HasKeyword(keyword);
        }

        public PropertyValues Properties
        {
            get
            {
                return this.Resource.GetProperties();
            }
        }

        public int? SequenceNumber
        {
            get
            {
                return this.Resource.GetSequenceNumber();
            }
        }
        
        public string AccessUrl
        {
            get
            {
                return this.Resource.GetAccessUrl();
            }
        }

        public RadeLicenseType? RadeLicenseType
        {
            get
            {
                return ConvertWingToModel(this.Resource.GetRadeLicenseType());
            }
        }

        /// <summary>
        /// Returns the type of Rade offline mode this resource supports.
        /// </summary>
        public RadeOfflineMode? RadeOfflineMode
        {
            // The raw value is parsed as an XML enum name; a missing or unrecognised value is
            // returned as it comes out of the parser.
            get
            {
                return RadeOfflineModeParser.Parse(this.Resource.GetRadeOfflineMode());
            }
        }

        /// <summary>
        /// Indicates whether the resource has any client-hosted apps configured.
        /// </summary>
        public bool? HasClientHostedApps
        {
            get
            {
                return this.Resource.GetHasClientHostedApps();
            }
        }

        /// <summary>
        /// Gets a value indicating whether Windows Server OS VDA should be launched in multiple RTWI sessions.
        /// </summary>
        /// <remarks>
        /// This property is intended for supporting shared hosted applications. If false, RTWI
        /// mode will be shut down after the first connection.
        /// </remarks>
        public bool? UseRTWIMode
        {
            get
            {
                return this.Resource.GetUseRTWIMode();
            }
        }

        /// <summary>
        /// Gets a value indicating whether a connection bar should be displayed in the full-screen
        /// during desktop RTWI launches.
        /// </summary>
        public bool? UseConnectionBar
        {
            get
            {
                return this.Resource.GetUseConnectionBar();
            }
        }

        /// <summary>
        /// This property is plain state on the wrapper and is not written through to the Resource.
        /// </summary>
        public string RequestScope { get; set; }

        public string DesktopHostname
        {
            get
            {
                return this.Resource.GetDesktopHostName();
            }
            // This setter writes through to the underlying Resource, so it changes every wrapper
            // that shares that resource.
            set
            {
                this.Resource.SetDesktopHostname(value);
            }
        }

        public DesktopAssignmentType DesktopAssignmentType
        {
            get
            {
                return Resource.GetDesktopAssignmentType();
            }
            set
            {
                this.Resource.SetDesktopAssignmentType(value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null for null input, not an empty array, so callers can tell "absent" apart from
        /// "none".
        /// </summary>
        private static TResult[] ConvertValuesToArray<TSource, TResult>(IEnumerable<TSource> values, Func<TSource, TResult> converter)
        {
            return values != null ? values.Select(converter).ToArray() : null;
        }

        #region Wing to Model Converters

        /// <summary>
        /// Convert a Wing FileType to a FileTypePlayer.
        /// </summary>
        /// <param name="fileType">A Wing FileType to convert.</param>
        /// <returns>The converted FileTypePlayer.</returns>
        private static FileTypePlayer ConvertWingToModel(FileType fileType)
        {
            return fileType == null ? null : new FileTypePlayer
            {
                Name = fileType.Name,
                Description = fileType.Description,
                MimeTypes = fileType.SupportedMimeTypes,
                FileExtensions = fileType.SupportedExtensions,
                IsDefault = fileType.IsFarmDefault,
                Parameters = fileType.Parameters
            };
        }

        /// <summary>
        /// Converts from Wing StreamingLicenseType to ResourcesCommon RadeLicenseType
        /// </summary>
        /// <param name="value">The Wing StreamingLicenseType</param>
        /// <returns>The converted RadeLicenseType</returns>
        private static RadeLicenseType? ConvertWingToModel(StreamingLicenseType value)
        {
            // Any license type not listed here, like null, maps to null, not to a default.
            if (value == null)
            {
                return null;
            }
            
            if (StreamingLicenseType.ONLINE.Equals(value))
            {
                return Models.RadeLicenseType.Online;
            }
            if (StreamingLicenseType.OFFLINE.Equals(value))
            {
                return Models.RadeLicenseType.Offline;
            }
            if (StreamingLicenseType.ONLINE_STREAMING.Equals(value))
            {
                return Models.RadeLicenseType.OnlineStreaming;
            }
            if (StreamingLicenseType.OFFLINE_STREAMING.Equals(value))
            {
                return Models.RadeLicenseType.OfflineStreaming;
            }
            
            return null;
        }

        #endregion

        #endregion
    }
}
