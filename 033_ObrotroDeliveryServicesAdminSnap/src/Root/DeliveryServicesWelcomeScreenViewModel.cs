/*
 * Holds the state the welcome screen binds to: a loading flag, a refresh error model and a
 * disabled-console model, each raising PropertyChanged when it changes. The constructor subscribes
 * to three aggregator events, so whoever publishes them drives the loading flag, the error and the
 * console-enabled state. Setting a new error or disabled-console model also ends loading. View
 * must be set before IsInitialConfigMode or SwitchToFullMode is used, since both reach the scope
 * node through it.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Root
{
    public class DeliveryServicesWelcomeScreenViewModel : IScopeNodeView, INotifyPropertyChanged
    {
        private RefreshErrorViewModel refreshErrorViewModel;
        private ConsoleDisabledViewModel consoleDisabledViewModel;
        /// <summary>
        /// Starts true, so the screen shows loading until a loading event, a changed error or a
        /// changed disabled-console model sets it false.
        /// </summary>
        private bool isLoading = true;

        public DeliveryServicesWelcomeScreenViewModel()
        {
            EventAggregator = IoC.Resolve<IEventAggregator>();
            EventAggregator.GetEvent<WelcomeScreenLoadingEvent>().Subscribe(b =>
            {
                this.IsLoading = b;
            });

            EventAggregator.GetEvent<WelcomeScreenErrorEvent>().Subscribe(model =>
            {
                RefreshErrorViewModel = model;
            });
            EventAggregator.GetEvent<ConsolePropertyChangedEvent>().Subscribe(OnConsolePropertyChanged);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public FormView View { get; set; }

        public RefreshErrorViewModel RefreshErrorViewModel
        {
            get { return refreshErrorViewModel; }
            set 
            { 
                if (refreshErrorViewModel != value)
                {
                    refreshErrorViewModel = value;
                    RaisePropertyChanged("RefreshErrorViewModel");
                    // Any change here, including clearing to null, ends loading; publishing null
                    // when the error is already null changes nothing.
                    IsLoading = false;
                }
            }
        }

        private void OnConsolePropertyChanged(ConsolePropertyChangedEventArgs args)
        {
            if (args.Property != ConsoleProperty.ConsoleEnabled)
            {
                return;
            }

            // NewValue is carried as object; the welcome screen publishes a bool here.
            var consoleEnabled = Convert.ToBoolean(args.NewValue);

            // an enabled console has no disabled view to show
            if (consoleEnabled)
            {
                ConsoleDisabledViewModel = null;
            }
            else
            {
                // Example: a published false resolves a ConsoleDisabledViewModel here, and its
                // setter raises the change and sets IsLoading to false.
                ConsoleDisabledViewModel = IoC.Resolve<ConsoleDisabledViewModel>();
            }
        }

        public ConsoleDisabledViewModel ConsoleDisabledViewModel
        {
            get { return consoleDisabledViewModel; }
            set 
            { 
                if (consoleDisabledViewModel != value)
                {
                    consoleDisabledViewModel = value;
                    RaisePropertyChanged("ConsoleDisabledViewModel");
                    IsLoading = false;
                }
            }
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading != value)
                {
                    isLoading = value;
                    RaisePropertyChanged("IsLoading");
                }
            }
        }

        public bool IsInitialConfigMode
        {
            get
            {
                // Throws if View has not been set, as is the case before the screen's Initialize
                // runs.
                return ((DeliveryServicesNode)View.ScopeNode).Mode == OperationMode.InitialConfig;
            }
        }

        public ICommand SwitchToFullMode
        {
            get
            {
                // Each read builds a new command; executing it sets the node's mode to full
                // config.
                return new DelegateCommand<object>((o) =>
                {
                    ((DeliveryServicesNode)View.ScopeNode).Mode = OperationMode.FullConfig;
                });
            }
        }

        private IEventAggregator EventAggregator { get; set; }

        private void RaisePropertyChanged([Localizable(false)] string propertyName)
        {
            // Copying the handler first avoids a race where the last subscriber detaches between
            // the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
