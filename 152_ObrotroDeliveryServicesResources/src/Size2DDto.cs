/*
 * Holds a width and a height as ordered integer elements, written as 0 when unset.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class Size2DDto
    {
        [XmlElement("width", Order = 1)]
        public int Width { get; set; }

        [XmlElement("height", Order = 2)]
        public int Height { get; set; }
    }
}
