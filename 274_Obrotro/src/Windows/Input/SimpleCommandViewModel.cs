/*
 * Holds the display data for one command, namely name, description, image id and visibility, in
 * plain fields, and raises PropertyChanged whenever a setter stores a different value. A separator
 * is an instance with a null command. Unlike CommandViewModel, nothing here recomputes visibility.
 */
namespace Obrotro.Windows.Input
{
    using System;
    using System.ComponentModel;
    using System.Windows.Input;

    /// <summary>
    /// A simple implementation of ICommandViewModel. Add your UI support as implemented here.
    /// This class supports PropertyChanged INPC.
    /// </summary>
    public class SimpleCommandViewModel : ICommandViewModel, INotifyPropertyChanged
    {
        private readonly ICommand _command;
        private string _displayName;
        private string _description;
        private Enum _imageId;
        /// <summary>
        /// Starts visible, and only an explicit assignment hides it.
        /// </summary>
        private bool _isVisible = true;

        /// <summary>
        /// The command may be null, which CreateSeparator relies on; no check is made here.
        /// </summary>
        public SimpleCommandViewModel(ICommand command)
        {
            this._command = command;
        }

        public static SimpleCommandViewModel CreateSeparator()
        {
            return new SimpleCommandViewModel(null);
        }

        public ICommand Command
        {
            get { return this._command; }
        }

        public string DisplayName
        {
            get { return this._displayName; }
            set
            {
                // Strings compare by value, so assigning an equal string raises no notification.
                if (this._displayName == value)
                {
                    return;
                }

                this._displayName = value;
                this.OnPropertyChanged("DisplayName");
            }
        }

        public string Description
        {
            get { return this._description; }
            set
            {
                if (this._description == value)
                {
                    return;
                }

                this._description = value;
                this.OnPropertyChanged("Description");
            }
        }

        public Enum ImageId
        {
            get { return this._imageId; }
            set
            {
                if (this._imageId == value)
                {
                    return;
                }

                this._imageId = value;
                this.OnPropertyChanged("ImageId");
            }
        }

        public bool IsVisible
        {
            get { return this._isVisible; }
            set
            {
                // Setting the same visibility again is ignored, so bound controls see a change
                // only when the flag actually flips.
                if (this._isVisible == value)
                {
                    return;
                }

                this._isVisible = value;
                this.OnPropertyChanged("IsVisible");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual so subclasses can extend notification. The handler is copied to a local before
        /// the null check, so an unsubscribe between the check and the call cannot invoke a null
        /// delegate.
        /// </summary>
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
