/*
 * Lookless control that holds a header plus the title, description, sub-description and command of
 * one button, each as a dependency property for its template to bind. The static constructor
 * redirects the default style key to this type, so the visual tree comes from a theme style keyed
 * on FirstStepControl. All five properties default to null. Beyond get/set wrappers over GetValue
 * and SetValue, the class has no logic.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;

    public class FirstStepControl : Control
    {
        /// <summary>
        /// UIPropertyMetadata with a null default: unlike the empty-string defaults in
        /// ConsoleDisabledControl, an unset header reads back as null.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header",
                                        typeof(string),
                                        typeof(FirstStepControl),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty ButtonTitleProperty =
            DependencyProperty.Register("ButtonTitle",
                                        typeof(string),
                                        typeof(FirstStepControl),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty ButtonDescriptionProperty =
            DependencyProperty.Register("ButtonDescription",
                                        typeof(string),
                                        typeof(FirstStepControl),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty ButtonSubDescriptionProperty =
            DependencyProperty.Register("ButtonSubDescription",
                                        typeof(string),
                                        typeof(FirstStepControl),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Null until set, so anything bound to it receives no command before then.
        /// </summary>
        public static readonly DependencyProperty ButtonCommandProperty =
            DependencyProperty.Register("ButtonCommand",
                                        typeof(ICommand),
                                        typeof(FirstStepControl),
                                        new UIPropertyMetadata(null));

        static FirstStepControl()
        {
            // Without this the control would take Control's style and render no template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FirstStepControl), new FrameworkPropertyMetadata(typeof(FirstStepControl)));
        }

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue; bindings and styles write the
        /// dependency property directly, so logic added here would be bypassed.
        /// </summary>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public string ButtonTitle
        {
            get { return (string)GetValue(ButtonTitleProperty); }
            set { SetValue(ButtonTitleProperty, value); }
        }

        public string ButtonDescription
        {
            get { return (string)GetValue(ButtonDescriptionProperty); }
            set { SetValue(ButtonDescriptionProperty, value); }
        }

        public string ButtonSubDescription
        {
            get { return (string)GetValue(ButtonSubDescriptionProperty); }
            set { SetValue(ButtonSubDescriptionProperty, value); }
        }

        public ICommand ButtonCommand
        {
            get { return (ICommand)GetValue(ButtonCommandProperty); }
            set { SetValue(ButtonCommandProperty, value); }
        }
    }
}
