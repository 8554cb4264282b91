/*
 * Lookless control that shows an icon, an optional title and message, and a command, declaring
 * PART_Icon, PART_Title and PART_Message for its style. Title and Message each have a change
 * callback that recomputes a read-only flag, HasTitle or HasMessage. The flag is true when the
 * text is neither null nor empty, and it is exposed for the template to bind. The flags can be
 * written only through their DependencyPropertyKey, which the private setters use. Icon defaults
 * to OK and IconSize to Small.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    
    /// <summary>
    /// These attributes only declare the expected part names and types; this class never calls
    /// GetTemplateChild, so no part is looked up in code.
    /// </summary>
    [TemplatePart(Name = "PART_Icon", Type = typeof(StackPanel))]
    [TemplatePart(Name = "PART_Title", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_Message", Type = typeof(TextBlock))]
    public class IconAndText : Control
    {
        /// <summary>
        /// The callback fires only on an actual change, so HasTitle keeps its false default until
        /// Title is set to a different value.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title",
                                        typeof(string),
                                        typeof(IconAndText),
                                        new PropertyMetadata(string.Empty, TitleChangedCallback));

        /// <summary>
        /// Read-only registration: writing needs this key, while HasTitleProperty below is the
        /// identifier used for reading and binding.
        /// </summary>
        public static readonly DependencyPropertyKey HasTitleKey =
            DependencyProperty.RegisterReadOnly("HasTitle",
                                                typeof(bool),
                                                typeof(IconAndText),
                                                new PropertyMetadata(false));

        public static readonly DependencyProperty HasTitleProperty =
            HasTitleKey.DependencyProperty;

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message",
                                        typeof(string),
                                        typeof(IconAndText),
                                        new PropertyMetadata(string.Empty, MessageChangedCallback));

        public static readonly DependencyPropertyKey HasMessageKey =
            DependencyProperty.RegisterReadOnly("HasMessage",
                                                typeof(bool),
                                                typeof(IconAndText),
                                                new PropertyMetadata(false));

        public static readonly DependencyProperty HasMessageProperty =
                HasMessageKey.DependencyProperty;

        /// <summary>
        /// Defaults to OK, unlike ConsoleDisabledControl, which defaults to Information.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon",
                                        typeof(Icon),
                                        typeof(IconAndText),
                                        new PropertyMetadata(Icon.OK));

        public static readonly DependencyProperty IconSizeProperty =
            DependencyProperty.Register("IconSize",
                                        typeof(IconSize),
                                        typeof(IconAndText),
                                        new PropertyMetadata(IconSize.Small));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command",
                                        typeof(ICommand),
                                        typeof(IconAndText),
                                        new PropertyMetadata(null));

        static IconAndText()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconAndText), new FrameworkPropertyMetadata(typeof(IconAndText)));
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        private static void TitleChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            // The cast holds because TitleProperty is registered with IconAndText as owner, so
            // only IconAndText or a subclass reaches here.
            var control = (IconAndText)property;
            // Reads the new value through the wrapper rather than args.NewValue; null or "" gives
            // false, while "Error" gives true.
            control.HasTitle = !string.IsNullOrEmpty(control.Title);
        }

        public bool HasTitle
        {
            get { return (bool)GetValue(HasTitleProperty); }
            // Writes through HasTitleKey; calling SetValue with HasTitleProperty would throw,
            // because the property is read-only.
            private set { SetValue(HasTitleKey, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        private static void MessageChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var control = (IconAndText)property;
            // Same rule as HasTitle: null or empty Message clears HasMessage, and any other text
            // sets it.
            control.HasMessage = !string.IsNullOrEmpty(control.Message);
        }

        public bool HasMessage
        {
            get { return (bool)GetValue(HasMessageProperty); }
            // Private, so only MessageChangedCallback changes this flag from inside the class.
            private set { SetValue(HasMessageKey, value); }
        }

        public Icon Icon
        {
            get { return (Icon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public IconSize IconSize
        {
            get { return (IconSize)GetValue(IconSizeProperty); }
            set { SetValue(IconSizeProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }
}
