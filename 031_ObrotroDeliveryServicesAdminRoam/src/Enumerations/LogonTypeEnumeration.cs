using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Enum;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Enumerations
{
    /// <summary>
    /// Provides an enumeration of LogonType values and their string equivalents.
    /// </summary>
    public abstract class LogonTypeEnumerationBase : EnumCollection<LogonType>
    {
        /// <summary>
        /// Instantiates a new collection of LogonType settings and their string equivalents.
        /// </summary>
        protected LogonTypeEnumerationBase() : base(Resources.ResourceManager, "ENUM_")
        {
            // UserChoice is removed from every derived collection. The converter supplies it
            // separately.
            Remove(Find(elem => elem.OriginalValue == LogonType.UserChoice));
        }
    }

    public class LogonTypeEnumeration : LogonTypeEnumerationBase
    {
        /// <summary>
        /// Leaves neither UserChoice nor Prompt in the list.
        /// </summary>
        public LogonTypeEnumeration()
        {
            // this one cannot be present, but is fine for the other controls
            Remove(Find(elem => elem.OriginalValue == LogonType.Prompt));
        }
    }
}
