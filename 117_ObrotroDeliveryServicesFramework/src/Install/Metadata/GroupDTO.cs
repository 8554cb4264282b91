/*
 * Holds a group name and description as XML attributes. Both start as empty strings, so missing
 * attributes read as empty, not null.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Metadata
{
    [Serializable]
    public class GroupDTO
    {
        public GroupDTO()
        {
            Name = string.Empty;
            Description = string.Empty;
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("description")]
        public string Description { get; set; }
    }
}
