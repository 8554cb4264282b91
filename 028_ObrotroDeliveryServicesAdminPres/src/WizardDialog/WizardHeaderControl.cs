/*
 * Defines a WPF header control that carries a description string plus a support link's caption and
 * command alongside the inherited header and content, all as dependency properties so templates
 * and bindings can set them. The static constructor registers the three properties and points the
 * default style key at this type, so WPF looks for a style keyed to this control rather than using
 * HeaderedContentControl's.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
    public class WizardHeaderControl : HeaderedContentControl
    {
        /// <summary>
        /// Assigned in the static constructor, which runs before any instance exists, so the
        /// wrapper properties below always get a registered field.
        /// </summary>
        public static readonly DependencyProperty DescriptionTextProperty;
        public static readonly DependencyProperty SupportLinkCommandProperty;
        public static readonly DependencyProperty SupportLinkTextProperty;

        public string DescriptionText
        {
            get => (string)GetValue(DescriptionTextProperty);
            set => SetValue(DescriptionTextProperty, value);
        }

        public ICommand SupportLinkCommand
        {
            get => (ICommand)GetValue(SupportLinkCommandProperty);
            set => SetValue(SupportLinkCommandProperty, value);
        }

        public string SupportLinkText
        {
            get => (string)GetValue(SupportLinkTextProperty);
            set => SetValue(SupportLinkTextProperty, value);
        }

        static WizardHeaderControl()
        {
            // Each property defaults to null and has no change callback or coercion.
            DescriptionTextProperty = DependencyProperty.Register("DescriptionText", typeof(string), 
                typeof(WizardHeaderControl), new UIPropertyMetadata(null));
            SupportLinkCommandProperty = DependencyProperty.Register("SupportLinkCommand", typeof(ICommand), 
                typeof(WizardHeaderControl), new UIPropertyMetadata(null));
            SupportLinkTextProperty = DependencyProperty.Register("SupportLinkText", typeof(string), 
                typeof(WizardHeaderControl), new UIPropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof (WizardHeaderControl),
                new FrameworkPropertyMetadata(typeof(WizardHeaderControl)));
        }

    }
}
