/*
 * An attached flag, DisableIndent, false by default and not inherited, that a TabControl's style
 * can read to turn off tab indenting; the class holds no logic.
 */
using System.Windows;

namespace Obrotro.Console.CommonControls
{
  public static class TabControlExtension
  {
    public static readonly DependencyProperty DisableIndentProperty =
      DependencyProperty.RegisterAttached("DisableIndent", typeof(bool), typeof(TabControlExtension),   
                                            new UIPropertyMetadata(false));
    
    public static bool GetDisableIndent(DependencyObject obj)
    {
      return (bool) obj.GetValue(DisableIndentProperty);
    }

    public static void SetDisableIndent(DependencyObject obj, bool value)
    {
      obj.SetValue(DisableIndentProperty, value);
    }
  }
}
