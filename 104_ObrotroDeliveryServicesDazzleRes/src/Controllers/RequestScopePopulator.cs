namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Mvc.Route;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.DazzleResources.Contract;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;

    public class RequestScopePopulator : ResourcePopulator
    {
        public RequestScopePopulator(string controllerName, IRouteResolver routeResolver)
            : base(controllerName, routeResolver)
        {
        }
        
        public override void Populate(
            ControllerContext controllerContext, 
            List<ResourceWrapper> resourceInfos,
            ResourcesDto resourcesDto)
        {
            // When no resource has a request scope, the DTOs are left unchanged.
            if (resourceInfos.All(resourceInfo => string.IsNullOrEmpty(resourceInfo.RequestScope)))
            {
                return;
            }
            
            List<ResourceDto> resourceDtos = resourcesDto.Resources;

            // resourceInfos and resourcesDto.Resources are matched by index, so the DTO list must
            // be in the same order and at least as long as the wrapper list.
            for (int i = 0; i < resourceInfos.Count; i++)
            {
                ResourceWrapper resourceInfo = resourceInfos[i];
                ResourceDto resourceDto = resourceDtos[i];

                string scope = resourceInfo.RequestScope;
                
                if (!string.IsNullOrEmpty(scope))
                {
                    // Only the link and ICA launch URLs carry the scope; a missing URL is skipped
                    // inside UpdateUrlForScope.
                    UpdateUrlForScope(resourceDto.GetLink(), scope);
                    UpdateUrlForScope(resourceDto.GetLaunchIca(), scope);

                    // We never want to provide Rade or Machine poweroff urls with
                    // any requestScope applied to the resourceDto. Rade and Machine poweroff 
                    // uris don't map to a resource alone but refer to a resource that has been
                    // launched with the W3.
                    resourceDto.SetRade(null);
                    resourceDto.SetLaunchRade(null);
                    resourceDto.SetMachinePowerOff(null);
                    // Workflow and subscription data are also cleared for scoped resources, so
                    // clients get no subscription actions for them.
                    resourceDto.SetWorkflowEnabled(null);
                    resourceDto.SetSubscriptionActions(null);
                    resourceDto.SetSubscriptionData(null);
                    resourceDto.SetSubscriptionId(null);
                    resourceDto.SetSubscriptionStatus(null);
                    resourceDto.SetSubscriptionQuestionUrl(null);
                }
            }
        }

        private static void UpdateUrlForScope(UrlTypeDto urlTypeDto, string scope)
        {
            // A null DTO or an empty URL is left untouched, so no bare scope parameter is
            // appended.
            if (urlTypeDto == null || string.IsNullOrEmpty(urlTypeDto.Url))
            {
                return;
            }
            
            string existingUrl = urlTypeDto.Url;
            // The query separator is chosen from whether the URL already has a '?': for scope "a
            // b", "/launch" becomes "/launch?scope=a+b" and "/launch?x=1" becomes
            // "/launch?x=1&scope=a+b", since UrlEncode turns the space into '+'.
            bool doesUrlAlreadySupplyParameters = existingUrl.Contains("?");

            urlTypeDto.Url = existingUrl +
                (doesUrlAlreadySupplyParameters ? "&" : "?") +
                "scope=" + HttpUtility.UrlEncode(scope);
        }
    }
}
