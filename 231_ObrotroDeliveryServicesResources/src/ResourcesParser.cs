/*
 * Turns resource XML, given as a string or a stream, into a single ResourceDto or a ResourcesDto
 * by passing it to XmlParser, after first registering two XML components with
 * ResourcesSerialization.
 */
namespace Obrotro.DeliveryServices.ResourcesHelpers
{
    using System.IO;

    using Obrotro.DeliveryServices.DazzleResources.Contract;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

    public static class ResourcesParser
    {
        /// <summary>
        /// The runtime runs this static constructor once, before the first call to any parse method
        /// here, so both components are registered before any parsing starts.
        /// </summary>
        static ResourcesParser()
        {
            ResourcesSerialization.AddComponent(new BaseResourcesXmlComponent());
            ResourcesSerialization.AddComponent(new BaseSubscriptionXmlComponent());
        }

        public static ResourceDto ParseResource(string resourceXml)
        {
            return XmlParser<ResourceDto>.Parse(resourceXml);
        }

        /// <summary>
        /// The caller keeps ownership of the stream, which stays open after parsing because
        /// XmlParser's reader settings leave CloseInput at its default of false.
        /// </summary>
        public static ResourceDto ParseResource(Stream resourceXmlStream)
        {
            return XmlParser<ResourceDto>.Parse(resourceXmlStream);
        }

        public static ResourcesDto ParseResources(string resourcesXml)
        {
            return XmlParser<ResourcesDto>.Parse(resourcesXml);
        }

        public static ResourcesDto ParseResources(Stream resourcesXmlStream)
        {
            return XmlParser<ResourcesDto>.Parse(resourcesXmlStream);
        }
    }
}
