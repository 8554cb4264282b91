/*
 * Holds one file entry of a package metadata tree, serialized as name, authFlags and replicate
 * attributes.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Metadata
{
    [Serializable]
    public class FileDTO
    {
        /// <summary>
        /// These defaults remain when the XML omits an attribute.
        /// </summary>
        public FileDTO()
        {
            Name = "";
            AuthFlags = 0;
            Replicate = false;
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("authFlags")]
        public long AuthFlags { get; set; }

        [XmlAttribute("replicate")]
        public bool Replicate { get; set; }
    }
}
