/*
 * Holds one IIS site with its id, name, applications and bindings. The two lists are created once
 * and exposed directly for callers to fill.
 */
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Utils.IIS
{
    public class IISSite
    {
        private readonly List<IISApplication> applications = new List<IISApplication>();
        private readonly List<IISBinding> bindings = new List<IISBinding>();

        public virtual long Id { get; set; }
        public virtual string Name { get; set; }

        public List<IISApplication> Applications
        { 
            get { return applications; }
        }

        public List<IISBinding> Bindings 
        {
            get { return bindings; }
        }

        /// <summary>
        /// Picks the first HTTPS binding, else the first HTTP one, else null; a site bound on HTTP
        /// and then HTTPS still yields the HTTPS binding.
        /// </summary>
        public virtual IISBinding GetPreferedBinding()
        {
            var selectedBinding = Bindings.FirstOrDefault(binding => binding.Protocol == Protocol.HTTPS);
            if (selectedBinding == null)
            {
                selectedBinding = Bindings.FirstOrDefault(binding => binding.Protocol == Protocol.HTTP);
            }

            return selectedBinding;
        }
    }
}
