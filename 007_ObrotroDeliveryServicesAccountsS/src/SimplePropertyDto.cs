/*
 * A name and value pair of strings that XmlSerializer writes as "name", then "value" elements.
 */
namespace Obrotro.DeliveryServices.AccountsService.Contract
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class SimplePropertyDto
    {
        [XmlElement("name", Order = 1)]
        public string Name { get; set; }

        [XmlElement("value", Order = 2)]
        public string Value { get; set; }
    }
}
