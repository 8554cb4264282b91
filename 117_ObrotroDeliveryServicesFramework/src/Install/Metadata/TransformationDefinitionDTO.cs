/*
 * Describes one transformation as four XML attributes: the target file, the transform file, and
 * the from and to version strings. Each defaults to an empty string, so a deserialized entry that
 * lacks an attribute holds an empty string rather than null.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Metadata
{
    [Serializable]
    public class TransformationDefinitionDTO
    {
        public TransformationDefinitionDTO()
        {
            TargetFile = string.Empty;
            TransformFile = string.Empty;
            FromVersion = string.Empty;
            ToVersion = string.Empty;
        }

        [XmlAttribute(AttributeName = "targetFile")]
        public string TargetFile { get; set; }

        [XmlAttribute(AttributeName = "transformFile")]
        public string TransformFile { get; set; }

        [XmlAttribute(AttributeName = "fromVersion")]
        public string FromVersion { get; set; }

        [XmlAttribute(AttributeName = "toVersion")]
        public string ToVersion { get; set; }
    }
}
