namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;

    /// <summary>
    /// Defines a provider of Resources related information
    /// </summary>
    public interface IResourcePopulator : IDisposable
    {
        /// <summary>
        /// Populates a set of core resource information.
        /// </summary>
        /// <param name="controllerContext">controller context where the action/request was performed. It determining where the route came from.</param>
        /// <param name="resourceInfos">list of resources colleted on current request</param>
        /// <param name="resourcesDto">the object to which resource information needs to be populated</param>
        void Populate(ControllerContext controllerContext, List<ResourceWrapper> resourceInfos, ResourcesDto resourcesDto);
    }
}
