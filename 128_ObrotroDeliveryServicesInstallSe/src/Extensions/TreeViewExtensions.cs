using Obrotro.DeliveryServices.Install.ServerSetup.UserInterface;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Extensions
{
	/// <summary>
	/// For some reason the WPF TreeView no longer allows setting the focus on the first element: http://support.microsoft.com/kb/831090/en-us
	/// This extension exposes an attached DependencyProperty, AutoFocusFirstItem, which can be set in XAML on a TreeView.
	/// When AutoFocusFirstItem is True, the first item in the TreeView will import focus if it does not already have some 
	/// inner item with focus. To re-enable keyboard tree navigation, just click once on the TreeView and then begin using your keyboard.
	/// </summary>
	public class TreeViewExtensions
	{
		/// <summary>
		/// Turning the flag on subscribes GotFocus, turning it off unsubscribes; non-TreeView
		/// targets are ignored.
		/// </summary>
		public static readonly DependencyProperty AutoFocusFirstItemProperty =
		DependencyProperty.RegisterAttached("AutoFocusFirstItem",
											typeof(bool),
											typeof(TreeViewExtensions),
											new UIPropertyMetadata(false,
																(sender, e) =>
																{
																	var treeView = sender as TreeView;
																	if(treeView == null) return;
																	var autoFocus = (bool)e.NewValue;
																	if(autoFocus)
																	{
																		treeView.GotFocus += tv_GotFocus;
																	}
																	else
																	{
																		treeView.GotFocus -= tv_GotFocus;
																	}
																}
																)
												);

		public static bool GetAutoFocusFirstItem(DependencyObject obj)
		{
			return (bool)obj.GetValue(AutoFocusFirstItemProperty);
		}

		public static void SetAutoFocusFirstItem(DependencyObject obj, bool value)
		{
			obj.SetValue(AutoFocusFirstItemProperty, value);
		}

		private static void tv_GotFocus(object sender, RoutedEventArgs e)
		{
			// When the treeview gets focus, put it on its first element if none of its child elements have focus.
			var treeView = (TreeView)sender;

			// Acts only when the tree itself got focus, not a child item, so focus inside the tree
			// is left alone.
			if(treeView.Items.Count > 0 && e.OriginalSource == treeView)
			{
				((TreeViewItem)treeView.ItemContainerGenerator.ContainerFromIndex(0)).Focus();
			}
		}
	}
}
