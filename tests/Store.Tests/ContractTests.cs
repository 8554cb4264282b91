using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
using Obrotro.DeliveryServices.ResourcesHelpers;
using Xunit;

namespace Store.Tests
{
    /// <summary>
    /// The resources document the store writes and its clients read: each resource is a bag of
    /// values that the registered XML components (the common one and the subscriptions one) map
    /// to elements and attributes.
    /// </summary>
    public class ContractTests
    {
        [Fact]
        public void ResourcesDocumentRoundTripsTheRegisteredValuesAndDropsTheRest()
        {
            ResourcesSerialization.ClearComponents();
            ResourcesSerialization.AddComponent(new BaseResourcesXmlComponent());
            ResourcesSerialization.AddComponent(new BaseSubscriptionXmlComponent());

            var resource = new ResourceDto();
            resource.SetId("Farm1.Notepad");
            resource.SetTitle("Notepad & more");
            resource.SetLaunchIca(new LaunchIcaDto { Url = "http://127.0.0.1/resources/launch/ica" });
            resource.SetKeywords(new List<string> { "Auto", "Featured" });
            resource.SetSubscriptionStatus(SubscriptionStatusDto.Subscribed);
            resource.SetEnabled(null);
            resource["unregistered"] = "kept out of the document";
            var resources = new ResourcesDto(new[] { resource });
            resources.SetEnumerationResultType(EnumerationResultTypeDto.Partial);
            resources.SetSubscriptionsStatus(SubscriptionsStatusDto.Enabled);

            string xml = XmlFormatterUtilities.Format(resources);
            ResourcesDto read = ResourcesParser.ParseResources(xml);

            Assert.DoesNotContain("unregistered", xml);
            Assert.DoesNotContain("enabled>", xml);
            Assert.Equal(EnumerationResultTypeDto.Partial, read.GetEnumerationResultType());
            Assert.Equal(SubscriptionsStatusDto.Enabled, read.GetSubscriptionsStatus());
            ResourceDto readResource = Assert.Single(read.Resources);
            Assert.Equal("Farm1.Notepad", readResource.GetId());
            Assert.Equal("Notepad & more", readResource.GetTitle());
            Assert.Equal("http://127.0.0.1/resources/launch/ica", readResource.GetLaunchIca().Url);
            Assert.Equal(new[] { "Auto", "Featured" }, readResource.GetKeywords());
            Assert.Equal(SubscriptionStatusDto.Subscribed, readResource.GetSubscriptionStatus());
            Assert.Null(readResource.GetEnabled());
        }
    }
}
