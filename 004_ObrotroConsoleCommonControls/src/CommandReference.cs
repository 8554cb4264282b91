/*
 * Exposes the command held in the Command dependency property as a Freezable ICommand, and
 * forwards CanExecute and Execute to it. When Command changes, OnCommandChanged moves one cached
 * handler from the old command to the new one. That handler re-raises CanExecuteChanged with this
 * reference as the sender.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Obrotro.Console.CommonControls
{


    public class CommandReference : Freezable, ICommand
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandReference),
                                        new PropertyMetadata(OnCommandChanged));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public bool CanExecute(object parameter)
        {
            // Returns false while no Command is set, so bound sources stay disabled until one is
            // assigned.
            return Command != null && Command.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // Unlike CanExecute, this does not check Command for null, so Command must be set
            // before it is called.
            Command.Execute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        // Held here so that commands which keep only weak references to handlers still raise it.
        private EventHandler innerCanExecuteChanged;

        private void OnInnerCanExecuteChanged(object sender, EventArgs e)
        {
            // Copied to a local so the null check and the call use the same delegate list.
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }


        private static void OnCommandChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CommandReference commandReference = d as CommandReference;
            if (commandReference == null)
            {
                return;
            }

            // Created on the first change and then kept, so every later change subscribes and
            // unsubscribes the same delegate instance.
            commandReference.innerCanExecuteChanged =
                commandReference.innerCanExecuteChanged ?? commandReference.OnInnerCanExecuteChanged;

            ICommand oldCommand = e.OldValue as ICommand;
            if (oldCommand != null)
            {
                // The old command stops notifying; the new command's notifications are passed on
                // to whoever is subscribed to this reference at the time they are raised.
                oldCommand.CanExecuteChanged -= commandReference.innerCanExecuteChanged;
            }

            ICommand newCommand = e.NewValue as ICommand;
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += commandReference.innerCanExecuteChanged;
            }
        }

        /// <summary>
        /// Freezable needs this to make copies, and the new instance starts with no Command.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new CommandReference();
        }
    }
}
