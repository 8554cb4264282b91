/*
 * A button with an attached ButtonType, default Left, marking its place in a split group;
 * SplitButtonContainer sets it on its items by position.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.Console.CommonControls.Chrome;

namespace Obrotro.Console.CommonControls
{
 public class SplitButton : Button
  {
    #region Dependency Properties (Public)
    /// <summary>
    /// Attached, so it can be set on any element, including items that are not SplitButtons.
    /// </summary>
    public static readonly DependencyProperty ButtonTypeProperty =
     DependencyProperty.RegisterAttached("ButtonType", typeof(SplitButtonType), typeof(SplitButton), new UIPropertyMetadata(SplitButtonType.Left));

    #endregion

    #region Operations

    static SplitButton()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton), new FrameworkPropertyMetadata(typeof(SplitButton)));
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
