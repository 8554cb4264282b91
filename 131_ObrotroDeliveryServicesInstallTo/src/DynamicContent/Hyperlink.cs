/*
 * Provides a shadow Hyperlink, built on Span, that forwards clicks, navigation and commanding to
 * an inner System.Windows.Documents.Hyperlink. Event subscriptions go straight to the inner
 * element. Dependency properties are registered with AddOwner and copied onto the inner element
 * through change callbacks, and DoClick and BaseUri call through to it. The shadow holds the
 * values, while the inner hyperlink raises the events.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent
{
    [TextElementEditingBehaviorAttribute(IsMergeable = false, IsTypographicOnly = false)]
    [UIPermissionAttribute(SecurityAction.InheritanceDemand, Unrestricted = true)]
    public class Hyperlink : Span, ICommandSource, System.Windows.Markup.IUriContext
    {
        /// <summary>
        /// Each public constructor builds a WPF Hyperlink and passes it through the internal
        /// constructor to Span, which sets up Inlines over it.
        /// </summary>
        public Hyperlink()
            : this(new System.Windows.Documents.Hyperlink())
        { }

        public Hyperlink(Inline childInline)
            : this(new System.Windows.Documents.Hyperlink(childInline.InnerInlineElement))
        { }

        public Hyperlink(Inline childInline, TextPointer insertionPosition)
            : this(new System.Windows.Documents.Hyperlink(childInline.InnerInlineElement, insertionPosition))
        { }

        public Hyperlink(TextPointer start, TextPointer end)
            : this(new System.Windows.Documents.Hyperlink(start, end))
        { }

        /// <summary>
        /// DynamicContentInstanceCreator also uses this constructor to wrap a WPF Hyperlink that
        /// already exists.
        /// </summary>
        internal Hyperlink(System.Windows.Documents.Hyperlink hyperlink)
            : base(hyperlink)
        { }

        /// <summary>
        /// Private typed view of the inner element that every forwarding member goes through.
        /// </summary>
        private System.Windows.Documents.Hyperlink InnerElement
        {
            get
            {
                return InnerTextElement as System.Windows.Documents.Hyperlink;
            }
        }

        /// <summary>
        /// Notifies listeners that Button logic should be executed.
        /// </summary>
        [Category("Behavior")]
        public event RoutedEventHandler Click
        {
            // Handlers are attached to the inner element. They run when the inner hyperlink raises
            // Click and receive that element, not this shadow, as sender.
            add
            {
                this.InnerElement.Click += value;
            }
            remove
            {
                this.InnerElement.Click -= value;
            }
        }

        /// <summary>
        /// Hyperlink.ClickEvent is the same routed event as ButtonBase.ClickEvent, taken over with
        /// AddOwner.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = System.Windows.Controls.Primitives.ButtonBase.ClickEvent.AddOwner(typeof(Hyperlink));

        public event RequestNavigateEventHandler RequestNavigate
        {
            add
            {
                // Forwards the same way as Click: a navigation request raised by the inner
                // hyperlink reaches these handlers, with the inner element as sender.
                this.InnerElement.RequestNavigate += value;
            }
            remove
            {
                this.InnerElement.RequestNavigate -= value;
            }
        }

        public static readonly RoutedEvent RequestNavigateEvent = System.Windows.Documents.Hyperlink.RequestNavigateEvent.AddOwner(typeof(Hyperlink));

        [Category("Navigation"), Bindable(true), Localizability(LocalizationCategory.Hyperlink)]
        public Uri NavigateUri
        {
            // Returns the shadow's value, which is the WPF default until a value is set here.
            get
            {
                return (Uri)GetValue(NavigateUriProperty);
            }
            set
            {
                SetValue(NavigateUriProperty, value);
            }
        }

        /// <summary>
        /// The default is copied from the WPF Hyperlink, and the callback pushes each new Uri to
        /// the inner element.
        /// </summary>
        public static readonly DependencyProperty NavigateUriProperty =
            System.Windows.Documents.Hyperlink.NavigateUriProperty.AddOwner(
                typeof(Hyperlink),
                new FrameworkPropertyMetadata(
                    System.Windows.Documents.Hyperlink.NavigateUriProperty.DefaultMetadata.DefaultValue,
                        OnNavigateUriChanged));

        private static void OnNavigateUriChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Hyperlink h = (Hyperlink)o;
            h.InnerElement.NavigateUri = h.NavigateUri;
        }

        [Localizability(LocalizationCategory.None, Modifiability = Modifiability.Unmodifiable), Category("Navigation"), Bindable(true)]
        public string TargetName
        {
            get
            {
                return (string)GetValue(TargetNameProperty);
            }
            set
            {
                SetValue(TargetNameProperty, value);
            }
        }

        /// <summary>
        /// The change handler copies TargetName set here to the inner Hyperlink.
        /// </summary>
        public static readonly DependencyProperty TargetNameProperty =
            System.Windows.Documents.Hyperlink.TargetNameProperty.AddOwner(
                typeof(Hyperlink),
                new FrameworkPropertyMetadata(
                    System.Windows.Documents.Hyperlink.TargetNameProperty.DefaultMetadata.DefaultValue,
                        OnTargetNameChanged));

        private static void OnTargetNameChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Hyperlink h = (Hyperlink)o;
            h.InnerElement.TargetName = h.TargetName;
        }

        [Bindable(true), Localizability(LocalizationCategory.NeverLocalize), Category("Action")]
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

        /// <summary>
        /// Command, CommandParameter and CommandTarget each have their own callback. After setting
        /// Command, the inner element keeps its old parameter until CommandParameter is set too.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            System.Windows.Documents.Hyperlink.CommandProperty.AddOwner(
                typeof(Hyperlink),
                new FrameworkPropertyMetadata(
                    System.Windows.Documents.Hyperlink.CommandProperty.DefaultMetadata.DefaultValue,
                        OnCommandChanged));

        /// <summary>
        /// Copies whatever value is current, so setting Command to null clears it on the inner
        /// element as well.
        /// </summary>
        private static void OnCommandChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Hyperlink h = (Hyperlink)o;
            h.InnerElement.Command = h.Command;
        }

        [Category("Action"), Bindable(true), Localizability(LocalizationCategory.NeverLocalize)]
        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        public static readonly DependencyProperty CommandParameterProperty =
            System.Windows.Documents.Hyperlink.CommandParameterProperty.AddOwner(
                typeof(Hyperlink),
                new FrameworkPropertyMetadata(
                    System.Windows.Documents.Hyperlink.CommandParameterProperty.DefaultMetadata.DefaultValue,
                        OnCommandParameterChanged));

        /// <summary>
        /// If a parameter is set before the command, it is already on the inner element when the
        /// command arrives.
        /// </summary>
        private static void OnCommandParameterChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Hyperlink h = (Hyperlink)o;
            h.InnerElement.CommandParameter = h.CommandParameter;
        }

        [Category("Action"), Bindable(true)]
        public IInputElement CommandTarget
        {
            get
            {
                return (IInputElement)GetValue(CommandTargetProperty);
            }
            set
            {
                SetValue(CommandTargetProperty, value);
            }
        }

        public static readonly DependencyProperty CommandTargetProperty =
            System.Windows.Documents.Hyperlink.CommandTargetProperty.AddOwner(
                typeof(Hyperlink),
                new FrameworkPropertyMetadata(
                    System.Windows.Documents.Hyperlink.CommandTargetProperty.DefaultMetadata.DefaultValue,
                        OnCommandTargetChanged));

        /// <summary>
        /// Null is copied to the inner element like any other value.
        /// </summary>
        private static void OnCommandTargetChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            Hyperlink h = (Hyperlink)o;
            h.InnerElement.CommandTarget = h.CommandTarget;
        }

        /// <summary>
        /// Simulates a button click. 
        /// </summary>
        public void DoClick()
        {
            // Hands the whole click to the inner hyperlink, the element where handlers added
            // through Click are attached.
            InnerElement.DoClick();
        }

        /// <summary>
        /// These explicit IUriContext members keep no base Uri of their own; reads and writes go to
        /// the inner hyperlink's IUriContext. When the XAML loader sets BaseUri on this element,
        /// the value therefore lands on the inner one.
        /// </summary>
        Uri System.Windows.Markup.IUriContext.BaseUri
        {
            get
            {
                return ((System.Windows.Markup.IUriContext)InnerElement).BaseUri;
            }
            set
            {
                ((System.Windows.Markup.IUriContext)InnerElement).BaseUri = value;
            }
        }
    }
}
