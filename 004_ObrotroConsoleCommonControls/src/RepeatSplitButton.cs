/*
 * A repeat button that carries an attached ButtonType, default Left, which its default style can
 * read to draw its place in a split group; it has its own default style key.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Obrotro.Console.CommonControls.Chrome;

namespace Obrotro.Console.CommonControls
{
 public class RepeatSplitButton : RepeatButton
  {
    #region "Dependency Properties"

    /// <summary>
    /// Registered on RepeatSplitButton, so it is a separate property from
    /// SplitButton.ButtonTypeProperty and is not touched by SplitButtonContainer's positional
    /// assignment.
    /// </summary>
    public static readonly DependencyProperty ButtonTypeProperty =
     DependencyProperty.RegisterAttached("ButtonType", typeof(SplitButtonType), typeof(RepeatSplitButton), new UIPropertyMetadata(SplitButtonType.Left));

    #endregion

    #region "Operations"

    static RepeatSplitButton()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(RepeatSplitButton), new FrameworkPropertyMetadata(typeof(RepeatSplitButton)));
    }

    public static SplitButtonType GetButtonType(DependencyObject obj)
    {
      return (SplitButtonType)obj.GetValue(ButtonTypeProperty);
    }

    public static void SetButtonType(DependencyObject obj, SplitButtonType value)
    {
      obj.SetValue(ButtonTypeProperty, value);
    }

    #endregion
  }
}
