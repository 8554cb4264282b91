/*
 * A lookless divider whose only setting is Orientation, default Horizontal, for its default style
 * to lay out or draw; the static constructor points it at its own style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
 public class SlabButtonDividerControl : Control
  {
    public static readonly DependencyProperty OrientationProperty =
      DependencyProperty.Register("Orientation", typeof(Orientation), typeof(SlabButtonDividerControl), new UIPropertyMetadata(Orientation.Horizontal));

    static SlabButtonDividerControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(SlabButtonDividerControl), new FrameworkPropertyMetadata(typeof(SlabButtonDividerControl)));
    }

    public Orientation Orientation
    {
      get { return (Orientation)GetValue(OrientationProperty); }
      set { SetValue(OrientationProperty, value); }
    }
  }
}
