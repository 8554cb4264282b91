using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using ImageFormat = Obrotro.DeliveryServices.ResourcesCommon.Models.ImageFormat;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    /// <summary>
    /// Base implementation of a resource populator.  This class takes care of populating the basic
    /// elements of the resource as well as providing several helper methods that are likely to be
    /// repeatedly used in implementations of the populator.
    /// </summary>
    [Localizable(false)]
    public abstract class ResourcePopulator : IResourcePopulator, IDisposable
    {
        private const string TreatAsAppKeyword = "TreatAsApp";

        /// <summary>
        /// Index action name
        /// </summary>
        protected static readonly string IndexAction = "Index";

        /// <summary>
        /// Image action name
        /// </summary>
        protected static readonly string ImageAction = "Image";

        /// <summary>
        /// Ico action name.
        /// </summary>
        protected static readonly string IconAction = "Ico";

        /// <summary>
        /// Launch ICA action name.
        /// </summary>
        protected static readonly string LaunchIcaAction = "LaunchIca";

        /// <summary>
        /// Launch Remote Access action name.
        /// </summary>
        protected static readonly string LaunchRadeAction = "LaunchRade";

        /// <summary>
        /// Desktop Delivery specific option: Machine Power Off action.
        /// </summary>
        protected static readonly string MachinePowerOffAction = "MachinePowerOff";

        /// <summary>
        /// Desktop Delivery specific option: Assign Desktop action.
        /// </summary>
        protected static readonly string AssignDesktopAction = "AssignDesktop";

        /// <summary>
        /// Images depth route key name.
        /// </summary>
        protected static readonly string ImagesDepthKey = "depth";

        /// <summary>
        /// Images size route key name.
        /// </summary>
        protected static readonly string ImagesSizeKey = "size";

        /// <summary>
        /// Thumbprint route key name.
        /// </summary>
        protected static readonly string ThumbprintRouteKey = "thumbprint";

        /// <summary>
        /// Id route key name.
        /// </summary>
        protected static readonly string IdRouteKey = "id";

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcePopulator" /> class.
        /// </summary>
        /// <remarks>
        /// Since all populators generated URLs will most likely share the same controller name, that value has been made a
        /// parameter of this constructor.  If the generated URLs end up being different, they can be specified as needed..
        /// </remarks>
        /// <param name="controllerName">Name of the controller used to generate the resource action links.</param>
        /// <param name="routeResolver">Used to generate routes for actions.</param>
        protected ResourcePopulator(string controllerName, IRouteResolver routeResolver)
        {
            // The controller name and resolver are stored unchecked; a null resolver only fails
            // once an action URL is built.
            this.ControllerName = controllerName;
            this.RouteResolver = routeResolver;
        }

        /// <summary>
        /// Gets the name of the controller to use when creating action links.
        /// </summary>
        protected string ControllerName { get; private set; }

        /// <summary>
        /// Gets the route resolver.
        /// </summary>
        protected IRouteResolver RouteResolver { get; private set; }


        /// <summary>
        /// Populates the identifier of the specified resource.
        /// </summary>
        /// <param name="resource">The resource to update.</param>
        /// <param name="resourceInfo">Information about the resource.</param>
        protected static void PopulateId(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetId(resourceInfo.Id);
        }

        /// <summary>
        /// Populates the specified resource with a value indicating whether it is an aggregated resource.
        /// </summary>
        /// <param name="resource">The resource to update.</param>
        /// <param name="resourceInfo">Information about the resource.</param>
        protected void PopulateAggregatedResource(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetAggregatedResource(resourceInfo.IsAggregatedResource);
        }

        /// <summary>
        /// Populates the publisher resource identifier.
        /// </summary>
        /// <param name="resource">The resource to update.</param>
        /// <param name="resourceInfo">Information about the resource.</param>
        protected void PopulatePublisherResourceId(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetPublisherResourceId(resourceInfo.PublisherResourceId);
        }

        /// <summary> 
        /// Populates the name of the publisher.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="resourceInfo">The resource information.</param>
        protected void PopulatePublisherName(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetPublisherName(resourceInfo.PublisherName);
        }

        /// <summary>
        /// Populates the specified resource.
        /// </summary>
        /// <param name="resource">The resource to update.</param>
        /// <param name="resourceInfo">Information about the resource.</param>
        protected static void PopulateType(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            // A resource tagged with the TreatAsApp keyword is reported with the application type
            // name whatever its real type, so clients handle it as an application.
            var resourceTypeName = resourceInfo.HasKeyword(TreatAsAppKeyword) ? "Obrotro.MPS.Application" : resourceInfo.ResourceType;

            resource.SetResourceType(resourceTypeName);
        }

        /// <summary>
        /// Populates the specified resource.
        /// </summary>
        /// <param name="resource">The resource to update.</param>
        /// <param name="resourceInfo">Information about the resource.</param>
        protected static void PopulateClientTypes(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            var clientTypes = resourceInfo.ClientTypes;
            // A null client type collection leaves the resource untouched rather than setting an
            // empty list.
            if (clientTypes != null)
            {
                // The collection is copied first, so the insert below never changes the wrapper's
                // own collection.
                var clientTypesList = clientTypes.ToList();
                // A list holding Rdp but not Ica30 gets Ica30 put at the front, so the result for
                // [Rdp] is [Ica30, Rdp]. A list that already has Ica30 keeps its order.
                if (clientTypesList.Contains(ClientTypes.Rdp) && !clientTypesList.Contains(ClientTypes.Ica30))
                {
                    // If the list contains rdp and not ica30 then add ica30 as well
                    clientTypesList.Insert(0, ClientTypes.Ica30);
                }
                resource.SetClientTypes(clientTypesList);
            }
        }

        /// <summary>
        /// Populates the specified resource.
        /// </summary>
        /// <param name="resource">The resource to update.</param>
        /// <param name="resourceInfo">Information about the resource.</param>
        protected static void PopulateName(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetTitle(resourceInfo.DisplayName);
        }

        /// <summary>
        /// Populates the specified resource.
        /// </summary>
        /// <param name="resource">The resource to update.</param>
        /// <param name="resourceInfo">Information about the resource.</param>
        protected static void PopulatePath(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetPath(resourceInfo.DisplayPath);
        }

        /// <summary>
        /// Populates the specified resource.
        /// </summary>
        /// <param name="resource">The resource to update.</param>
        /// <param name="resourceInfo">Information about the resource.</param>
        protected static void PopulateDescription(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetSummary(resourceInfo.Description);
        }

        /// <summary>
        /// Populates the resource for the music resources which have PlaysFileExtensions.
        /// </summary>
        /// <param name="resource">The resource to update.</param>
        /// <param name="resourceInfo">Information about the resource.</param>
        protected static void PopulatePlaysFileExtensions(ResourceDto resource, ResourceWrapper resourceInfo)
        {
            resource.SetPlaysFileTypes(ToList(resourceInfo.FileTypesPlayer, ConvertFileType));
        }

        /// <summary>
        /// Converts from a wing file type player model file type to a dto equivalant.
        /// </summary>
        /// <param name="fileType">The wing file type.</param>
        /// <returns>
        /// The dto equivalent of the wing type.
        /// </returns>
        protected static FileTypeDto ConvertFileType(FileTypePlayer fileType)
        {
            // A null file type maps to null, so the list built by ToList may hold null entries.
            if (fileType == null)
                return null;
            return new FileTypeDto
            {
                Name = fileType.Name,
                Description = fileType.Description,
                FileExtensions = fileType.FileExtensions.CloneList(),
                MimeTypes = fileType.MimeTypes.CloneList(),
                Parameters = fileType.Parameters,
                IsDefault = fileType.IsDefault
            };
        }

        /// <summary>
        /// Converts the specified image to an equivalent image containing size and depth information.
        /// </summary>
        /// <param name="imageMetaData">The image to convert.</param>
        /// <returns>The converted image.</returns>
        protected static ImageDataDto ConvertImage(ImageMetaData imageMetaData)
        {
            if (imageMetaData == null) return null;
            return new ImageDataDto
            {
                Size = imageMetaData.Size,
                Depth = imageMetaData.ColorDepth,
            };
        }

        /// <summary>
        /// Converts the enumeration value from the models namespace to the dto namespace.
        /// </summary>
        /// <param name="imageFormat">The image format to convert.</param>
        /// <returns>The dto format value.</returns>
        protected static Contract.DataTransferObjects.ImageFormatDto ConvertImage(ImageFormat imageFormat)
        {
            // Icon and any unlisted format map to Ico, and Bmp maps to None, so adding a model
            // format without a case here silently reports it as Ico.
            switch (imageFormat)
            {
                case ImageFormat.Icon:
                    return ImageFormatDto.Ico;
                case ImageFormat.Bmp:
                    return ImageFormatDto.None;
                case ImageFormat.Thumbnail:
                    return ImageFormatDto.Thumbnail;
                default:
                    return ImageFormatDto.Ico;
            }
        }

        /// <summary>
        /// Creates the hint used to automatically map routes from actions.
        /// </summary>
        /// <param name="controllerName">Name of the controller.</param>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="additionalValues">The additional values to include in the hint.</param>
        /// <returns>A string that specifies the action.</returns>
        protected static string CreateActionHint(string controllerName, string actionName, params string[] additionalValues)
        {
            // With no extra values the hint is "Controller.Action". With values "a" and "b" it
            // becomes "Controller.Action.a.b".
            string additionalKeys = String.Empty;
            if (additionalValues != null && additionalValues.Length > 0)
            {
                additionalKeys = "." + String.Join(".", additionalValues);
            }
            return String.Format("{0}.{1}{2}", controllerName, actionName, additionalKeys);
        }

        /// <summary>
        /// Creates the action URL.
        /// </summary>
        /// <param name="values">The route values.</param>
        /// <param name="hint">The hint.</param>
        /// <returns>The string representation of the URL.</returns>
        protected string ActionUrl(RouteValueDictionary values, string hint)
        {
            return RouteResolver.ResolveRoute(values, hint);
        }

        /// <summary>
        /// Creates the action URL.
        /// </summary>
        /// <param name="values">The route values.</param>
        /// <param name="hint">The hint.</param>
        /// <returns>The string representation of the URL.</returns>
        protected string ActionUrl(IDictionary<string, object> values, string hint)
        {
            // Dictionary values are turned into route values before resolving, so both overloads
            // go through the same resolver call.
            return ActionUrl(RouteValueUtilities.CreateActionRouteValues(values), hint);
        }

        /// <summary>
        /// Creates the action URL.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="action">The action.</param>
        /// <param name="hint">The hint.</param>
        /// <returns>The string representation of the URL.</returns>
        protected string ActionUrl(string controller, string action, string hint)
        {
            return ActionUrl(RouteValueUtilities.CreateActionRouteValues(controller, action), hint);
        }

        /// <summary>
        /// Converts a given enumerable object to a list.
        /// </summary>
        /// <typeparam name="T">The type to convert.</typeparam>
        /// <param name="values">The values to convert.</param>
        /// <returns>A list containing the converted values.</returns>
        protected static List<T> ToList<T>(IEnumerable<T> values)
        {
            // Null input gives null rather than an empty list, so callers can tell a missing
            // collection from an empty one.
            if (values == null)
            {
                return null;
            }

            return values.ToList();
        }

        /// <summary>
        /// Converts a given enumerable object to a list.
        /// </summary>
        /// <typeparam name="T1">The type of object contained in the source collection.</typeparam>
        /// <typeparam name="T2">The type of object to convert the collection to.</typeparam>
        /// <param name="values">The values to convert.</param>
        /// <param name="conversionFunction">The conversion function to use when converting.</param>
        /// <returns>A list containing the converted values.</returns>
        protected static List<T2> ToList<T1, T2>(IEnumerable<T1> values, Func<T1, T2> conversionFunction)
        {
            // Null input gives null, and the conversion function is only run when the list is
            // materialised here.
            if (values == null)
            {
                return null;
            }

            return values.Select(conversionFunction).ToList();
        }

        /// <summary>
        /// Converts a given enumerable object to an array.
        /// </summary>
        /// <typeparam name="T1">The type of object contained in the source collection.</typeparam>
        /// <typeparam name="T2">The type of object to convert the collection to.</typeparam>
        /// <param name="values">The values to convert.</param>
        /// <param name="conversionFunction">The conversion function to use when converting.</param>
        /// <returns>A array containing the converted values.</returns>
        protected static T2[] ToArray<T1, T2>(IEnumerable<T1> values, Func<T1, T2> conversionFunction)
        {
            // Null input gives null, not an empty array.
            if (values == null)
            {
                return null;
            }

            return values.Select(conversionFunction).ToArray();
        }

        #region IResourcePopulator Members

        /// <summary>
        /// Populates the specified resource.
        /// </summary>
        /// <param name="controllerContext">The controller context.</param>
        /// <param name="resourceInfos">The information about the various formats of the resource.</param>
        /// <param name="resourcesDto">The resources dto.</param>
        public abstract void Populate(ControllerContext controllerContext, List<ResourceWrapper> resourceInfos,ResourcesDto resourcesDto);
        #endregion

        /// <summary>Clean up</summary>
        public virtual void Dispose()
        {
        }
    }
}
