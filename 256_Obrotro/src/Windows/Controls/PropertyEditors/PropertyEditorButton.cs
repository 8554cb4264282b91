using System;
using System.ComponentModel;

using Obrotro.Collections;
using Obrotro.Windows.Input;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    /// <summary>
    /// One button of a property editor. IsEnabled, IsVisible and Text are the editor's own values;
    /// the owner combines them with the selected page's overrides into the effective values that a
    /// view shows. Command can execute while the effective button is enabled.
    /// </summary>
    public sealed class PropertyEditorButton : INotifyPropertyChanged
    {
        internal PropertyEditorButton(
            PropertyEditorButtonId id,
            Action<object> executeAction,
            bool isEnabled,
            bool isVisible,
            string defaultText,
            Action updateAction)
        {
            PropertyBag = new PropertyBag();
            PropertyBag.Set<bool>("IsEnabled", isEnabled);
            PropertyBag.Set<bool>("IsVisible", isVisible);
            // Subscribed after the initial values, so the owner is not asked to update a button
            // that it has not stored yet.
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);

            Id = id;
            DefaultText = defaultText;
            UpdateAction = updateAction;
            Command = new DelegateCommand(executeAction, parameter => EffectiveIsEnabled);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PropertyEditorButtonId Id { get; private set; }

        public DelegateCommand Command { get; private set; }

        internal string DefaultText { get; private set; }

        public bool IsEnabled
        {
            get
            {
                return PropertyBag.Get<bool>("IsEnabled");
            }
        }

        public bool IsVisible
        {
            get
            {
                return PropertyBag.Get<bool>("IsVisible");
            }
        }

        /// <summary>
        /// The editor's own label; empty leaves DefaultText, and a page's Text overrides both.
        /// </summary>
        public string Text
        {
            get
            {
                return PropertyBag.Get<string>("Text");
            }
            set
            {
                PropertyBag.Set<string>("Text", value);
            }
        }

        public bool EffectiveIsEnabled
        {
            get
            {
                return PropertyBag.Get<bool>("EffectiveIsEnabled");
            }
            internal set
            {
                PropertyBag.Set<bool>("EffectiveIsEnabled", value);
            }
        }

        public bool EffectiveIsVisible
        {
            get
            {
                return PropertyBag.Get<bool>("EffectiveIsVisible");
            }
            internal set
            {
                PropertyBag.Set<bool>("EffectiveIsVisible", value);
            }
        }

        public string EffectiveText
        {
            get
            {
                return PropertyBag.Get<string>("EffectiveText");
            }
            internal set
            {
                PropertyBag.Set<string>("EffectiveText", value);
            }
        }

        /// <summary>
        /// True for the first of the owner's DefaultButtons that is enabled and visible.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return PropertyBag.Get<bool>("IsDefault");
            }
            internal set
            {
                PropertyBag.Set<bool>("IsDefault", value);
            }
        }

        private PropertyBag PropertyBag { get; set; }
        private Action UpdateAction { get; set; }

        internal void Update()
        {
            UpdateAction.Invoke();
        }

        /// <summary>
        /// A change to the editor's own label has the owner work out the effective values again
        /// before listeners are notified; a change of the effective enabled state re-asks the
        /// command's CanExecute.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "Text":
                    UpdateAction.Invoke();
                    break;

                case "EffectiveIsEnabled":
                    Command.Update();
                    break;
            }

            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
