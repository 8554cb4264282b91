/*
 * Lets a ScrollViewer show a horizontal scroll bar only below a given width. Setting
 * MinWidthBeforeScroll hooks the viewer's SizeChanged and applies the rule at once; each resize
 * then reapplies it. Below the width the bar is shown and the content is capped at that width; at
 * or above it, horizontal scrolling is disabled and the cap is removed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
 public static class ScrollViewerExtension
  {
    #region Dependency Properties (Public)
    /// <summary>
    /// The minimum width of the scroll viewer before showing a horizontal scroll bar
    /// </summary>
    public static readonly DependencyProperty MinWidthBeforeScrollProperty =
      DependencyProperty.RegisterAttached("MinWidthBeforeScroll", typeof(double?), typeof(ScrollViewerExtension),
                                          new UIPropertyMetadata(null, MinWidthChanged));
    #endregion

    #region Operations

    public static double? GetMinWidthBeforeScroll(DependencyObject obj)
    {
      return (double?) obj.GetValue(MinWidthBeforeScrollProperty);
    }

    public static void SetMinWidthBeforeScroll(DependencyObject obj, double? value)
    {
      obj.SetValue(MinWidthBeforeScrollProperty, value);
    }

    private static void MinWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Only ScrollViewers react; on any other element the value is stored but has no effect.
      if (!(d is ScrollViewer sv))
        return;

      sv.SizeChanged += (s, ev) => UpdateScrollBarAndMaxSize(sv);
      UpdateScrollBarAndMaxSize(sv);
    }

    private static void UpdateScrollBarAndMaxSize(ScrollViewer sv)
    {
      var minSize = GetMinWidthBeforeScroll(sv);
      // Clearing the value returns here, leaving the visibility and MaxWidth from the last update
      // in place.
      if (!minSize.HasValue)
      {
        return;
      }
      var requiredMaxSize = minSize.Value;

      // E.g. with a minimum of 400: an ActualWidth of 300 shows the bar and caps the content at
      // 400, and 500 disables the bar; before the first layout ActualWidth is 0, so the bar shows
      // until a resize.
      if (sv.ActualWidth < requiredMaxSize)
      {
        sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
        if (sv.Content is FrameworkElement contentElement)
          contentElement.MaxWidth = requiredMaxSize;
      }
      else
      {
        sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
        if (sv.Content is FrameworkElement contentElement)
          contentElement.MaxWidth = double.MaxValue;
      }
    }
    #endregion
  }
}
