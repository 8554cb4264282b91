/*
 * Base view model for a pluggable scope node that tracks loading and refresh-error state and
 * reports changes through PropertyChanged. The constructor resolves the shared event aggregator
 * and subscribes to refresh-started and refresh-failed events, and each handler acts only when the
 * derived class's IsForMe accepts the event. A failure builds an error model, and setting it also
 * clears IsLoading. Assigning View passes the form view on to its scope node.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions
{
    using System;
    using System.ComponentModel;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Microsoft.ManagementConsole;
    using Microsoft.Practices.Composite.Events;

    public abstract class PluggableScopeNodeViewModelBase : IScopeNodeView, INotifyPropertyChanged
    {
        #region Constructors

        protected PluggableScopeNodeViewModelBase()
        {
            this.EventAggregator = IoC.Resolve<IEventAggregator>();
            this.EventAggregator.GetEvent<ServiceRefreshStartedEvent>().Subscribe(OnRefreshStarted);
            this.EventAggregator.GetEvent<ServiceRefreshFailedEvent>().Subscribe(OnRefreshError);
        }
        #endregion

        #region Properties
        protected IEventAggregator EventAggregator { get; private set; }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private FormView view;

        public FormView View
        {
            get { return this.view; }
            // A null value, or a ScopeNode that does not implement IPluggableScopeNode, throws
            // here, because the cast and member access run without checks.
            set
            {
                this.view = value;
                ((IPluggableScopeNode)this.view.ScopeNode).View = this.view;
            }
        }

        protected void RaisePropertyChanged([Localizable(false)] string propertyName)
        {
            // With no subscribers nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void OnRefreshError(ServiceRefreshEventArgs eventArgs)
        {
            if (IsForMe(eventArgs))
            {
                var model = new RefreshErrorViewModel();

                // If the payload is not an Exception, the model is still assigned, but with no
                // ErrorDescription.
                var exception = eventArgs.Payload as Exception;

                if (exception != null)
                {
                    model.ErrorDescription = exception.Message;
                }

                RefreshErrorViewModel = model;
            }
        }

        /// <summary>
        /// Filters events from the shared aggregator down to those meant for this node.
        /// </summary>
        protected abstract bool IsForMe(ServiceEventArgs eventArgs);

        protected void OnRefreshStarted(ServiceRefreshEventArgs eventArgs)
        {
            if (IsForMe(eventArgs))
            {
                IsLoading = true;
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one does not call IsForMe.
        /// </summary>
        protected void OnRefreshComplete(EventArgs args)
        {
            IsLoading = false;
        }

        private RefreshErrorViewModel refreshErrorViewModel;

        public RefreshErrorViewModel RefreshErrorViewModel
        {
            get { return this.refreshErrorViewModel; }
            protected set
            {
                // Runs before the equality check, so loading is cleared even when the same model
                // is assigned again.
                IsLoading = false;
                if (this.refreshErrorViewModel != value)
                {
                    this.refreshErrorViewModel = value;
                    RaisePropertyChanged("RefreshErrorViewModel");
                }
            }
        }

        /// <summary>
        /// Starts true, so the node shows as loading until a refresh completes or fails.
        /// </summary>
        private bool isLoading = true;

        public bool IsLoading
        {
            get { return this.isLoading; }
            protected set
            {
                if (this.isLoading != value)
                {
                    this.isLoading = value;
                    RaisePropertyChanged("IsLoading");
                }
            }
        }
    }
}
