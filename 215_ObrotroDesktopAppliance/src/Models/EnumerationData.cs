/*
 * Serializes as a desktops root with one desktop element per ResourceData; the constructor starts
 * the list empty, so callers can add to it without a null check.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DesktopAppliance.Models
{
    /// <summary>
    /// The desktops offered to the user.
    /// </summary>
    [XmlRoot("desktops")]
    public class EnumerationData
    {
        public EnumerationData()
        {
            Resources = new List<ResourceData>();
        }

        [XmlElement("desktop")]
        public List<ResourceData> Resources { get; set; }
    }
}
