using System;
using System.Management.Automation;

namespace Obrotro.GroupPolicy.Filters
{
    /// <summary>
    /// Defines the cmdlet parameters for both Obrotro-DesktopGroupFilter and Obrotro-DeliveryGroupFilter.
    /// </summary>
    public class RalveVanFilterParameters
    {
        /// <summary>
        /// The format of the filter expression.
        /// </summary>
        [FilterValueParameter]
        [Parameter(Mandatory = false, Position = 10)]
        public string FilterValue { get; set; }

        /// <summary>
        /// Pipeline objects that carry a Uuid property bind to this parameter by name.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipelineByPropertyName = true)]
        public Guid Uuid { get; set; }

        /// <summary>
        /// The order-specific Desktop Administration server
        /// </summary>
        [Parameter(Mandatory = false, Position = 11)]
        public string AdminAddress { get; set; }

        /// <summary>
        /// The order-specific product version installed on the Administration server.
        /// </summary>
        [Parameter(Mandatory = false, Position = 12)]
        public string AdminVersion { get; set; }
    }
}
