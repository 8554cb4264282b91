using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Extensions
{
    /// <summary>
    /// This extension exposes an attached DependencyProperty, IsReadOnlyEx, which can be set in XAML on a RichTextBox.
    /// When IsReadOnlyEx is True, using commands that would normally be enabled are instead disabled.
    /// Further, certain other interactions and commands for RichTextBoxes will be disabled as well.
    /// In this way, the RichTextBox appears to be read-only, but using the Focusable and IsEnabled properties is avoided,
    /// and a user can select Text in the RichTextBox and copy the selection to the clip board with CTRL-C.
    /// </summary>
    public class RichTextBoxExtensions
    {
        /// <summary>
        /// AffectsRender forces a redraw when the flag flips, and IsReadOnlyExChanged attaches or
        /// detaches the blocking handlers.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyExProperty = DependencyProperty.RegisterAttached(
                "IsReadOnlyEx", typeof(bool), typeof(RichTextBoxExtensions), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, IsReadOnlyExChanged));

        /// <summary>
        /// We store the list of CommandBindings that are being attached to this RichTextBox in
        /// order to easily remove these event handlers when IsReadOnlyEx switches from true to false,
        /// such as when the RichTextBox is used in an ItemsControl or DataGrid and these elements
        /// decide to switch into Edit mode.
        /// </summary>
        private static readonly DependencyProperty IsReadOnlyExContextProperty = DependencyProperty.RegisterAttached(
            "IsReadOnlyExContext", typeof(IsReadOnlyExContext), typeof(RichTextBoxExtensions));

        public static bool GetIsReadOnlyEx(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(IsReadOnlyExProperty);
        }

        public static void SetIsReadOnlyEx(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(IsReadOnlyExProperty, value);
        }

        /// <summary>
        /// Only TextBoxBase targets are handled; setting the property on any other element does
        /// nothing.
        /// </summary>
        private static void IsReadOnlyExChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBoxBase textBox = d as TextBoxBase;
            if(null == textBox)
            {
                return;
            }

            // A null or false new value takes the removal branch, so removal relies on a context
            // stored by an earlier true.
            if(e.NewValue as bool? == true)
            {
                List<CommandBinding> commandBindings = GenerateCommandBindings();
                var context = new IsReadOnlyExContext { CommandBindings = commandBindings };
                // The context is stored before the bindings are added so the exact same instances
                // can be removed later.
                textBox.SetValue(IsReadOnlyExContextProperty, context);

                textBox.CommandBindings.AddRange(commandBindings);
                textBox.PreviewDrop += MarkEventAsHandled;
                textBox.PreviewKeyDown += IsReadOnlyExPreviewKeyDown;
                textBox.PreviewTextInput += MarkEventAsHandled;
            }
            else
            {
                // Reads the context saved when the flag went true; unsubscribing handlers that
                // were never added is harmless.
                var context = (IsReadOnlyExContext)textBox.GetValue(IsReadOnlyExContextProperty);
                textBox.ClearValue(IsReadOnlyExContextProperty);
                foreach(var commandBinding in context.CommandBindings)
                {
                    textBox.CommandBindings.Remove(commandBinding);
                }
                textBox.PreviewDrop -= MarkEventAsHandled;
                textBox.PreviewKeyDown -= IsReadOnlyExPreviewKeyDown;
                textBox.PreviewTextInput -= MarkEventAsHandled;
            }
        }

        /// <summary>
        /// Shared by drop and text input: marking the preview event handled stops the edit before
        /// it reaches the box.
        /// </summary>
        private static void MarkEventAsHandled(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Copy and select are left out of this list so the user can still select text and copy it.
        /// </summary>
        private static List<CommandBinding> GenerateCommandBindings()
        {
            List<CommandBinding> commandBindings =
                new List<CommandBinding>
                {
                    GenerateCommandBinding(EditingCommands.AlignCenter),
                    GenerateCommandBinding(EditingCommands.AlignJustify),
                    GenerateCommandBinding(EditingCommands.AlignLeft),
                    GenerateCommandBinding(EditingCommands.AlignRight),
                    GenerateCommandBinding(EditingCommands.DecreaseIndentation),
                    GenerateCommandBinding(EditingCommands.IncreaseIndentation),
                    GenerateCommandBinding(EditingCommands.ToggleBold),
                    GenerateCommandBinding(EditingCommands.ToggleBullets),
                    GenerateCommandBinding(EditingCommands.ToggleInsert),
                    GenerateCommandBinding(EditingCommands.ToggleItalic),
                    GenerateCommandBinding(EditingCommands.ToggleNumbering),
                    GenerateCommandBinding(EditingCommands.ToggleSubscript),
                    GenerateCommandBinding(EditingCommands.ToggleSuperscript),
                    GenerateCommandBinding(EditingCommands.ToggleUnderline),
                    GenerateCommandBinding(ApplicationCommands.Paste),
                    GenerateCommandBinding(ApplicationCommands.Cut)
                };
            return commandBindings;
        }

        private static CommandBinding GenerateCommandBinding(ICommand command)
        {
            // Execute does nothing, and CanExecute reports false and stops routing so no outer
            // binding can re-enable the command.
            return new CommandBinding(
                    command,
                    (localSender, localEventArgs) => { },
                    (localSender, localEventArgs) =>
                    {
                        localEventArgs.ContinueRouting = false;
                        localEventArgs.CanExecute = false;
                        localEventArgs.Handled = true;
                    });
        }

        private static void IsReadOnlyExPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // These keys edit without raising PreviewTextInput, so they must be stopped here;
            // arrow keys still move the caret.
            if(e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Space || e.Key == Key.Enter)
            {
                e.Handled = true;
            }
        }

        private sealed class IsReadOnlyExContext
        {
            public IEnumerable<CommandBinding> CommandBindings { get; set; }
        }
        
    }
}
