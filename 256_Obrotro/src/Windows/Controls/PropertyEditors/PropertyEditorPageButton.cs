/*
 * Holds one page's settings for a single button Id. It calls the update callback given at
 * construction whenever IsEnabled, IsVisible or Text changes in its PropertyBag, and only then
 * raises PropertyChanged. The constructor is internal, so instances are created only inside this
 * assembly.
 */
using System;
using System.ComponentModel;

using Obrotro.Collections;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    public sealed class PropertyEditorPageButton : INotifyPropertyChanged
    {
        internal PropertyEditorPageButton(PropertyEditorButtonId id, Action updatedAction)
        {
            PropertyBag = new PropertyBag();
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);

            Id = id;
            UpdatedAction = updatedAction;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PropertyEditorButtonId Id { get; private set; }

        /// <summary>
        /// Nullable; PropertyEditorHelper treats a null page-level value as deferring to the
        /// owner's value.
        /// </summary>
        public bool? IsEnabled
        {
            get
            {
                return PropertyBag.Get<bool?>("IsEnabled");
            }
            set
            {
                PropertyBag.Set<bool?>("IsEnabled", value);
            }
        }

        public bool? IsVisible
        {
            get
            {
                return PropertyBag.Get<bool?>("IsVisible");
            }
            set
            {
                PropertyBag.Set<bool?>("IsVisible", value);
            }
        }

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

        private PropertyBag PropertyBag { get; set; }
        private Action UpdatedAction { get; set; }

        private void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                // Only these three names invoke the callback, and it runs before PropertyChanged
                // whether or not there are subscribers; any other property name is only forwarded.
                case "IsEnabled":
                case "IsVisible":
                case "Text":
                    UpdatedAction.Invoke();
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
