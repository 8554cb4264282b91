using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Base class for the chrome for buttons.
    /// </summary>
    [TemplateVisualState(GroupName = "FocusStates", Name = "Focused")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Unfocused")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Selected")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Unselected")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Pressed")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    public abstract class ButtonChromeBase : ContentControl
    {
        /// <summary>
        /// Identifies the RenderPressed dependency property.
        /// </summary>
        public static readonly DependencyProperty RenderPressedProperty =
            DependencyProperty.Register(
                "RenderPressed",
                typeof(bool),
                typeof(ButtonChromeBase),
                new UIPropertyMetadata(false, RenderPropertyChanged));

        /// <summary>
        /// Identifies the RenderMouseOver dependency property.
        /// </summary>
        public static readonly DependencyProperty RenderMouseOverProperty =
            DependencyProperty.Register(
                "RenderMouseOver",
                typeof(bool),
                typeof(ButtonChromeBase),
                new UIPropertyMetadata(false, RenderPropertyChanged));

        /// <summary>
        /// Identifies the RenderDefaulted dependency property.
        /// </summary>
        public static readonly DependencyProperty RenderDefaultedProperty =
            DependencyProperty.Register(
                "RenderDefaulted",
                typeof(bool),
                typeof(ButtonChromeBase),
                new UIPropertyMetadata(false, RenderPropertyChanged));

        /// <summary>
        /// Identifies the RenderSelected dependency property.
        /// </summary>
        public static readonly DependencyProperty RenderSelectedProperty =
            DependencyProperty.Register(
                "RenderSelected",
                typeof(bool),
                typeof(ButtonChromeBase),
                new UIPropertyMetadata(false, RenderPropertyChanged));

        /// <summary>
        /// Initializes a new instance of the ButtonChromeBase class.
        /// </summary>
        protected ButtonChromeBase()
            : base()
        {
            // The chrome only draws states for a button that owns focus, so it must not take
            // keyboard focus itself.
            this.Focusable = false;

            // When the button chrome is enabled, disabled or loaded, then update the control state of the button:
            DependencyPropertyChangedEventHandler isEnabledChangedHandler = (s, e) => this.UpdateStates(true);
            // IsEnabled changes while shown, so the state change is animated.
            this.IsEnabledChanged += isEnabledChangedHandler;

            // On load the template has just been applied, so states are set without transitions to
            // avoid animating from defaults.
            RoutedEventHandler loadedHandler = (s, e) => this.UpdateStates(false);
            this.Loaded += loadedHandler;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the button chrome should be rendered as pressed.
        /// </summary>
        public bool RenderPressed
        {
            get
            {
                return (bool)this.GetValue(RenderPressedProperty);
            }

            set
            {
                this.SetValue(RenderPressedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the button chrome should be rendered as mouse over.
        /// </summary>
        public bool RenderMouseOver
        {
            get
            {
                return (bool)this.GetValue(RenderMouseOverProperty);
            }

            set
            {
                this.SetValue(RenderMouseOverProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the button chrome should be rendered as defaulted.
        /// </summary>
        public bool RenderDefaulted
        {
            get
            {
                return (bool)this.GetValue(RenderDefaultedProperty);
            }

            set
            {
                this.SetValue(RenderDefaultedProperty, value);
            }
        }

        /// <summary>
        /// Handles the rendering properties such as mouseover and pressed changing.
        /// </summary>
        /// <param name="thisDependencyObject">The dependency object for the property that has changed.</param>
        /// <param name="e">Event arguments containing details of the property change.</param>
        protected static void RenderPropertyChanged(DependencyObject thisDependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // The callback is shared by all render properties, including those on derived classes,
            // so the cast relies on every registration naming a ButtonChromeBase subclass as
            // owner.
            ButtonChromeBase thisObject = (ButtonChromeBase)thisDependencyObject;
            // Property changes are animated; only the load path skips transitions.
            thisObject.UpdateStates(true);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the chrome container should be rendered as selected.
        /// </summary>
        public bool RenderSelected
        {
            get
            {
                return (bool)this.GetValue(RenderSelectedProperty);
            }

            set
            {
                this.SetValue(RenderSelectedProperty, value);
            }
        }

        /// <summary>
        /// Updates the visual states of the chrome.
        /// </summary>
        /// <param name="useTransitions">If value is true, the transitions between the states should be animated.</param>
        protected virtual void UpdateStates(bool useTransitions)
        {
            // Disabled wins over pressed and mouse over, and pressed wins over mouse over, so only
            // one CommonStates state is chosen even when several flags are true.
            if (!this.IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
            }
            else if (this.RenderPressed)
            {
                VisualStateManager.GoToState(this, "Pressed", useTransitions);
            }
            else if (this.RenderMouseOver)
            {
                VisualStateManager.GoToState(this, "MouseOver", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", useTransitions);
            }

            // The FocusStates group is driven by RenderDefaulted, not keyboard focus; a disabled
            // chrome always shows Unfocused even when defaulted.
            if (this.IsEnabled && this.RenderDefaulted)
            {
                VisualStateManager.GoToState(this, "Focused", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Unfocused", useTransitions);
            }

            // Selection is independent of IsEnabled, so a disabled chrome can still show Selected.
            if (this.RenderSelected)
            {
                VisualStateManager.GoToState(this, "Selected", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "Unselected", useTransitions);
            }
        }
    }
}
