namespace Obrotro.DeliveryServices.Admin.Presentation.WPFUtils
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Controls;

	public static class VisualTreeUtils
	{
		/// <summary>
		/// Searches the children of the element for the first element that is
		/// focusable.
		/// This method uses lambdas.
		/// </summary>
		/// <param name="element">Array of T elements.</param>        
		/// <returns>First UIElement that is focusable.</returns>
		public static UIElement FindFirstFocusableElement(UIElement element)
		{
			try
			{
				// The walk is depth-first in tree order and skips the starting element, so the
				// first focusable descendant in that order wins. Any exception gives null, the
				// same as no match.
				var foundElement = from childControl in VisualTreeUtils.FindVisualChildren<UIElement>(element)
								   where childControl.Focusable
								   select childControl;

				return foundElement.FirstOrDefault();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Searches the children of the element for controls and orders them by tab order.
		/// </summary>
		/// <param name="element">WPF Element.</param>        						
		/// <returns>List of controls ordered by TabIndex.</returns>
		public static List<System.Windows.Controls.Control> GetFocusableControlsOrderedByTabIndex(UIElement element)
		{
			try
			{
				// Callers must handle null: it comes back for a null element, for an element with
				// no descendants, or on any exception. An empty list means descendants exist but
				// none is a focusable Control.
				if (element == null)
				{
					return null;
				}

				// Get list of children.
				var childObjects = VisualTreeUtils.FindVisualChildren<UIElement>(element).ToList();
				if (childObjects.Count <= 0)
				{
					return null; // No children to focus
				}

				// Get list of focusable controls.
				var focusableControlList = childObjects.OfType<System.Windows.Controls.Control>()
					.Where(ctrl => ctrl.Focusable).ToList();

				// Sort list by tabIndex.
				var sortedControlList = from control in focusableControlList orderby control.TabIndex ascending select control;

				// Returns list of controls sorted by tabIndex.
				return sortedControlList.ToList();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Searches the visual descendents of a DependencyObject and returns all
		/// objects found that are of type T.
		/// </summary>
		/// <typeparam name="T">Type of DependencyObject.</typeparam>
		/// <param name="depObj">DependencyObject to find elements for.</param>
		/// <returns>An IEnumerable list of elements of type T.</returns>
		public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj)
			where T : DependencyObject
		{			
			if (depObj != null)
			{
				// Lazy iterator: the tree is read as the caller enumerates, and the child count is
				// re-read on each pass. Recursion depth follows tree depth.
				for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
				{
					DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
					// A matching child is yielded before its own descendants, giving pre-order
					// results.
					if (child != null && child is T)
					{
						yield return (T)child;
					}

					foreach (T childOfChild in FindVisualChildren<T>(child))
					{
						yield return childOfChild;
					}
				}
			}
		}

		/// <summary>
		/// Searches the visual descendents of a DependencyObject and returns the
		/// first object found that is of type T.
		/// </summary>        
		/// <param name="parentElement">DependencyObject to search the children of.</param>        
		/// <typeparam name="T">Type of DependencyObject.</typeparam>        
		/// <returns>First element of type T found.</returns>		
		public static T FindVisualChild<T>(DependencyObject parentElement) where T : DependencyObject
		{
			if (parentElement == null) return null;

			T childElement = null;

			// GetChildrenCount should be zero for most controls, other than dockpanels, for example.
			int numOfChildren = VisualTreeHelper.GetChildrenCount(parentElement);
			// Each subtree is searched fully before the next sibling. A match stops the descent,
			// so a matching child hides any matches nested inside it.
			for (int i = 0; i < numOfChildren; i++)
			{
				var childDepObj = VisualTreeHelper.GetChild(parentElement, i);

				T child = childDepObj as T;
				if (child == null)
				{
					childElement = FindVisualChild<T>(childDepObj);

					if (childElement != null)
						break;
				}
				else
				{
					childElement = (T)childDepObj;
					break;
				}
			}

			return childElement;
		}
	}
}
