/*
 * Holds one resolved endpoint and turns it into a PSObject with Id, Url and Capabilities note
 * properties, so scripts read AbsoluteUrl under the name Url.
 */
using System.Management.Automation;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.WebApplication.Installer
{
    public class Endpoint
    {
        public string Id { get; set; }

        public string AbsoluteUrl { get; set; }

        public List<string> Capabilities { get; set; }

        public PSObject ToPSObject()
        {
            var psObject = new PSObject();
            psObject.Properties.Add(new PSNoteProperty("Id", Id));
            psObject.Properties.Add(new PSNoteProperty("Url", AbsoluteUrl));
            psObject.Properties.Add(new PSNoteProperty("Capabilities", Capabilities));
            return psObject;
        }
    }
}
