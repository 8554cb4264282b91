/*
 * Shows a string in which each occurrence of a search term, matched case-insensitively and scanned
 * left to right without overlaps, is drawn with its own style. When Text or HighlightText changes,
 * a new TextBlock made of Runs is built and placed in the template's PART_TextContents
 * ContentControl. Until OnApplyTemplate finds that part, changes render nothing, and
 * OnApplyTemplate does the first build.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Obrotro.Console.CommonControls.Text
{
    public class HighlightTextControl : Control
    {
        ContentControl      _contents;
        /// <summary>
        /// Text and HighlightText both rebuild the whole TextBlock when they change, and each
        /// defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty TextProperty
                             = DependencyProperty.Register
                             ( "Text"
                             , typeof(string)
                             , typeof(HighlightTextControl)
                             , new UIPropertyMetadata("", (d,e) => ((HighlightTextControl)d).UpdateText())
                             );
        public static readonly DependencyProperty HighlightTextProperty
                             = DependencyProperty.Register
                             ( "HighlightText"
                             , typeof(string)
                             , typeof(HighlightTextControl)
                             , new UIPropertyMetadata("", (d, e) => ((HighlightTextControl)d).UpdateText())
                             );
        /// <summary>
        /// This has no change callback, so setting only the style leaves the existing runs alone
        /// until Text, HighlightText or the template changes.
        /// </summary>
        public static readonly DependencyProperty HighlightStyleProperty
                             = DependencyProperty.Register
                             ( "HighlightStyle"
                             , typeof(Style)
                             , typeof(HighlightTextControl)
                             , new UIPropertyMetadata(null)
                             );

        static HighlightTextControl()
        {
            // The default template is looked up by this type's key, and that template has to
            // supply PART_TextContents.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HighlightTextControl), 
                new FrameworkPropertyMetadata(typeof(HighlightTextControl)));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public string HighlightText
        {
            get { return (string)GetValue(HighlightTextProperty); }
            set { SetValue(HighlightTextProperty, value); }
        }
        public Style HighlightStyle
        {
            get { return (Style)GetValue(HighlightStyleProperty); }
            set { SetValue(HighlightStyleProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            // If the part is missing or is not a ContentControl, _contents stays null and
            // UpdateText does nothing.
            _contents = Template.FindName("PART_TextContents", this)
                as ContentControl;
            UpdateText();
        }

        private void UpdateText()
        {
            if (_contents == null)
                return;
            _contents.Content = GenerateTextBlock();
        }

        private TextBlock GenerateTextBlock()
        {
            TextBlock tb = new TextBlock();
            if (!String.IsNullOrEmpty(Text))
            {
                if (String.IsNullOrEmpty(HighlightText))
                {
                    tb.Text = Text;
                    return tb;
                }

                // The loop ends when startFrom is set to -1. For Text "abcab" and HighlightText
                // "ab": a match at 0 adds "" and a highlighted "ab", giving startFrom 2. A match
                // at 3 adds "c" and a highlighted "ab", giving 5. The search from 5 finds nothing,
                // so an empty tail is added.
                for (int startFrom = 0;
                     startFrom != -1;
                     )
                {
                    int index = Text.IndexOf(HighlightText, startFrom, 
                                    StringComparison.OrdinalIgnoreCase);
                    if (index == -1)
                    {
                        tb.Inlines.Add(new Run(Text.Substring(startFrom)));
                        startFrom = -1;
                    }
                    else
                    {
                        tb.Inlines.Add(new Run(Text.Substring(startFrom, index - startFrom)));
                        // The highlighted text is taken from Text, not HighlightText, so it keeps
                        // the casing of the original string.
                        Run run = new Run(Text.Substring(index, HighlightText.Length))
                                  { Style = HighlightStyle };
                        tb.Inlines.Add(run);
                        startFrom = index + HighlightText.Length;
                    }
                }
            }
            return tb;
        }
    }
}
