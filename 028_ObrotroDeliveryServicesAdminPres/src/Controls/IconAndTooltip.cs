/*
 * Lookless control showing an icon with tooltip text. A change callback recomputes the read-only
 * HasTooltip flag whenever TooltipText changes, setting it true for non-empty text. Its icon and
 * size use TooltipIcon and TooltipIconSize, defaulting to OK and Small. The static constructor
 * also lengthens the tooltip show duration.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    [TemplatePart(Name = "PART_Icon", Type = typeof(StackPanel))]
    public class IconAndTooltip : Control
    {
        /// <summary>
        /// Starts as an empty string, so HasTooltip stays false until real text is set.
        /// </summary>
        public static readonly DependencyProperty TooltipTextProperty =
            DependencyProperty.Register("TooltipText",
                                        typeof(string),
                                        typeof(IconAndTooltip),
                                        new PropertyMetadata(string.Empty, TooltipChangedCallback));

        /// <summary>
        /// Only this key can write the flag; HasTooltipProperty below is the readable identifier
        /// for bindings.
        /// </summary>
        public static readonly DependencyPropertyKey HasTooltipKey =
            DependencyProperty.RegisterReadOnly("HasTooltip",
                                                typeof(bool),
                                                typeof(IconAndTooltip),
                                                new PropertyMetadata(false));

        public static readonly DependencyProperty HasTooltipProperty =
            HasTooltipKey.DependencyProperty;

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon",
                                        typeof(TooltipIcon),
                                        typeof(IconAndTooltip),
                                        new PropertyMetadata(TooltipIcon.OK));

        public static readonly DependencyProperty IconSizeProperty =
            DependencyProperty.Register("IconSize",
                                        typeof(TooltipIconSize),
                                        typeof(IconAndTooltip),
                                        new PropertyMetadata(TooltipIconSize.Small));

        static IconAndTooltip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconAndTooltip), new FrameworkPropertyMetadata(typeof(IconAndTooltip)));
            // The override targets DependencyObject, not just this type, so once this class is
            // first used every element still on the default keeps tooltips open for 60000 ms, i.e.
            // 60 seconds.
            ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(DependencyObject), new FrameworkPropertyMetadata(60000));
        }

        public string TooltipText
        {
            get { return (string)GetValue(TooltipTextProperty); }
            set { SetValue(TooltipTextProperty, value); }
        }

        private static void TooltipChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var control = (IconAndTooltip)property;
            // null or "" gives false; any other text gives true.
            control.HasTooltip = !string.IsNullOrEmpty(control.TooltipText);
        }

        public bool HasTooltip
        {
            get { return (bool)GetValue(HasTooltipProperty); }
            // Writes through HasTooltipKey, since the read-only property rejects SetValue with its
            // public identifier.
            private set { SetValue(HasTooltipKey, value); }
        }

        public TooltipIcon Icon
        {
            get { return (TooltipIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public TooltipIconSize IconSize
        {
            get { return (TooltipIconSize)GetValue(IconSizeProperty); }
            set { SetValue(IconSizeProperty, value); }
        }
    }
}
