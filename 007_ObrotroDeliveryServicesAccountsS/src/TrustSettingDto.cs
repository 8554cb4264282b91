/*
 * A named trust setting holding a TrustValueDto, serialized as "name", then "value" elements.
 */
namespace Obrotro.DeliveryServices.AccountsService.Contract
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class TrustSettingDto
    {
        [XmlElement("name", Order = 1)]
        public string Name { get; set; }

        [XmlElement("value", Order = 2)]
        public TrustValueDto Value { get; set; }
    }
}
