/*
 * Plain data holder with two settings, both kept as strings rather than as booleans.
 */
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    public class MscFileData
    {
        public string ConsoleEnabled { get; set; }
        public string RalveVanSideBySideDeployment { get; set; }
    }
}
