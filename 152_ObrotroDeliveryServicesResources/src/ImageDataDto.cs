/*
 * Carries an image's size and depth as two integer XML attributes, size and depth, and can copy
 * itself.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class ImageDataDto : ICloneable
    {
        private const string SizeAttribute = "size";
        private const string DepthAttribute = "depth";

        #region ICloneable Members

        public object Clone()
        {
            // Both members are ints, so this copy shares nothing with the source.
            return new ImageDataDto { Size = Size, Depth = Depth };
        }

        #endregion

        [XmlAttribute(SizeAttribute)]
        public int Size { get; set; }

        [XmlAttribute(DepthAttribute)]
        public int Depth { get; set; }
    }
}
