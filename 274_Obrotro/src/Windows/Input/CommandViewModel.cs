/*
 * Wraps a command for display, keeping its display name, description, image id, visibility and
 * async flag in a PropertyBag whose change notifications are re-raised as this object's own. When
 * a visibility predicate is supplied, IsVisible is recomputed each time WPF's CommandManager
 * suggests a requery. Visibility therefore follows the same triggers as command enablement.
 */
namespace Obrotro.Windows.Input
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Windows.Input;
    using Obrotro.Collections;

    public class CommandViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// A separator is marked by a null CommandId and carries a command that does nothing.
        /// </summary>
        public static CommandViewModel CreateSeparator()
        {
            return new CommandViewModel(null, new RelayCommand(o => { }));
        }

        public CommandViewModel(Enum commandId, ICommand command)
            : this(commandId, command, null)
        {
        }

        public CommandViewModel(Enum commandId, ICommand command, Func<bool> isVisibleHandler)
        {
            // Hooked first so that changes made by the rest of the constructor are forwarded like
            // any later ones.
            this._propertyBag.PropertyChanged += (s, e) => this.OnPropertyChanged(e.PropertyName);

            this.CommandId = commandId;
            this.Command = command;
            this.IsVisibleHandler = isVisibleHandler;

            // Without a predicate nothing is subscribed, and visibility is set only by Update
            // below or by direct assignment.
            if (this.IsVisibleHandler != null)
            {
                this.RequerySuggestedStrongReference = this.CommandManagerRequerySuggested;
                CommandManager.RequerySuggested += this.RequerySuggestedStrongReference;
            }

            // Sets the initial visibility without waiting for the first requery.
            this.Update();
        } 

        private readonly PropertyBag _propertyBag = new PropertyBag();

        public Enum CommandId { get; private set; }

        public ICommand Command { get; private set; }

        public string DisplayName
        {
            get { return this._propertyBag.Get(() => this.DisplayName); }
            set { this._propertyBag.Set(() => this.DisplayName, value); }
        }

        public string Description
        {
            get { return this._propertyBag.Get(() => this.Description); }
            set { this._propertyBag.Set(() => this.Description, value); }
        }

        public Enum ImageId
        {
            get { return this._propertyBag.Get(() => this.ImageId); }
            set { this._propertyBag.Set(() => this.ImageId, value); }
        }

        public bool IsVisible
        {
            get { return this._propertyBag.Get(() => this.IsVisible); }
            set { this._propertyBag.Set(() => this.IsVisible, value); }
        }

        public bool IsAsync
        {
            get { return _propertyBag.Get(() => this.IsAsync); }
            set { _propertyBag.Set(() => this.IsAsync, value); }
        }

        private Func<bool> IsVisibleHandler { get; set; }

        /// <summary>
        /// To prevent the CommandManager.RequerySuggested from garbage collecting our event handler,
        /// we need to keep a strong reference around.
        /// </summary>
        private EventHandler RequerySuggestedStrongReference { get; set; }

        private void CommandManagerRequerySuggested(object sender, EventArgs e)
        {
            this.Update();
        }

        /// <summary>
        /// A null predicate means always visible. With a predicate, any value assigned directly to
        /// IsVisible is overwritten at the next requery.
        /// </summary>
        private void Update()
        {
            this.IsVisible = this.IsVisibleHandler == null || this.IsVisibleHandler();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var eh = this.PropertyChanged;

            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
