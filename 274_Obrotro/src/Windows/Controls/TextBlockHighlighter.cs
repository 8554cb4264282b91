/*
 * Highlights regex matches inside a WPF TextBlock by rebuilding its Inlines as a sequence of plain
 * and yellow-backed Runs. Setting the HighlightPatterns attached property subscribes the TextBlock
 * to its own Text changes, and both that assignment and every later Text change lead into
 * UpdateHighlight. UpdateHighlight collects all match positions in start order and merges
 * overlapping or touching ones with MinimizeHighlightRegions. GetRuns turns the merged regions
 * into Runs, and the Inlines are replaced only when those Runs differ from the current ones. A
 * static list shared by all TextBlocks records which ones are in the middle of an update.
 */
namespace Obrotro.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>
    /// Implements text highlighting for TextBlocks.
    /// </summary>
    public class TextBlockHighlighter
    {
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static IEnumerable<Regex> GetHighlightPatterns(TextBlock tb)
        {
            if (tb == null)
            {
                throw new ArgumentNullException("tb");
            }

            return (IEnumerable<Regex>)tb.GetValue(HighlightPatternsProperty);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static void SetHighlightPatterns(TextBlock tb, IEnumerable<Regex> pattern)
        {
            if (tb == null)
            {
                throw new ArgumentNullException("tb");
            }

            tb.SetValue(HighlightPatternsProperty, pattern);
        }

        /// <summary>
        /// Null by default, so a TextBlock has no highlighting and no Text subscription until
        /// patterns are assigned; AffectsRender requests a re-render whenever the value changes.
        /// </summary>
        public static readonly DependencyProperty HighlightPatternsProperty = DependencyProperty.RegisterAttached(
            "HighlightPatterns",
            typeof(IEnumerable<Regex>),
            typeof(TextBlockHighlighter),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsRender,
                OnHighlightPatternsChanged));

        /// <summary>
        /// Gives per-instance notifications of TextBlock.Text changes without subclassing
        /// TextBlock.
        /// </summary>
        private static readonly DependencyPropertyDescriptor _textBlockPropertyDescriptor =
            DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));

        /// <summary>
        /// To avoid re-entrancy.
        /// </summary>
        private static readonly List<TextBlock> _currentlyUpdating = new List<TextBlock>();

        /// <summary>
        /// Only transitions to or from null change the subscription, so replacing one non-null
        /// pattern set with another keeps the existing handler and never adds it twice.
        /// </summary>
        private static void OnHighlightPatternsChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tb = (TextBlock)d;

            // If this TextBlock is newly highlighted, subscribe to Text changes.
            if (e.OldValue == null && e.NewValue != null)
            {
                _textBlockPropertyDescriptor.AddValueChanged(tb, OnTextChanged);
            }

            // If this TextBlock is no longer highlighted, unsubscribe to Text changes.
            else if (e.OldValue != null && e.NewValue == null)
            {
                _textBlockPropertyDescriptor.RemoveValueChanged(tb, OnTextChanged);
            }

            // Runs in every case, including removal, where null patterns become an empty list and
            // non-empty text ends up as a single plain Run.
            UpdateHighlight(tb);
        }

        private static void OnTextChanged(object sender, EventArgs e)
        {
            UpdateHighlight((TextBlock)sender);
        }

        private static void UpdateHighlight(TextBlock tb)
        {
            // Guards against a nested call for the same TextBlock, such as a Text change
            // notification raised while its Inlines are being replaced.
            if (_currentlyUpdating.Contains(tb))
            {
                return;
            }

            _currentlyUpdating.Add(tb);

            try
            {
                var highlightPatterns = (GetHighlightPatterns(tb) ?? Enumerable.Empty<Regex>()).ToList();
                var text = tb.Text;

                // Produces one region per match of every pattern, sorted by start index; matches
                // from different patterns may overlap or repeat.
                var highlightRegions =
                    (from regex in highlightPatterns
                     from Match match in regex.Matches(text)
                     let pair = new { regex, match }
                     orderby pair.match.Index
                     select new HighlightRegion { Start = pair.match.Index, Length = pair.match.Length })
                     .ToList();

                // Example: regions (0,3) and (2,4) become the single region (0,6). GetRuns needs
                // this because it assumes sorted, non-overlapping regions.
                highlightRegions = MinimizeHighlightRegions(highlightRegions).ToList();

                var runs = GetRuns(text, highlightRegions).ToList();

                // Don't update the TextBlock if the highlighting hasn't changed since that could cause issues
                // if this TextBlock is contained in something like a VirtualizingStackPanel which will
                // repeatedly re-create its children and cause infinite layout/property change issues
                // if we update the TextBlock unconditionally.
                if (runs.Count == tb.Inlines.Count)
                {
                    var changed = false;

                    var i = 0;
                    // Runs are compared pairwise by Background and Text, and any inline that is
                    // not a Run counts as a change.
                    foreach (var inline in tb.Inlines)
                    {
                        var run = inline as Run;

                        if (run == null || run.Background != runs[i].Background || run.Text != runs[i].Text)
                        {
                            changed = true;
                            break;
                        }

                        i++;
                    }

                    if (!changed)
                    {
                        return;
                    }
                }

                // Clearing before re-adding keeps the Inlines exactly equal to the computed runs,
                // which the comparison above relies on the next time.
                tb.Inlines.Clear();

                foreach (var run in runs)
                {
                    tb.Inlines.Add(run);
                }
            }
            finally
            {
                // Done in finally so that an exception from a regex or from the Inlines update
                // does not leave this TextBlock blocked from all future updates.
                _currentlyUpdating.Remove(tb);
            }
        }

        /// <summary>
        /// Start is a character index into the Text and Length is a character count;
        /// MinimizeHighlightRegions changes Length in place.
        /// </summary>
        private class HighlightRegion
        {
            public int Start { get; set; }

            public int Length { get; set; }
        }

        /// <summary>
        /// Walks the text once, emitting a plain Run for each gap before a region, a yellow Run for
        /// the region itself, and a plain Run for any tail. Example: "hello world" with region
        /// (6,5) gives "hello " plain and "world" yellow, with no tail because index reaches 11.
        /// </summary>
        private static IEnumerable<Run> GetRuns(string text, IEnumerable<HighlightRegion> highlightRegions)
        {
            var index = 0;

            foreach (var highlightRegion in highlightRegions)
            {
                if (index < highlightRegion.Start)
                {
                    yield return new Run(text.Substring(index, highlightRegion.Start - index));
                }

                yield return new Run(text.Substring(highlightRegion.Start, highlightRegion.Length))
                {
                    Background = Brushes.Yellow,
                };
                index = highlightRegion.Start + highlightRegion.Length;
            }

            if (index < text.Length)
            {
                yield return new Run(text.Substring(index));
            }
        }

        /// <summary>
        /// Expects regions sorted by Start. Each region absorbs the following ones that start at or
        /// before its current end, including ones that merely touch it, and the loop index skips
        /// the absorbed ones. Example: (0,3), (3,2), (10,1) yields (0,5) and (10,1).
        /// </summary>
        private static IEnumerable<HighlightRegion> MinimizeHighlightRegions(IList<HighlightRegion> highlightRegions)
        {
            for (var i = 0; i < highlightRegions.Count; i++)
            {
                var highlightRegion = highlightRegions[i];

                while (i < highlightRegions.Count - 1)
                {
                    var nextHighlightRegion = highlightRegions[i + 1];
                    if (nextHighlightRegion.Start > highlightRegion.Start + highlightRegion.Length)
                    {
                        break;
                    }

                    // Max keeps the farther end when the next region lies entirely inside the
                    // current one, so (0,10) with (2,3) stays (0,10).
                    highlightRegion.Length = Math.Max(
                        highlightRegion.Length,
                        nextHighlightRegion.Start + nextHighlightRegion.Length - highlightRegion.Start);

                    i++;
                }

                yield return highlightRegion;
            }
        }
    }
}
