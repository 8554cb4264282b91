/*
 * XML body for a subscriptionConflict: an optional reason attribute plus a data element holding
 * property elements. ShouldSerializeReason and ShouldSerializeProperties report whether each value
 * is non-null. They are marked XmlIgnore so they never appear in the XML themselves.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    [XmlRoot(ElementName = "subscriptionConflict", Namespace = "http://obrotro.com/delivery-services/2-0/subscriptions")]
    public class SubscriptionConflictDto : ICloneable
    {
        internal const string RootElement = "subscriptionConflict";

        internal const string ReasonAttribute = "reason";

        [XmlAttribute(ReasonAttribute)]
        public string Reason { get; set; }

        [XmlIgnore]
        public bool ShouldSerializeReason
        {
            get
            {
                if (Reason != null)
                    return true;


                return false;
            }
        }
                        
        [XmlArrayItem("property")]
        [XmlArray("data", Order = 1)]
        public List<SubscriptionPropertyDto> Properties { get; set; }

        [XmlIgnore]
        public bool ShouldSerializeProperties
        {
            get
            {
                if (Properties != null)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Strings are immutable, so sharing Reason is harmless. Only the list goes through
        /// CopyUtilities.CloneList.
        /// </summary>
        public object Clone()
        {
            return new SubscriptionConflictDto { Reason = Reason, Properties = CopyUtilities.CloneList(Properties) };
        }

    }
}
