/*
 * Checks the resources XML contract from both sides. The first test registers XML components in
 * the process-wide serialisation registry, formats a populated ResourcesDto and parses it back.
 * The other three tests drive single readers or the clone directly: XmlReader instances start on
 * the element under test, and the tests then check what was read and where the reader stopped.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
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
            // The component registry is shared by the whole process, so it is reset before the two
            // components are added; which values reach the document depends on exactly this set.
            ResourcesSerialization.ClearComponents();
            ResourcesSerialization.AddComponent(new BaseResourcesXmlComponent());
            ResourcesSerialization.AddComponent(new BaseSubscriptionXmlComponent());

            var resource = new ResourceDto();
            resource.SetId("Farm1.Notepad");
            resource.SetTitle("Notepad & more");
            resource.SetLaunchIca(new LaunchIcaDto { Url = "http://127.0.0.1/resources/launch/ica" });
            resource.SetKeywords(new List<string> { "Auto", "Featured" });
            resource.SetSubscriptionStatus(SubscriptionStatusDto.Subscribed);
            // A null value is expected to be left out: the asserts below find no enabled tag and
            // read GetEnabled back as null.
            resource.SetEnabled(null);
            // A key that no registered component maps, so it must not appear anywhere in the
            // formatted text.
            resource["unregistered"] = "kept out of the document";
            var resources = new ResourcesDto(new[] { resource });
            resources.SetEnumerationResultType(EnumerationResultTypeDto.Partial);
            resources.SetSubscriptionsStatus(SubscriptionsStatusDto.Enabled);

            // Formatting and then parsing covers the full path from the store's writer to a
            // client's reader.
            string xml = XmlFormatterUtilities.Format(resources);
            ResourcesDto read = ResourcesParser.ParseResources(xml);

            Assert.DoesNotContain("unregistered", xml);
            Assert.DoesNotContain("enabled>", xml);
            Assert.Equal(EnumerationResultTypeDto.Partial, read.GetEnumerationResultType());
            Assert.Equal(SubscriptionsStatusDto.Enabled, read.GetSubscriptionsStatus());
            ResourceDto readResource = Assert.Single(read.Resources);
            Assert.Equal("Farm1.Notepad", readResource.GetId());
            // The ampersand must be escaped on write and restored on read for this to match.
            Assert.Equal("Notepad & more", readResource.GetTitle());
            Assert.Equal("http://127.0.0.1/resources/launch/ica", readResource.GetLaunchIca().Url);
            Assert.Equal(new[] { "Auto", "Featured" }, readResource.GetKeywords());
            Assert.Equal(SubscriptionStatusDto.Subscribed, readResource.GetSubscriptionStatus());
            Assert.Null(readResource.GetEnabled());
        }

        [Fact]
        public void IndentedPropertyListReadsEveryItem()
        {
            const string ns = "http://obrotro.com/delivery-services/2-0/resources";
            // The arguments are the namespace, the list element's name and each item's element
            // name.
            var handler = new DtosXmlValueHandler<PropertyDto>(ns, "properties", "property");
            // The newlines and indentation put whitespace text nodes between the items, and every
            // item must still be read.
            var reader = XmlReader.Create(new StringReader("<properties xmlns=\"" + ns + "\">\n  <property propertyId=\"a\"><value>1</value></property>\n  <property propertyId=\"b\"><value>2</value></property>\n</properties>"));
            // MoveToContent skips to the properties element itself, which is where ReadFromXml is
            // expected to start.
            reader.MoveToContent();

            // ReadFromXml returns object, so the list is cast back to its concrete type.
            var properties = (List<PropertyDto>)handler.ReadFromXml(reader, null);

            Assert.Equal(new[] { "a", "b" }, properties.Select(p => p.Name));
        }

        [Fact]
        public void ClonedAccessOneTimeTicketIsAnAccessOneTimeTicket()
        {
            var ticket = new AccessOneTimeTicketDto { Url = "http://127.0.0.1/resources/sso" };

            object typed = ticket.Clone();
            // Cloning through ICloneable checks the interface path, which must give the same
            // concrete type as the typed call above.
            var cloned = Assert.IsType<AccessOneTimeTicketDto>(((System.ICloneable)ticket).Clone());

            Assert.IsType<AccessOneTimeTicketDto>(typed);
            Assert.Equal(ticket.Url, cloned.Url);
        }

        [Fact]
        public void EmptyResourcesElementLeavesTheParentsNextNode()
        {
            // The resources element is self-closing and has a sibling after it, so a reader that
            // consumes too much or too little ends on the wrong node.
            var reader = XmlReader.Create(new StringReader("<wrapper><resources xmlns=\"http://obrotro.com/delivery-services/2-0/resources\"/><after/></wrapper>"));
            // Consumes the wrapper start tag, leaving the reader on the empty resources element.
            reader.ReadStartElement("wrapper");
            var resources = new ResourcesDto();

            resources.ReadXml(reader);

            Assert.Empty(resources.Resources);
            // After ReadXml the reader must sit on the following sibling, showing the empty
            // element was consumed exactly once.
            Assert.Equal("after", reader.LocalName);
        }
    }
}
