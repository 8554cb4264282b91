using System;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.Cluster.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.Converters
{
  /// <summary>
  /// Converts an SynchronizationStatus to a Presentation.Controls.Icon
  /// </summary>
  public class SynchronizationStatusToIconConverter : IValueConverter
  {
    /// <summary>
    /// Converts from SynchronizationStatus to Presentation.Controls.Icon
    /// </summary>
    /// <param name="value"> Value </param>
    /// <param name="targetType"> Target Type </param>
    /// <param name="parameter"> Parameter </param>
    /// <param name="culture"> Culture </param>
    /// <returns> Icon equivalent </returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      object icon;

      try
      {
        // A null value or one that is not a SynchronizationStatus throws here and lands in the
        // catch, so the binding gets null instead of an exception.
        var synchronizationStatus = (SynchronizationStatus)value;

        switch (synchronizationStatus)
        {
          case SynchronizationStatus.Error:
            icon = Icon.SynchronizationError;
            break;
          case SynchronizationStatus.InProgress:
            icon = Icon.SynchronizationInProgress;
            break;
          case SynchronizationStatus.Success:
            icon = Icon.SynchronizationOk;
            break;
          // Any status not listed above maps to no icon.
          default:
            icon = null;
            break;
        }
      }
      catch (Exception)
      {
        icon = null;
      }

      return icon;
    }


    /// <summary>
    /// Converts back from Presentation.Controls.Icon to SynchronizationStatus: This function is not implemented
    /// </summary>
    /// <param name="value"> Value </param>
    /// <param name="targetType"> TargetType </param>
    /// <param name="parameter"> Parameter </param>
    /// <param name="culture"> Culture </param>
    /// <returns> ConverBack: Not implemented </returns>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Only one-way bindings are supported; a two-way binding reaching this throws.
      throw new NotSupportedException();
    }
  }
}
