/*
 * Defines a lookless WPF control that carries a title, message, icon and command, plus a plain
 * view model holding the same four values. The control stores each value in a dependency property
 * so bindings and its template can supply it. The static constructor points the default style key
 * at the control's own type, so its look comes from a theme style. The view model's IsDisabled
 * returns true on every read, and its icon starts as Information, matching the control's default.
 */
using System.Windows;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    using System.Windows.Controls;
    using System.Windows.Input;

    public class ConsoleDisabledControl : Control
    {
        /// <summary>
        /// Both text properties default to an empty string rather than null, so an unset title or
        /// message reads back as "".
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title",
                typeof(string),
                typeof(ConsoleDisabledControl),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message",
                typeof(string),
                typeof(ConsoleDisabledControl),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon",
                typeof(Icon),
                typeof(ConsoleDisabledControl),
                new PropertyMetadata(Icon.Information));

        /// <summary>
        /// Null by default, so whatever binds to it gets no command until one is assigned.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command",
                typeof(ICommand),
                typeof(ConsoleDisabledControl),
                new PropertyMetadata(null));

        static ConsoleDisabledControl()
        {
            // Without this override the control would resolve Control's default style and get no
            // template of its own.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ConsoleDisabledControl), new FrameworkPropertyMetadata(typeof(ConsoleDisabledControl)));
        }

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public string Message
        {
            get
            {
                return (string)GetValue(MessageProperty);
            }
            set
            {
                SetValue(MessageProperty, value);
            }
        }

        public Icon Icon
        {
            get
            {
                return (Icon)GetValue(IconProperty);
            }
            set
            {
                SetValue(IconProperty, value);
            }
        }

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }
    }

    public class ConsoleDisabledViewModel
    {
        public ConsoleDisabledViewModel()
        {
            // Uses the same Information default that IconProperty registers, so a bound and an
            // unbound icon start out alike.
            Icon = Icon.Information;
        }

        /// <summary>
        /// Has no setter, so this view model always reports itself disabled.
        /// </summary>
        public bool IsDisabled
        {
            get
            {
                return true;
            }
        }

        public string Title { get; set; }
        public string Message { get; set; }
        public Icon Icon { get; set; }
        public ICommand Command { get; set; }
    }
}
