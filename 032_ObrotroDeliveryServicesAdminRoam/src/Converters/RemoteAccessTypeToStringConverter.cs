/*
 * A one-way WPF converter that maps a RemoteAccessTypeDto to display text from resources. Null,
 * values that can't be unboxed to the enum, and unnamed enum values all give an empty string.
 * ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Converters
{
    public class RemoteAccessTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return string.Empty;

            try
            {
                // Unboxing fails for a boxed value of an unrelated type. The catch below turns
                // that failure into an empty string instead of a binding error.
                var remoteAccessDto = (RemoteAccessTypeDto)value;
                switch (remoteAccessDto)
                {
                    case RemoteAccessTypeDto.None:
                        // None is shown as the "none" text, unlike the tooltip converter, which
                        // gives nothing for it.
                        return Resources.RemoteAccessType_None;
                    case RemoteAccessTypeDto.StoresOnly:
                        return Resources.RemoteAccessType_StoresOnly;
                    case RemoteAccessTypeDto.FullVPN:
                        return Resources.RemoteAccessType_FullVPN;
                    // This covers numeric values cast to the enum that match none of the three
                    // named members.
                    default:
                        return string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
