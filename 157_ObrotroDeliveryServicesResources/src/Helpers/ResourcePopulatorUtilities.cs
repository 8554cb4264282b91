/*
 * Builds the resource DTOs sent to clients by creating one empty ResourceDto per resource wrapper,
 * in the same order, and letting each populator fill in its part. All populators share the same
 * ResourcesDto and wrapper list and run in enumeration order, so a later populator sees what
 * earlier ones wrote. The populators are disposed in a finally block once conversion ends, whether
 * it succeeded or threw. ConvertResource reuses the same path for a single wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    public static class ResourcePopulatorUtilities
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public static ResourcesDto ConvertResources(ControllerContext controllerContext,
            IEnumerable<IResourcePopulator> populators, IEnumerable<ResourceWrapper> resourceWrappers)
        {
            // Argument checks run before the try block, so a null argument throws without
            // disposing the populators.
            if (controllerContext == null)
            {
                throw new ArgumentNullException("controllerContext");
            }

            if (populators == null)
            {
                throw new ArgumentNullException("populators");
            }

            if (resourceWrappers == null)
            {
                throw new ArgumentNullException("resourceWrappers");
            }

            try
            {
                // The wrappers are materialised once, so the DTO count and every populator work
                // from the same list.
                var resourceWrappersList = resourceWrappers.ToList();

                // Create empty resource list
                var resourceDtos = Enumerable.Range(1, resourceWrappersList.Count).Select(i => new ResourceDto()).ToList();
                // The DTO list lines up index by index with the wrapper list: three wrappers give
                // three empty DTOs at positions 0 to 2, and an empty input gives an empty
                // ResourcesDto.
                var resources = new ResourcesDto(resourceDtos);

                // Populate DTOs in enlisted populators            
                foreach (var populator in populators)
                {
                    populator.Populate(controllerContext, resourceWrappersList, resources);
                }
                return resources;
            }
            finally
            {
                DisposePopulators(populators);
            }

        }

        public static ResourceDto ConvertResource(ControllerContext controllerContext, IEnumerable<IResourcePopulator> populators, ResourceWrapper resourceWrapper)
        {
            if (controllerContext == null)
            {
                throw new ArgumentNullException("controllerContext");
            }

            if (populators == null)
            {
                throw new ArgumentNullException("populators");
            }

            if (resourceWrapper == null)
            {
                throw new ArgumentNullException("resourceWrapper");
            }

            // ConvertResources disposes the populators, so they cannot be reused after this call;
            // index 0 is the DTO for the single wrapper.
            return ConvertResources(controllerContext, populators, new[] {resourceWrapper}).Resources[0];
        }

        private static void DisposePopulators(IEnumerable<IResourcePopulator> populators)
        {
            foreach (var populator in populators)
            {
                try
                {
                    // Each dispose failure is logged and swallowed, so the remaining populators
                    // are still disposed and the original result or exception is not replaced.
                    populator.Dispose();
                }
                catch (Exception ex)
                {
                    Tracer.WriteWarning("Error disposing of populator: {0}", ex);
                }
            }
        }
    }
}
