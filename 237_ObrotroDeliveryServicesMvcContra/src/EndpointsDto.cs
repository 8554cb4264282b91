/*
 * XML root contract for a list of endpoints; cloning copies the list but shares its items.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Mvc.Contract
{
    [Serializable]
    [XmlRoot(ElementName = "endpoints", Namespace = EndpointsNamespace)]
    public class EndpointsDto : ICloneable
    {
        public const string EndpointsNamespace = "http://obrotro.com/deliveryservices/1-0/endpoints";
        
        /// <summary>
        /// With no array wrapper, each endpoint element sits directly under the endpoints root.
        /// </summary>
        [XmlElement("endpoint")]
        public List<EndpointDto> Endpoints { get; set; }

        public object Clone()
        {
            // The clone shares the same EndpointDto objects, so editing an item shows in both.
            return new EndpointsDto()
            {
                Endpoints = Endpoints == null ? null : new List<EndpointDto>(Endpoints)
            };
        }
    }
}
