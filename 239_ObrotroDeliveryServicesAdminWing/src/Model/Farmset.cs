using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    /// <summary>
    /// A named set of farms (delivery controllers) that a store enumerates its resources from.
    /// </summary>
    public class Farmset
    {
        private readonly List<FarmSettings> farms = new List<FarmSettings>();

        public string Name { get; set; }

        public List<FarmSettings> Farms
        {
            get { return farms; }
        }
    }
}
