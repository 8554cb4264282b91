using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Obrotro.DeliveryServices.Admin.Presentation.Converters
{
   /// <summary>
   /// Gives the width left in a list view after all grid view columns but the last, which is the
   /// width the last column needs to fill the list; NaN (auto size) when nothing is left.
   /// </summary>
   public class ListViewWidthConverter : IValueConverter
   {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         var listView = value as ListView;
         var gridView = listView == null ? null : listView.View as GridView;
         if (gridView == null || gridView.Columns.Count == 0)
         {
            return double.NaN;
         }

         double remaining = listView.ActualWidth - listView.BorderThickness.Left - listView.BorderThickness.Right
            - listView.Padding.Left - listView.Padding.Right;
         for (int i = 0; i < gridView.Columns.Count - 1; i++)
         {
            remaining -= gridView.Columns[i].ActualWidth;
         }

         return remaining > 0 ? remaining : double.NaN;
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
         throw new NotSupportedException();
      }
   }
}
