/*
 * An items control that wraps each data item in a SplitButton and tags items with their position
 * in the group.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Obrotro.Console.CommonControls.Chrome;

namespace Obrotro.Console.CommonControls
{
 public class SplitButtonContainer : ItemsControl
  {
    static SplitButtonContainer()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButtonContainer), new FrameworkPropertyMetadata(typeof(SplitButtonContainer)));
    }

    /// <summary>
    /// On every change, first gets Left, last Right, others MiddleH, e.g. Left, MiddleH, Right for
    /// three; one item gets only Left. Only DependencyObject items are tagged; plain data items are
    /// skipped.
    /// </summary>
    protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
    {
      for (int i = 0; i < Items.Count; i++)
      {
        if (Items[i] is DependencyObject dependency)
        {
          if (i == 0)
          {
            dependency.SetValue(SplitButton.ButtonTypeProperty, SplitButtonType.Left);
          }
          else if (i == Items.Count - 1)
          {
            dependency.SetValue(SplitButton.ButtonTypeProperty, SplitButtonType.Right);
          }
          else
          {
            dependency.SetValue(SplitButton.ButtonTypeProperty, SplitButtonType.MiddleH);
          }
        }
      }

      base.OnItemsChanged(e);
    }
    protected override DependencyObject GetContainerForItemOverride()
    {
      return new SplitButton();
    }
  }
}
