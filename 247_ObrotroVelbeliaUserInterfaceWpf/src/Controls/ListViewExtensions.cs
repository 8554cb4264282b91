/*
 * Attached SelectFirst property that, when set to true on a ListView, selects the first item each
 * time the list view raises Loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Velbelia.UserInterface.Wpf.Controls
{
	public class ListViewExtensions
	{
        public static readonly DependencyProperty SelectFirstProperty =
           DependencyProperty.RegisterAttached("SelectFirst", typeof(bool), typeof(ListViewExtensions),
           new FrameworkPropertyMetadata(false, new PropertyChangedCallback((sender, e) =>
           {
               var lv = sender as ListView;

               if (lv == null)
                   return;

               if ((bool)e.NewValue)
               {
                   // Loaded can fire again when the list view re-enters the visual tree, and the
                   // first item is reselected each time.
                   lv.Loaded += (sender2, e2) =>
                   {
                       lv.SelectedIndex = 0;
                   };
               }
           })));

        public static bool GetSelectFirst(DependencyObject obj)
        {
            return (bool)obj.GetValue(SelectFirstProperty);
        }

        public static void SetSelectFirst(DependencyObject obj, bool value)
        {
            obj.SetValue(SelectFirstProperty, value);
        }
	}
}
