using System;
using System.Windows;
using System.Windows.Input;

namespace Obrotro.Console.CommonControls
{


    /// <summary>
    /// ICommand that forwards to a bindable Command. As a Freezable it can be declared as a
    /// resource and take a binding on Command.
    /// </summary>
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
            // With no Command set, this reports false.
            return Command != null && Command.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            Command.Execute(parameter);
        }

        public event EventHandler CanExecuteChanged;


        private static void OnCommandChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CommandReference commandReference = d as CommandReference;
            if (commandReference == null)
            {
                return;
            }

            ICommand oldCommand = e.OldValue as ICommand;
            if (oldCommand != null)
            {
                // Handlers move from the old command to the new one. Only handlers subscribed when
                // Command changes are passed on.
                oldCommand.CanExecuteChanged -= commandReference.CanExecuteChanged;
            }

            ICommand newCommand = e.NewValue as ICommand;
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += commandReference.CanExecuteChanged;
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            // Freezable needs this to create copies when cloning or freezing.
            return new CommandReference();
        }
    }
}
