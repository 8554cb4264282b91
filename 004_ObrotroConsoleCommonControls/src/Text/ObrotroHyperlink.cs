namespace Obrotro.Console.CommonControls.Text
{
    using System;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Threading;

    /// <summary>
    /// Custom hyperlink class to enable setting of different text on navigation.
    /// </summary>
    public class ObrotroHyperlink : Hyperlink
    {
        /// <summary>
        /// Holds the Hover text
        /// </summary>
        public static readonly DependencyProperty TextProperty;
        static ObrotroHyperlink()
        {
            TextProperty = DependencyProperty.Register("Text",
                                                       typeof(string),
                                                       typeof(ObrotroHyperlink),
                                                       new UIPropertyMetadata(string.Empty, TextChanged, CoerceTextProperty));
            // Default style lookups use this type as their key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObrotroHyperlink), new FrameworkPropertyMetadata(typeof(ObrotroHyperlink)));
        }

        /// <summary>
        /// Initializes a new instance of ObrotroHyperlink class.
        /// </summary>
        public ObrotroHyperlink()
        {
            // The link starts with one empty inline until the first text update runs.
            Inlines.Add(string.Empty);
        }

        /// <summary>
        /// Holds the Text property.
        /// </summary>
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }

            set
            {
                SetValue(TextProperty, value);
            }
        }

        private static object CoerceTextProperty(DependencyObject d, object basevalue)
        {
            // Null is coerced to an empty string, so the Text getter never returns null.
            return basevalue ?? string.Empty;
        }

        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((ObrotroHyperlink)d).TextChanged();
        }

        private void TextChanged()
        {
            // The update is queued at Loaded priority, and each queued call reads the current
            // Text, so several quick changes end on the latest value.
            Dispatcher.BeginInvoke(UpdateText, DispatcherPriority.Loaded);
        }

        private void UpdateText()
        {
            // If the link is still not loaded when the queued call runs, the update waits
            // for the Loaded event and runs again then.
            if (!IsLoaded)
            {
                Loaded -= OnLoadedUpdateText;
                Loaded += OnLoadedUpdateText;
                return;
            }

            // This replaces every inline, including any content given in markup.
            Inlines.Clear();
            Inlines.Add(Text ?? string.Empty);
        }

        private void OnLoadedUpdateText(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoadedUpdateText;
            UpdateText();
        }
    }
}
