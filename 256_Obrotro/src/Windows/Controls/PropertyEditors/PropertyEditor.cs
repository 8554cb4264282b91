using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using Obrotro.Collections;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    /// <summary>
    /// Base class of the property sheet and the wizard: holds the pages, the selected page and the
    /// buttons. A derived editor sets its buttons and page type and calls SetInitializationComplete
    /// last; property change notifications wait until then. Each button's effective state is worked
    /// out again whenever the selection, a page button or a page's selectability changes, and on
    /// Update.
    /// </summary>
    public abstract class PropertyEditor : INotifyPropertyChanged
    {
        private bool _initializationComplete;

        protected PropertyEditor()
        {
            PropertyBag = new PropertyBag();
            PropertyBag.EnterInitializationPhase();
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            Pages = new ReadOnlyCollection<PropertyEditorPage>(new PropertyEditorPage[0]);
            SelectedPageIndex = -1;
            IsOrientationPaneVisible = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Type PageType { get; protected set; }

        /// <summary>
        /// Buttons in the order a view shows them.
        /// </summary>
        public IEnumerable<PropertyEditorButton> AllButtons { get; protected set; }

        /// <summary>
        /// Buttons in order of preference for the default (Enter) button.
        /// </summary>
        public IEnumerable<PropertyEditorButton> DefaultButtons { get; protected set; }

        public ReadOnlyCollection<PropertyEditorPage> Pages
        {
            get
            {
                return PropertyBag.Get<ReadOnlyCollection<PropertyEditorPage>>("Pages");
            }
            private set
            {
                PropertyBag.Set<ReadOnlyCollection<PropertyEditorPage>>("Pages", value);
            }
        }

        public PropertyEditorPage SelectedPage
        {
            get
            {
                return PropertyBag.Get<PropertyEditorPage>("SelectedPage");
            }
            private set
            {
                PropertyBag.Set<PropertyEditorPage>("SelectedPage", value);
            }
        }

        /// <summary>
        /// -1 until a page is selected.
        /// </summary>
        public int SelectedPageIndex
        {
            get
            {
                return PropertyBag.Get<int>("SelectedPageIndex");
            }
            private set
            {
                PropertyBag.Set<int>("SelectedPageIndex", value);
            }
        }

        /// <summary>
        /// Whether a view shows the list of pages beside the selected one.
        /// </summary>
        public bool IsOrientationPaneVisible
        {
            get
            {
                return PropertyBag.Get<bool>("IsOrientationPaneVisible");
            }
            set
            {
                PropertyBag.Set<bool>("IsOrientationPaneVisible", value);
            }
        }

        protected IList<PropertyEditorPage> PageList
        {
            get
            {
                return Pages;
            }
        }

        protected PropertyBag PropertyBag { get; private set; }

        /// <summary>
        /// Replaces the pages; the editor owns them from now on and none is selected until Start or
        /// SelectPage.
        /// </summary>
        public void InitializePages(IEnumerable<PropertyEditorPage> pages)
        {
            List<PropertyEditorPage> pageList = pages.ToList();

            foreach (PropertyEditorPage page in pageList)
            {
                page.Owner = this;
            }

            SelectedPage = null;
            SelectedPageIndex = -1;
            Pages = new ReadOnlyCollection<PropertyEditorPage>(pageList);
            UpdateButtons();
        }

        /// <summary>
        /// Brings every page up to date and selects the first one that is selectable.
        /// </summary>
        public void Start()
        {
            Update();

            for (int index = 0; index < PageList.Count; index++)
            {
                if (PageList[index].IsSelectable)
                {
                    SelectPage(index);
                    return;
                }
            }
        }

        /// <summary>
        /// Runs every page's update, then works out the buttons again.
        /// </summary>
        public void Update()
        {
            foreach (PropertyEditorPage page in PageList)
            {
                page.Update();
            }

            UpdateButtons();
        }

        /// <summary>
        /// Moves the selection to the page at index. The selected page may refuse to be left and
        /// the new page may refuse to be selected; then nothing changes and false is returned.
        /// </summary>
        public bool SelectPage(int index)
        {
            PropertyEditorPage oldPage = SelectedPage;
            PropertyEditorPage newPage = PageList[index];

            if (oldPage != null && !oldPage.InvokePreviewDeselectFunc())
            {
                return false;
            }

            if (!newPage.InvokePreviewSelectFunc())
            {
                return false;
            }

            if (oldPage != null)
            {
                oldPage.IsSelected = false;
            }

            SelectedPage = newPage;
            SelectedPageIndex = index;
            newPage.IsSelected = true;
            UpdateButtons();
            return true;
        }

        /// <summary>
        /// Ends construction: the notifications held back until now are raised and the buttons
        /// get their effective state.
        /// </summary>
        protected void SetInitializationComplete()
        {
            _initializationComplete = true;
            PropertyBag.LeaveInitializationPhase();
            UpdateButtons();
        }

        protected void UpdateButton(PropertyEditorButton button)
        {
            UpdateButton(button, () => null, true);
        }

        /// <summary>
        /// Combines the button's own values with the page button's overrides (none when the func
        /// gives null). isAllowed false disables the button whatever the page says.
        /// </summary>
        protected void UpdateButton(PropertyEditorButton button, Func<PropertyEditorPageButton> pageButtonFunc, bool isAllowed)
        {
            PropertyEditorPageButton pageButton = pageButtonFunc.Invoke();
            bool? pageEnabledValue = pageButton == null ? null : pageButton.IsEnabled;
            bool? pageVisibleValue = pageButton == null ? null : pageButton.IsVisible;
            string pageTextValue = pageButton == null ? null : pageButton.Text;

            button.EffectiveIsEnabled = PropertyEditorHelper.GetEffectiveButtonEnabledValue(isAllowed, button.IsEnabled, button.IsVisible, pageEnabledValue, pageVisibleValue);
            button.EffectiveIsVisible = PropertyEditorHelper.GetEffectiveButtonVisibleValue(button.IsVisible, pageVisibleValue);
            button.EffectiveText = PropertyEditorHelper.GetEffectiveButtonTextValue(button.DefaultText, button.Text, pageTextValue);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        internal void OnPageButtonUpdated()
        {
            UpdateButtons();
        }

        internal void OnPageIsSelectableUpdated()
        {
            UpdateButtons();
        }

        /// <summary>
        /// The selected page is updated first, as its overrides count; then each button's own
        /// update works out its effective state, and the first enabled, visible button of
        /// DefaultButtons becomes the default one.
        /// </summary>
        private void UpdateButtons()
        {
            if (!_initializationComplete)
            {
                return;
            }

            if (SelectedPage != null)
            {
                SelectedPage.Update();
            }

            foreach (PropertyEditorButton button in AllButtons)
            {
                button.Update();
            }

            PropertyEditorButton defaultButton = DefaultButtons.FirstOrDefault(x => x.EffectiveIsEnabled && x.EffectiveIsVisible);

            foreach (PropertyEditorButton button in AllButtons)
            {
                button.IsDefault = button == defaultButton;
            }
        }

        internal abstract void ExternalInheritanceProtection();
    }
}
