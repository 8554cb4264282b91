/*
 * Attached bool properties that move keyboard focus to the element they are set on. When one
 * changes on a FrameworkElement and its mode applies, the element is subscribed to
 * IsVisibleChanged so it is focused each time it becomes visible, and is focused at once if loaded
 * or else on its Loaded event. ScreenReaderFocusedElement acts only while ScreenReader.Enabled is
 * true, FocusedElement only while it is false, and CommonFocusedElement in both cases. Every path
 * ends in Focus, which retries once through the dispatcher when the first attempt fails.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Obrotro.Console.CommonControls
{
    public static class ObrotroFocusManager
    {
        public static readonly DependencyProperty ScreenReaderFocusedElementProperty =
            DependencyProperty.RegisterAttached(
                "ScreenReaderFocusedElement",
                typeof(bool),
                typeof(ObrotroFocusManager),
                new FrameworkPropertyMetadata(false,
                    (s, e) =>
                    {
                        var fwe = s as FrameworkElement;
                        if (fwe == null)
                        {
                            // IsLoaded and the Loaded event used below exist only on
                            // FrameworkElement; the exception propagates out of the SetValue or
                            // XAML assignment that caused the change.
                            throw new InvalidOperationException("This DependencyProperty must be added to a framework element");
                        }

                        // ScreenReader.Enabled is read only when the value changes; toggling it
                        // later neither adds nor removes these handlers.
                        if (ScreenReader.Enabled)
                        {
                            fwe.IsVisibleChanged += SetFocus;

                            if (fwe.IsLoaded)
                            {
                                Focus(fwe);
                            }
                            else
                            {
                                fwe.Loaded += FrameworkElementLoaded;
                            }
                        }
                    }));

        public static readonly DependencyProperty CommonFocusedElementProperty =
            DependencyProperty.RegisterAttached(
                "CommonFocusedElement",
                typeof(bool),
                typeof(ObrotroFocusManager),
                new FrameworkPropertyMetadata(false,
                    (s, e) =>
                    {
                        var fwe = s as FrameworkElement;
                        if (fwe == null)
                        {
                            throw new InvalidOperationException("This DependencyProperty must be added to a framework element");
                        }

                        // No screen reader check here, so this variant hooks the element in either
                        // mode.
                        fwe.IsVisibleChanged += SetFocus;

                        if (fwe.IsLoaded)
                        {
                            Focus(fwe);
                        }
                        else
                        {
                            fwe.Loaded += FrameworkElementLoaded;
                        }
                    }));

        public static readonly DependencyProperty FocusedElementProperty =
            DependencyProperty.RegisterAttached(
                "FocusedElement",
                typeof(bool),
                typeof(ObrotroFocusManager),
                new FrameworkPropertyMetadata(false,
                    (s, e) =>
                    {
                        var fwe = s as FrameworkElement;
                        if (fwe == null)
                        {
                            throw new InvalidOperationException("This DependencyProperty must be added to a framework element");
                        }

                        if (!ScreenReader.Enabled)
                        {
                            fwe.IsVisibleChanged += SetFocus;

                            if (fwe.IsLoaded)
                            {
                                Focus(fwe);
                            }
                            else
                            {
                                fwe.Loaded += FrameworkElementLoaded;
                            }
                        }
                    }));

        public static bool GetScreenReaderFocusedElement(DependencyObject obj)
        {
            return (bool)obj.GetValue(ScreenReaderFocusedElementProperty);
        }

        public static void SetScreenReaderFocusedElement(DependencyObject obj, bool value)
        {
            obj.SetValue(ScreenReaderFocusedElementProperty, value);
        }

        public static bool GetCommonFocusedElement(DependencyObject obj)
        {
            return (bool)obj.GetValue(CommonFocusedElementProperty);
        }

        public static void SetCommonFocusedElement(DependencyObject obj, bool value)
        {
            obj.SetValue(CommonFocusedElementProperty, value);
        }

        public static bool GetFocusedElement(DependencyObject obj)
        {
            return (bool)obj.GetValue(FocusedElementProperty);
        }

        public static void SetFocusedElement(DependencyObject obj, bool value)
        {
            obj.SetValue(FocusedElementProperty, value);
        }

        private static void SetFocus(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged carries the new IsVisible as a boxed bool; focus is taken only on
            // becoming visible, not on being hidden.
            if ((bool)e.NewValue)
            {
                Focus(sender as UIElement);
            }
        }

        private static void FrameworkElementLoaded(object sender, RoutedEventArgs e)
        {
            // Ignores a Loaded event whose original source is another element; the handler stays
            // attached, so each later Loaded of this element focuses it again.
            if (e.OriginalSource != sender)
            {
                return;
            }

            Focus(sender as UIElement);
        }

        public static void Focus(UIElement element)
        {
            // Null arrives from the handlers' as-UIElement casts and is ignored.
            if (element == null)
            {
                return;
            }

            // UIElement.Focus returns false when the element cannot take focus at that moment; the
            // retry is queued at Input priority, below Render and Loaded, so pending layout and
            // load work runs first. The retry's result is ignored, so there is at most one extra
            // attempt.
            if (!element.Focus())
            {
                element.Dispatcher.BeginInvoke(
                    DispatcherPriority.Input, (Action)(() => element.Focus())
                    );
            }
        }
    }
}
