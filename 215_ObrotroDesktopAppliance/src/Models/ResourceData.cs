using System.Xml.Serialization;

namespace Obrotro.DesktopAppliance.Models
{
    /// <summary>
    /// A desktop as the choices page lists it.
    /// </summary>
    public class ResourceData
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("iconId")]
        public string IconId { get; set; }
    }
}
