/*
 * Abstract page of a property editor whose state lives in a PropertyBag. Every PropertyChanged the
 * bag raises is routed through OnPropertyChanged, which runs side effects before notifying
 * listeners. A change to IsSelectable is reported to the Owner editor, and a change to IsSelected
 * runs the selected or deselected hook. Content is produced lazily by the content hook on first
 * read. Derived classes supply the hooks, and the internal abstract members keep derivation inside
 * this assembly.
 */
using System.ComponentModel;

using Obrotro.Collections;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    public abstract class PropertyEditorPage : INotifyPropertyChanged
    {
        protected abstract object InvokeContentFunc();
        internal abstract bool InvokePreviewDeselectFunc();
        internal abstract bool InvokePreviewSelectFunc();
        protected abstract void InvokeDeselectedAction();
        protected abstract void InvokeSelectedAction();

        protected PropertyEditorPage()
        {
            PropertyBag = new PropertyBag();
            // The subscription comes first so that the initial IsSelectable assignment is routed
            // through OnPropertyChanged like any later change.
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            IsSelectable = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public PropertyEditor Owner
        {
            get
            {
                return PropertyBag.Get<PropertyEditor>("Owner");
            }
            // Only code in this assembly assigns the owner; PropertySheetPage exposes it again
            // through a typed Owner.
            internal set
            {
                PropertyBag.Set<PropertyEditor>("Owner", value);
            }
        }

        public string Name
        {
            get
            {
                return PropertyBag.Get<string>("Name");
            }
            set
            {
                PropertyBag.Set<string>("Name", value);
            }
        }

        public string Title
        {
            get
            {
                return PropertyBag.Get<string>("Title");
            }
            set
            {
                PropertyBag.Set<string>("Title", value);
            }
        }

        public string InstructionText
        {
            get
            {
                return PropertyBag.Get<string>("InstructionText");
            }
            set
            {
                PropertyBag.Set<string>("InstructionText", value);
            }
        }

        public object Content
        {
            get
            {
                // A null stored value triggers InvokeContentFunc, and the result is cached; if
                // that result is also null, the slot stays empty and the hook runs again on the
                // next read.
                object content = PropertyBag.Get<object>("Content");

                if (content == null)
                {
                    content = InvokeContentFunc();
                    PropertyBag.Set<object>("Content", content);
                }

                return content;
            }
            set
            {
                PropertyBag.Set<object>("Content", value);
            }
        }

        public int IndentLevel
        {
            get
            {
                return PropertyBag.Get<int>("IndentLevel");
            }
            set
            {
                PropertyBag.Set<int>("IndentLevel", value);
            }
        }

        public bool IsSelectable
        {
            get
            {
                return PropertyBag.Get<bool>("IsSelectable");
            }
            set
            {
                PropertyBag.Set<bool>("IsSelectable", value);
            }
        }

        public bool IsSelected
        {
            get
            {
                return PropertyBag.Get<bool>("IsSelected");
            }
            // Selection is set only from inside the assembly; each change reported by the bag runs
            // the selected or deselected hook through OnIsSelectedChanged.
            internal set
            {
                PropertyBag.Set<bool>("IsSelected", value);
            }
        }

        protected PropertyBag PropertyBag { get; private set; }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Side effects run before subscribers are notified, so listeners see the page after
            // its hooks have run.
            switch (propertyName)
            {
                case "IsSelectable":
                    OnIsSelectableChanged();
                    break;

                case "IsSelected":
                    OnIsSelectedChanged();
                    break;
            }

            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Lets derived pages tell the owner that a button setting changed; a page without an owner
        /// does nothing.
        /// </summary>
        protected void OnButtonUpdated()
        {
            if (Owner != null)
            {
                Owner.OnPageButtonUpdated();
            }
        }

        private void OnIsSelectableChanged()
        {
            if (Owner != null)
            {
                Owner.OnPageIsSelectableUpdated();
            }
        }

        private void OnIsSelectedChanged()
        {
            if (IsSelected)
            {
                InvokeSelectedAction();
            }
            else
            {
                InvokeDeselectedAction();
            }
        }

        /// <summary>
        /// An internal abstract member cannot be overridden outside this assembly, so only types in
        /// this assembly can derive from this class.
        /// </summary>
        internal abstract void ExternalInheritanceProtection();

        public abstract void Update();
    }
}
