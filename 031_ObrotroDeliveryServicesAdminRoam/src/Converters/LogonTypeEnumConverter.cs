using System;
using System.Globalization;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Enumerations;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Enum;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Converters
{
    /// <summary>
    /// TLogonTypeEnum chooses which LogonType values are offered. It needs a public parameterless
    /// constructor because of Activator.CreateInstance.
    /// </summary>
    public abstract class LogonTypeEnumConverterBase<TLogonTypeEnum> : IValueConverter
        where TLogonTypeEnum : LogonTypeEnumerationBase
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
            LogonType v = (LogonType)value;
            // UserChoice is handled before the loop because every LogonTypeEnumerationBase removes
            // it, so the loop would never find it. Its display entry comes from
            // LogonTypeGatewayKnowsEnumeration instead.
            if (v == LogonType.UserChoice)
            {
                return new LogonTypeGatewayKnowsEnumeration()[LogonType.UserChoice];
            }
            TLogonTypeEnum enumerations = Activator.CreateInstance<TLogonTypeEnum>();

            foreach (EnumContainer<LogonType> ec in enumerations)
            {
                if (ec.OriginalValue == v)
                {
                    return enumerations[ec.OriginalValue];
                }
            }

            // Values removed by the chosen collection, such as Prompt for LogonTypeEnumeration,
            // give null here.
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

            return ((EnumContainer<LogonType>)value).OriginalValue;
        }

        #endregion
    }

    public class LogonTypeEnumConverter : LogonTypeEnumConverterBase<LogonTypeEnumeration>
    {
        public LogonTypeEnumConverter() { }
    }

    public class SmartCardFallbackEnumConverter : LogonTypeEnumConverterBase<SmartCardFallbackEnumeration>
    {
        public SmartCardFallbackEnumConverter() { }
    }
}
