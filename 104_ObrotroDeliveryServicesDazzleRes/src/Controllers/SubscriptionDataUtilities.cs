using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Workflow;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{

    /// <summary>
    /// Static class for dealing with Converting subscription properties between different forms.
    /// </summary>
    public static class SubscriptionDataUtilities
    {
        /// <summary>
        /// Converts a status string to a subscription status.
        /// </summary>
        /// <param name="status">The status.</param>
        public static SubscriptionStatusDto ConvertStatusStringToDto(string status)
        {
            SubscriptionStatusDto subscriptionStatus;

            // Null, empty and unrecognised strings all map to Pending rather than failing, so a
            // bad stored status never throws. For example "SUBSCRIBED" gives Subscribed because
            // matching ignores case, while "installed" gives Pending because it is not in the
            // lookup.
            if (string.IsNullOrEmpty(status) || !statusLookup.TryGetValue(status, out subscriptionStatus))
            {
                subscriptionStatus = SubscriptionStatusDto.Pending;
            }

            return subscriptionStatus;
        }

        /// <summary>
        /// Converts a SubscriptionPropertiesDto to Model SubscriptionPropertiesModel.
        /// </summary>
        /// <param name="dto">Dto to convert to a Model</param>
        /// <returns>SubscriptionPropertiesModel - Return Model converted from DTO</returns>
        public static SubscriptionProperties ConvertToModel(SubscriptionPropertiesDto dto)
        {
            // A DTO with a null property list gives an empty model rather than null, so only a
            // null DTO yields null.
            return dto != null
                       ? ConvertToModel(dto.Properties ?? new List<SubscriptionPropertyDto>())
                       : null;
        }

        /// <summary>
        /// Converts a list of SubscriptionPropertyDto to Model SubscriptionPropertiesModel.
        /// </summary>
        /// <param name="dtos">Dto set to convert to a Model</param>
        /// <returns>SubscriptionPropertiesModel - Model converted from DTOs</returns>
        public static SubscriptionProperties ConvertToModel(List<SubscriptionPropertyDto> dtos)
        {
            if (dtos == null)
                return null;

            var model = new SubscriptionProperties();
            // Each entry is passed to AddProperty in list order; a null entry in the list would
            // fail on dereference.
            foreach (SubscriptionPropertyDto dto in dtos)
            {
                SubscriptionProperty property = ConvertToModel(dto);
                model.AddProperty(property);
            }
            return model;
        }

        /// <summary>
        /// Converts a SubscriptionPropertyDto into a subscription proprty model.
        /// </summary>
        private static SubscriptionProperty ConvertToModel(SubscriptionPropertyDto propertyDto)
        {
            // The values list is shared, not copied, so later changes to the DTO's list show
            // through the model.
            return new SubscriptionProperty
                   {
                       Key = propertyDto.PropertyKey,
                       Values = propertyDto.Values
                   };
        }

        /// <summary>
        /// Converts a Model SubscriptionPropertiesModel to DTO.
        /// </summary>
        /// <param name="model">Model to convert to a DTO</param>
        /// <returns>SubscriptionPropertiesDto - Return DTO converted from Model</returns>
        public static SubscriptionPropertiesDto ConvertToDto(SubscriptionProperties model)
        {
            if (model == null)
            {
                return null;
            }

            // Produces an empty list, not null, when the model has no properties.
            var dtos = model.Properties.Select(ConvertToDto).ToList();

            return new SubscriptionPropertiesDto { Properties = dtos };
        }

        /// <summary>
        /// Converts a Model to DTOs.
        /// </summary>
        /// <param name="properties">Model to convert to a DTOs</param>
        /// <returns>SubscriptionPropertyDto - Return DTOs converted from Model. May return null.</returns>
        public static List<SubscriptionPropertyDto> ConvertToDtos(ImmutableStringProperties properties)
        {
            return properties != null
                       ? ConvertToDtos(properties.ToDictionary())
                       : null;
        }

        /// <summary>
        /// Converts dictionary of properties Model to Subscription Property DTOs.
        /// </summary>
        /// <param name="properties">Model to convert to a DTOs</param>
        /// <returns>List of SubscriptionPropertyDto - Return DTOs converted from Model. May return null.</returns>
        public static List<SubscriptionPropertyDto> ConvertToDtos(Dictionary<string, List<string>> properties)
        {
            if (properties == null)
            {
                return null;
            }

            // Each key becomes one DTO, and its value list is passed on as is rather than copied.
            return properties.Select(pair => new SubscriptionPropertyDto(pair.Key, pair.Value)).ToList();
        }

        /// <summary>
        /// Converts a subscription property into a subscription property DTO.
        /// </summary>
        /// <param name="modelProperty">The property.</param>
        private static SubscriptionPropertyDto ConvertToDto(SubscriptionProperty modelProperty)
        {
            return new SubscriptionPropertyDto
                   {
                       PropertyKey = modelProperty.Key,
                       Values = modelProperty.Values
                   };
        }

        /// <summary>
        /// Serializes subscription properties to XML.
        /// </summary>
        /// <param name="modelData">The model Data.</param>
        public static string Serialize(SubscriptionProperties modelData)
        {
            if (modelData == null)
            {
                return null;
            }

            // The string is read only after the XML writer is disposed, so all output has been
            // flushed into it.
            using (System.IO.TextWriter stringWriter = new System.IO.StringWriter())
            {
                using (var writer = new System.Xml.XmlTextWriter(stringWriter))
                {
                    var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                    // Binds the default namespace with an empty prefix so elements are written
                    // without a prefix; Deserialise expects the same namespace.
                    ns.Add(string.Empty, "http://obrotro.example/delivery-services/2-0/subscriptions");
                    SubscriptionPropertiesXmlSerializer.Serialize(writer, modelData, ns);
                }
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Deserialize subscription properties from xml.
        /// </summary>
        /// <param name="subscriptionMetadata">The serialized XML.</param>
        public static SubscriptionProperties Deserialise(string subscriptionMetadata)
        {
            // Empty text gives null, matching Serialize's null output for a null model.
            if (string.IsNullOrEmpty(subscriptionMetadata))
                return null;

            using (System.IO.TextReader reader = new System.IO.StringReader(subscriptionMetadata))
            {
                using (var xmlReader = new System.Xml.XmlTextReader(reader))
                {
                    // DTD processing is prohibited and external resolution is switched off, so the
                    // stored text cannot pull in entity definitions or outside resources while
                    // parsing.
                    xmlReader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                    xmlReader.XmlResolver = null;
                    return (SubscriptionProperties)SubscriptionPropertiesXmlSerializer.Deserialize(xmlReader);
                }
            }
        }

        /// <summary>
        /// Built once and reused; constructing an XmlSerializer generates code, so per-call
        /// creation would be costly.
        /// </summary>
        private static readonly System.Xml.Serialization.XmlSerializer SubscriptionPropertiesXmlSerializer = 
            new System.Xml.Serialization.XmlSerializer(typeof (SubscriptionProperties));

        /// <summary>
        /// Case-insensitive keys; Installed has no string form here, so a status string can never
        /// convert to Installed.
        /// </summary>
        private static readonly Dictionary<string, SubscriptionStatusDto> statusLookup = 
            new Dictionary<string, SubscriptionStatusDto>(StringComparer.OrdinalIgnoreCase)
                                      {
                                         {"unsubscribed", SubscriptionStatusDto.Unsubscribed},
                                         {"subscribed", SubscriptionStatusDto.Subscribed},
                                         {"pending", SubscriptionStatusDto.Pending},
                                         {"approved", SubscriptionStatusDto.Approved},
                                         {"denied", SubscriptionStatusDto.Denied}
                                      };
    }
}
