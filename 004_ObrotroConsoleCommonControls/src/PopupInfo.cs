/*
 * Two lookless controls whose appearance comes only from their default styles; PopupError
 * overrides the style key so it can be themed apart from PopupInfo.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
  public class PopupInfo : Control
  {
    static PopupInfo()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupInfo), new FrameworkPropertyMetadata(typeof(PopupInfo)));
    }
  }

  public class PopupError : PopupInfo
  {
    static PopupError()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupError), new FrameworkPropertyMetadata(typeof(PopupError)));
    }
  }
}
