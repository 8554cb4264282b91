/*
 * Attached property that rebuilds a TextBlock's inlines from a string whenever the value changes.
 * Text between tags becomes Runs, and the Run after a "B" tag is made bold. Only B is recognised;
 * other tags, including "/B", are dropped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Obrotro.Console.CommonControls
{
    public static class TextBlockMarkup
    {
        /// <summary>
        /// Usage:
        /// &lt;TextBlock my:TextBlockMarkup.MarkupText="Simple formatting supported: &amp;lt;B&amp;gt;bold&amp;lt;/B&amp;gt;" /&gt;
        /// </summary>
        public static readonly DependencyProperty MarkupTextProperty =
            DependencyProperty.RegisterAttached("MarkupText", typeof(string), typeof(TextBlockMarkup),
            new UIPropertyMetadata("", new PropertyChangedCallback(MarkupChanged)));

        public static string GetMarkupText(DependencyObject obj)
        {
            return (string)obj.GetValue(MarkupTextProperty);
        }

        public static void SetMarkupText(DependencyObject obj, string value)
        {
            obj.SetValue(MarkupTextProperty, value);
        }

        private static void MarkupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string value = (string)e.NewValue;
            // A null or empty value returns before the Clear below, so the previously built
            // inlines stay visible.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            TextBlock textBlock = d as TextBlock;
            if (textBlock == null)
            {
                return;
            }

            // Worked example for "a<B>b</B>c": "a" is added, the tag bolds the next Run, "b" is
            // added bold, "</B>" only starts a fresh Run, and "c" is added plain.
            textBlock.Inlines.Clear();
            string text = value;

            Run run = new Run();

            while (!string.IsNullOrEmpty(text))
            {
                int i = text.IndexOf('<');
                if (i == -1)
                {
                    run.Text = text;
                    textBlock.Inlines.Add(run);
                    break;
                }
                // When text starts with a tag, the current Run is kept rather than added, so the
                // tag's formatting carries to the text that follows it.
                if (i != 0)
                {
                    string s = text.Substring(0, i);
                    run.Text = s;
                    textBlock.Inlines.Add(run);
                    run = new Run();
                }
                int j = text.IndexOf('>', i);
                // An unclosed '<' is kept literally, together with the rest of the text.
                if (j == -1)
                {
                    run.Text = text.Substring(i);
                    textBlock.Inlines.Add(run);
                    break;
                }
                string tag = text.Substring(i + 1, j - i - 1);
                switch (tag)
                {
                    case "B":
                        run.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
                        break;
                }
                text = text.Substring(j + 1);
            }
        }
    }
}
