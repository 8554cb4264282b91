/*
 * Request body that updates a subscription by its id: a subscriptionupdatebyid root with
 * subscriptionid, status and data elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [XmlRoot("subscriptionupdatebyid", Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions")]
    public class SubscriptionUpdateByIdDto
    {
        private const string RootElement = "subscriptionupdatebyid";
        private const string SubscriptionIdElement = "subscriptionid";
        private const string SecurityDataElement = "securitydata";
        private const string StatusElement = "status";

        [XmlElement(SubscriptionIdElement, Order = 1)]
        public string SubscriptionId { get; set; } 

        /// <summary>
        /// Order jumps from 1 to 3. Order only sets relative position, so the output is
        /// subscriptionid, then status, then data.
        /// </summary>
        [XmlElement(StatusElement, Order = 3)]
        public SubscriptionStatusDto Status { get; set; }

        [XmlArrayItem("property")]
        [XmlArray("data", Order = 4)]
        public List<SubscriptionPropertyDto> Data { get; set; }

        /// <summary>
        /// Reports whether Data is non-null. XmlIgnore keeps this flag out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool ShouldSerializeData
        {
            get
            {
                if (Data != null)
                    return true;

                return false;
            }
        }


    }
}
