/*
 * Attached properties that let key bindings declared in markup invoke a command supplied by a
 * binding. When InputBindings is set on a UIElement, each KeyBinding's key and modifiers are
 * copied into new KeyBindings on the element, wired to the element's attached Command and
 * CommandParameter; other kinds of input binding are skipped. Command and CommandParameter must
 * already be set when InputBindings changes, because the copy is made only in that callback.
 * Changing either of them afterwards does not rebuild the bindings. Static lists record each
 * first-time command and binding collection.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Obrotro.Velbelia.UserInterface.Wpf.Controls
{
    public class InputBindingsHelper
    {
        private static readonly DependencyProperty CommandProperty = 
            DependencyProperty.RegisterAttached(
                "Command", 
                typeof(ICommand),
                typeof(InputBindingsHelper),
                new PropertyMetadata(
                    new PropertyChangedCallback(CommandChanged)));

        private static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached(
                "CommandParameter",
                typeof(object),
                typeof(InputBindingsHelper),
                new PropertyMetadata(
                    new PropertyChangedCallback(CommandChanged)));

        private static readonly DependencyProperty InputBindingsProperty =
            DependencyProperty.RegisterAttached(
                "InputBindings",
                typeof(InputBindingCollection),
                typeof(InputBindingsHelper),
                new PropertyMetadata(
                    new PropertyChangedCallback(InputBindingsChanged)));

        private static List<ICommand> _commands = new List<ICommand>();
        private static List<InputBindingCollection> _bindingCollections = new List<InputBindingCollection>();

        public static ICommand GetCommand(DependencyObject target)
        {
            return (ICommand)target.GetValue(CommandProperty);
        }
        public static void SetCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(CommandProperty, value);
        }
        public static object GetCommandParameter(DependencyObject target)
        {
            return target.GetValue(CommandParameterProperty);
        }
        public static void SetCommandParameter(DependencyObject target, object value)
        {
            target.SetValue(CommandParameterProperty, value);
        }
        public static InputBindingCollection GetInputBindings(DependencyObject target)
        {
            return (InputBindingCollection)target.GetValue(InputBindingsProperty);
        }
        public static void SetInputBindings(DependencyObject target, InputBindingCollection value)
        {
            target.SetValue(InputBindingsProperty, value);
        }

        private static void CommandChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            // Only the first assignment of Command on an element is recorded. CommandParameter
            // changes share this callback but are filtered out by the property check.
            if (args.Property == CommandProperty && args.OldValue == null)
            {
                _commands.Add((ICommand)args.NewValue);
            }
        }
        private static void InputBindingsChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            UIElement uiTarget = target as UIElement;
            if (uiTarget == null)
                return;

            ICommand command = GetBindingCommand(target);
            object commandParameter = GetBindingCommandParameter(target);
            InputBindingCollection bindings = (InputBindingCollection)args.NewValue;

            // The collection is recorded only when the element had none before, so replacing one
            // collection with another adds nothing to the list.
            if (args.OldValue == null)
            {
                _bindingCollections.Add(bindings);
            }

            // Without a command nothing is copied, and the element's existing input bindings stay
            // as they are.
            if (command != null)
            {
                // Clearing first removes every input binding on the element, including ones not
                // created here, so repeated changes do not pile up copies.
                uiTarget.InputBindings.Clear();
                foreach (InputBinding b in bindings)
                {
                    KeyBinding keyBinding = b as KeyBinding;
                    if (keyBinding != null)
                    {
                        // A fresh KeyBinding is built instead of reusing the declared one, so the
                        // declared collection is left untouched and the command comes from the
                        // attached property rather than from the declared binding.
                        KeyBinding keyBindingClone = new KeyBinding();
                        keyBindingClone.Key = keyBinding.Key;
                        keyBindingClone.Modifiers = keyBinding.Modifiers;

                        keyBindingClone.Command = command;
                        keyBindingClone.CommandParameter = commandParameter;

                        uiTarget.InputBindings.Add(keyBindingClone);
                    }
                }
            }
        }

        private static ICommand GetBindingCommand(DependencyObject target)
        {
            object c = target.GetValue(CommandProperty);
            if (c != null)
            {
                ICommand command = (ICommand)c;
                return command;
            }
            return null;
        }
        private static object GetBindingCommandParameter(DependencyObject target)
        {
            object arg = target.GetValue(CommandParameterProperty);
            return arg;
        }
    }
}
