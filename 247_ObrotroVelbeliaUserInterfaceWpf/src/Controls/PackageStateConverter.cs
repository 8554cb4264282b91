/*
 * Binding converter that turns a package's state into the identifier of a status icon for display;
 * converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.UserInterface.Wpf.Resources;

namespace Obrotro.Velbelia.UserInterface.Wpf.Controls
{
    [ValueConversion(typeof(PackageState), typeof(ImageId))]
    public class PackageStateConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, so the binding must supply a PackageState; a null or
            // a value of another type throws rather than falling back.
            return PackageStateToImageId((PackageState)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static ImageId PackageStateToImageId(PackageState packageState)
        {
            // Info is the fallback for any state the switch does not list, so a state added
            // without a case shows the info icon.
            ImageId imageId = ImageId.Info;
            switch (packageState)
            {
                // Uninstalled
                case PackageState.NotInstalled:
                // Not installed, partially installed and failed all share the alert icon, so the
                // display does not tell them apart. The two update states likewise share Refresh.
                case PackageState.PartiallyInstalled:
                case PackageState.Failed:
                    imageId = ImageId.Alert;
                    break;
                // Update
                case PackageState.UpdateAvailable:
                case PackageState.Upgradable:
                    imageId = ImageId.Refresh;
                    break;
                case PackageState.Unknown:
                    imageId = ImageId.Info;
                    break;
                // Installed
                case PackageState.Installed:
                    imageId = ImageId.OK;
                    break;
                // Missing
                case PackageState.Missing:
                    imageId = ImageId.Error;
                    break;
            }
            return imageId;
        }
    }
}
