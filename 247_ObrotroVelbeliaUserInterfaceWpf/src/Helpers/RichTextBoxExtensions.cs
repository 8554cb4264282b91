/*
 * Attached IsReadOnlyEx property that makes a text box refuse edits without touching the control's
 * own IsReadOnly, so caret movement, selection and Copy still work. Turning it on adds command
 * bindings that disable paste, cut and the formatting commands. It also adds preview handlers that
 * swallow drops, typed text and the Backspace, Delete, Space and Enter keys. The bindings are kept
 * in a private attached context, so turning the property off can remove exactly those instances
 * and unhook the handlers. Elements that are not a TextBoxBase are ignored.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Collections;

namespace Obrotro.Velbelia.UserInterface.Wpf.Helpers
{
	public class RichTextBoxExtensions
	{
		private sealed class IsReadOnlyExContext
		{
			public IEnumerable<CommandBinding> CommandBindings { get; set; }
		}

		private static readonly DependencyProperty IsReadOnlyExContextProperty =
			DependencyProperty.RegisterAttached("IsReadOnlyExContext", typeof(IsReadOnlyExContext), typeof(RichTextBoxExtensions));

		public static readonly DependencyProperty IsReadOnlyExProperty =
			 DependencyProperty.RegisterAttached("IsReadOnlyEx", typeof(bool), typeof(RichTextBoxExtensions),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(IsReadOnlyExChanged)));

		public static bool GetIsReadOnlyEx(DependencyObject dependencyObject)
		{
			return (bool)dependencyObject.GetValue(IsReadOnlyExProperty);
		}

		public static void SetIsReadOnlyEx(DependencyObject dependencyObject, bool value)
		{
			dependencyObject.SetValue(IsReadOnlyExProperty, value);
		}

		private static void IsReadOnlyExChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var textBoxBase = d as TextBoxBase;
			if (textBoxBase == null) return;

			if ((e.NewValue as bool?).GetValueOrDefault())
			{
				var commandBindings = new[]
				{
					new CommandBinding(
						ApplicationCommands.Paste,
						(localSender, localEventArgs) =>
						{
						},
						(localSender, localEventArgs) =>
						{
							// Marking the query handled, with CanExecute false and ContinueRouting
							// false, stops it here, so the text box's built-in paste handling
							// never sees the command as enabled. CreateBlockingBinding does the
							// same for the other commands.
							localEventArgs.ContinueRouting = false;
							localEventArgs.CanExecute = false;
							localEventArgs.Handled = true;
						}),
					CreateBlockingBinding(ApplicationCommands.Cut),
					CreateBlockingBinding(EditingCommands.ToggleBold),
					CreateBlockingBinding(EditingCommands.ToggleItalic),
					CreateBlockingBinding(EditingCommands.ToggleUnderline),
					CreateBlockingBinding(EditingCommands.ToggleSubscript),
					CreateBlockingBinding(EditingCommands.ToggleSuperscript),
					CreateBlockingBinding(EditingCommands.IncreaseFontSize),
					CreateBlockingBinding(EditingCommands.DecreaseFontSize),
					CreateBlockingBinding(EditingCommands.AlignLeft),
					CreateBlockingBinding(EditingCommands.AlignCenter),
					CreateBlockingBinding(EditingCommands.AlignRight),
					CreateBlockingBinding(EditingCommands.AlignJustify),
					CreateBlockingBinding(EditingCommands.ToggleBullets),
					CreateBlockingBinding(EditingCommands.ToggleNumbering),
					CreateBlockingBinding(EditingCommands.IncreaseIndentation),
					CreateBlockingBinding(EditingCommands.DecreaseIndentation)
				};

				var naviCommandBindingContext = new IsReadOnlyExContext { CommandBindings = commandBindings };
				// The context is kept on the element so the off branch can remove the same
				// CommandBinding instances, because CommandBindings.Remove matches by instance and
				// not by command.
				textBoxBase.SetValue(IsReadOnlyExContextProperty, naviCommandBindingContext);

				textBoxBase.CommandBindings.AddRange(commandBindings);

				textBoxBase.PreviewDrop += MarkEventAsHandled;
				textBoxBase.PreviewKeyDown += IsReadOnlyExPreviewKeyDown;
				textBoxBase.PreviewTextInput += MarkEventAsHandled;
			}
			else
			{
				// The callback runs only when the value changes, and the default is false. This
				// branch therefore always follows an earlier true, so the context is present.
				var context = (IsReadOnlyExContext)textBoxBase.GetValue(IsReadOnlyExContextProperty);
				textBoxBase.ClearValue(IsReadOnlyExContextProperty);

				foreach (var commandBinding in context.CommandBindings)
				{
					textBoxBase.CommandBindings.Remove(commandBinding);
				}

				textBoxBase.PreviewDrop -= MarkEventAsHandled;
				textBoxBase.PreviewKeyDown -= IsReadOnlyExPreviewKeyDown;
				textBoxBase.PreviewTextInput -= MarkEventAsHandled;
			}
		}

		private static void IsReadOnlyExPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Backspace and Delete edit text without producing typed characters, so
			// PreviewTextInput alone would not stop them. Arrow keys and other navigation keys are
			// not handled and still move the caret.
			if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Space || e.Key == Key.Return)
				e.Handled = true;
		}

		private static void MarkEventAsHandled(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
		}

		private static CommandBinding CreateBlockingBinding(ICommand command)
		{
			return new CommandBinding(
				command,
				(localSender, localEventArgs) =>
				{
				},
				(localSender, localEventArgs) =>
				{
					localEventArgs.ContinueRouting = false;
					localEventArgs.CanExecute = false;
					localEventArgs.Handled = true;
				});
		}
	}
}
