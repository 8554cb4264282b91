/*
 * Computes a read-only attached IsTextTrimmed flag for every TextBlock, which styles can bind to,
 * e.g. to show a tooltip only for cut-off text. The value is recalculated on each size change, and
 * only blocks with TextTrimming set can report true.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obrotro.Console.CommonControls
{
  public sealed class TextBlockExtensions
  {

  public static readonly DependencyPropertyKey IsTextTrimmedKey = DependencyProperty.RegisterAttachedReadOnly(
      "IsTextTrimmed",
      typeof(bool),
      typeof(TextBlockExtensions),
      new PropertyMetadata(false)
      );

    public static readonly DependencyProperty IsTextTrimmedProperty = IsTextTrimmedKey.DependencyProperty;

    static TextBlockExtensions()
    {
      // A class handler over all TextBlocks, including handled events; it is registered when this
      // type is first used, e.g. through IsTextTrimmedProperty.
      EventManager.RegisterClassHandler(typeof(TextBlock), FrameworkElement.SizeChangedEvent, new SizeChangedEventHandler(OnTextBlockSizeChanged), true);
    }

    public static bool GetIsTextTrimmed(TextBlock textBlock)
    {
     return (bool)textBlock.GetValue(IsTextTrimmedProperty);
    }

    private static void OnTextBlockSizeChanged(object sender, SizeChangedEventArgs args)
    {
      var textBlock = sender as TextBlock;
      if (textBlock == null)
      {
        return;
      }

      var isTextTrimmed = textBlock.TextTrimming != TextTrimming.None && CalculateIsTextTrimmed(textBlock);
      textBlock.SetValue(IsTextTrimmedKey, isTextTrimmed);
    }

    /// <summary>
    /// Lays the text out with the block's font at its ActualWidth and compares the wrapped height;
    /// e.g. a one-line block 100 wide whose text needs 150 wraps to two lines, exceeding
    /// ActualHeight, so true.
    /// </summary>
    private static bool CalculateIsTextTrimmed(TextBlock textBlock)
    {
      // if the layout pass is not yet completed, don't calculate but return the last known value
      if (!textBlock.IsArrangeValid)
      {
        return GetIsTextTrimmed(textBlock);
      }

      var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
      var formattedText = new FormattedText(textBlock.Text, Thread.CurrentThread.CurrentCulture, textBlock.FlowDirection, typeface, textBlock.FontSize, textBlock.Foreground)
      { 
        MaxTextWidth = textBlock.ActualWidth
      };

      return formattedText.Height > textBlock.ActualHeight;
    }
    
  }
}
