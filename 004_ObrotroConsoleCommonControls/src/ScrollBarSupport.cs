/*
 * Declares two inheritable attached flags, BothScrollBarsVisible and HasRoundedCorners, both false
 * by default, which styles can read to adjust scroll bar appearance. Because they inherit, setting
 * one on an element passes it to every descendant that does not set its own value. The class only
 * stores the values and holds no logic of its own.
 */
using System.Windows;

namespace Obrotro.Console.CommonControls
{

 public static class ScrollBarSupport
  {
#region Dependency properties

    public static readonly DependencyProperty BothScrollBarsVisibleProperty =
      DependencyProperty.RegisterAttached("BothScrollBarsVisible", typeof(bool), typeof(ScrollBarSupport),
                                            new FrameworkPropertyMetadata(false) { Inherits = true });
    public static readonly DependencyProperty HasRoundedCornersProperty =
      DependencyProperty.RegisterAttached("HasRoundedCorners", typeof(bool), typeof(ScrollBarSupport),
                                            new FrameworkPropertyMetadata(false) { Inherits = true });

#endregion

#region Operations

    public static bool GetBothScrollBarsVisible(DependencyObject obj)
    {
      return (bool)obj.GetValue(BothScrollBarsVisibleProperty);
    }

    public static void SetBothScrollBarsVisible(DependencyObject obj, bool value)
    {
      obj.SetValue(BothScrollBarsVisibleProperty, value);
    }

    public static bool GetHasRoundedCorners(DependencyObject obj)
    {
      return (bool) obj.GetValue(HasRoundedCornersProperty);
    }

    public static void SetHasRoundedCorners(DependencyObject obj, bool value)
    {
      obj.SetValue(HasRoundedCornersProperty, value);
    }
    
#endregion
  }
}
