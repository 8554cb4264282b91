/*
 * Plain data for one gateway, with its key, name, address, session options, and lists of StaUrls
 * and Hostnames.
 */
#region

using System.Collections.Generic;

#endregion

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public class Gateway
    {
        #region Properties
        public string Key { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }

        public List<string> StaUrls { get; private set; }

        public List<string> Hostnames { get; private set; }

        public bool EnableSessionReliability { get; set; }

        public bool UseTwoTickets { get; set; }


        #endregion
        /// <summary>
        /// Both lists are created here, and their setters are private, so they are never null and
        /// callers add items rather than replacing the lists.
        /// </summary>
        public Gateway()
        {
            this.StaUrls = new List<string>();
            this.Hostnames = new List<string>();
        }
    }
}
