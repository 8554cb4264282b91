using System;
using System.Globalization;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Enumerations;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Enum;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Converters
{
    public class AccessGatewayVersionEnumConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The direct cast throws if the binding supplies null or a value of another type.
            AccessGatewayVersion v = (AccessGatewayVersion)value;

            // A new collection is built on every conversion, so the display strings are reloaded
            // from the resource manager each time.
            AccessGatewayVersionEnumeration enumerations = new AccessGatewayVersionEnumeration();

            foreach (EnumContainer<AccessGatewayVersion> ec in enumerations)
            {
                if (ec.OriginalValue == v)
                {
                    // Returns the container entry rather than the bare enum value, which is what
                    // ConvertBack expects to receive.
                    return enumerations[ec.OriginalValue];
                }
            }

            // A value with no entry in the collection gives null, which the binding treats as no
            // selection.
            return null;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Inverse of Convert: unwraps the container the user selected back to its enum value.
            // Null passes through.
            return ((EnumContainer<AccessGatewayVersion>)value).OriginalValue;
        }

        #endregion
    }
}
