/*
 * Turns a RemoteAccessTypeDto into tooltip text for WPF bindings and traces each call. StoresOnly
 * and FullVPN map to resource strings. None, null, unknown values and failed unboxing all give an
 * empty string. ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Converters
{
    public class RemoteAccessTypeTooltipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This trace runs on every binding evaluation, not only on errors.
            Logger.TraceInfo("RemoteAccessTypeTooltipConverter");
            if (value == null)
            {
                Logger.TraceInfo("value is (null)");
                return string.Empty;
            }

            try
            {
                var remoteAccessDto = (RemoteAccessTypeDto) value;
                switch (remoteAccessDto)
                {
                    case RemoteAccessTypeDto.None:
                        return string.Empty;
                    case RemoteAccessTypeDto.StoresOnly:
                        return Resources.RemoteAccessTypeTooltip_StoreOnly;
                    case RemoteAccessTypeDto.FullVPN:
                        return Resources.RemoteAccessTypeTooltip_FullVPN;
                    default:
                        return string.Empty;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceInfo("RemoteAccessTypeTooltipConverter: Exception");
                // Only the message is logged. The stack trace is dropped and the binding receives
                // an empty string.
                Logger.TraceInfo(ex.Message);
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
