using System.ComponentModel;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.MvcHelpers
{
    /// <summary>
    /// Container for common key names used through Explicit authentication views
    /// </summary>
    [Localizable(false)]
    public class ExplicitLogicViewData
    {
        public ExplicitLogicViewData() { }
        /// <summary>
        /// These are view-data key names; views must use the same strings.
        /// </summary>
        public static readonly string HideDomainField = "HideDomainField";
        public static readonly string Domains = "Domains";
    }
}
