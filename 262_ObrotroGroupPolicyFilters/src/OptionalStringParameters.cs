using System.Management.Automation;

namespace Obrotro.GroupPolicy.Filters
{
    /// <summary>
    /// Parameters for a new instance of a filter whose value is a single string.
    /// </summary>
    public class OptionalStringParameters
    {
        /// <summary>
        /// Gets or sets the filter value.
        /// </summary>
        [FilterValueParameter]
        [Parameter(Mandatory = false, Position = 10)]
        public string FilterValue { get; set; }
    }
}
