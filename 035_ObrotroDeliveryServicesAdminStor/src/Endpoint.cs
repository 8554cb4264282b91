/*
 * Plain data for one endpoint: an id, a URL and a list of capability strings, which stays null
 * until assigned.
 */
#region

using System.Collections.Generic;

#endregion

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public class Endpoint
    {
        #region Properties

        public string Id { get; set; }
        public string Url { get; set; }
        public List<string> Capabilities { get; set; }

        #endregion
    }
}
