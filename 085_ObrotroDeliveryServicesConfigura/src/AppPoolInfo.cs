/*
 * Describes an application pool: its name, identity account, SID, stopped flag and the sites that
 * use it.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class AppPoolInfo
    {
        /// <summary>
        /// Leaves Name and SitesInfo null. Only the public constructor creates an empty SitesInfo
        /// list.
        /// </summary>
        private AppPoolInfo()
        {
        }

        public AppPoolInfo(string appPoolName)
        {
            Name = appPoolName;
            SitesInfo = new List<AppPoolSiteInfo>();
        }

        public string Account { get; set; }
        public string Name { get; set; }
        public List<AppPoolSiteInfo> SitesInfo { get; set; }
        public string Sid { get; set; }
        public bool IsStopped { get; set; }
    }
}
