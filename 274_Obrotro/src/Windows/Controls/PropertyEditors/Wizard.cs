using System;
using Obrotro.Properties;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    /// <summary>
    /// Property editor that steps through WizardPage pages in list order. Page completion is
    /// derived from the selected index, not recorded per page.
    /// </summary>
    public sealed class Wizard : PropertyEditor
    {
        #region Construction/Destruction/Initialization
        public Wizard()
        {
            // Each button routes to an Execute method and to an Update callback that sets its
            // enabled state. Finish is the only button built with false as the third argument.
            BackButton = new PropertyEditorButton(PropertyEditorButtonId.Back, _ => ExecuteBack(), true, true, Resources.WizardBackButtonText, UpdateBackButton);
            NextButton = new PropertyEditorButton(PropertyEditorButtonId.Next, _ => ExecuteNext(), true, true, Resources.WizardNextButtonText, UpdateNextButton);
            FinishButton = new PropertyEditorButton(PropertyEditorButtonId.Finish, _ => ExecuteFinish(), false, true, Resources.WizardFinishButtonText, UpdateFinishButton);
            CancelButton = new PropertyEditorButton(PropertyEditorButtonId.Cancel, _ => ExecuteCancel(), true, true, Resources.WizardCancelButtonText, UpdateCancelButton);
            PageType = typeof(WizardPage);
            AllButtons = new[] { BackButton, NextButton, FinishButton, CancelButton };
            DefaultButtons = new[] { NextButton, FinishButton, CancelButton, BackButton };
            // Starts with an empty page set. Until a page is selected, the selectable-index
            // helpers return -1.
            InitializePages(new WizardPage[0]);
            // Called last, once the buttons, page type and page set are all in place.
            SetInitializationComplete();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// SelectedPage (overridden to give more specific type)
        /// </summary>
        public new WizardPage SelectedPage { get { return (WizardPage)base.SelectedPage; } }

        /// <summary>
        /// Back button
        /// </summary>
        public PropertyEditorButton BackButton { get; private set; }

        /// <summary>
        /// Next button
        /// </summary>
        public PropertyEditorButton NextButton { get; private set; }

        /// <summary>
        /// Finish button 
        /// </summary>
        public PropertyEditorButton FinishButton { get; private set; }

        /// <summary>
        /// Cancel button
        /// </summary>
        public PropertyEditorButton CancelButton { get; private set; }

        /// <summary>
        /// Func to be called prior to moving to the previous page.
        /// </summary>
        public Func<Wizard, bool> BackFunc { get; set; }

        /// <summary>
        /// Func to be called prior to moving to the next page.
        /// </summary>
        public Func<Wizard, bool> NextFunc { get; set; }

        /// <summary>
        /// Func to be called prior to finishing the wizard.
        /// </summary>
        public Func<Wizard, bool> FinishFunc { get; set; }

        /// <summary>
        /// Func to be called prior to canceling the wizard.
        /// </summary>
        public Func<Wizard, bool> CancelFunc { get; set; }
        #endregion

        #region Back Button
        /// <summary>
        /// Execute the back button.
        /// If the SelectedPage can be move, invoke the BackFunc, and report success or failure.
        /// </summary>
        /// <returns>True, if the Back button was executed successfully, else false.</returns>
        private bool ExecuteBack()
        {
            // Is current page either null or can complete?
            if (SelectedPage != null && !SelectedPage.Back()) return false;

            // If back func does not pass, return false
            if (!PropertyEditorHelper.InvokeFunc(BackFunc, this, true)) return false;

            // Back one page and reset page validity
            int selectablePageIndex = GetSelectablePageIndexReverse();
            // The page's BackFunc and the wizard's BackFunc have already run at this point. If
            // there is no earlier selectable page, nothing moves and false is returned.
            if (selectablePageIndex == SelectedPageIndex) return false;
            return SelectPage(selectablePageIndex);
        }

        /// <summary>
        /// Update the back button.
        /// </summary>
        private void UpdateBackButton()
        {
            // The enabled state of the back button is a combination of the back and "is completed against" states
            UpdateButton(BackButton, () => SelectedPage == null ? null : SelectedPage.BackButton, GetSelectablePageIndexReverse() != SelectedPageIndex);
        }
        #endregion

        #region Next Button
        /// <summary>
        /// Execute the next button.
        /// If the SelectedPage can be moved, invoke the NextFunc, and report success or failure.
        /// </summary>
        /// <returns>True, if the Next button was executed successfully, else false.</returns>
        private bool ExecuteNext()
        {
            // Is current page either null or can complete?
            if (SelectedPage != null && !SelectedPage.Next()) return false;

            // If next func does not pass, return false
            if (!PropertyEditorHelper.InvokeFunc(NextFunc, this, true)) return false;

            // Advance one page and reset page validity
            int selectablePageIndex = GetSelectablePageIndexForward();
            // The page's NextFunc and the wizard's NextFunc have already run. When no later page
            // is selectable, the helper returns the current index, and that is reported as
            // failure.
            if (selectablePageIndex == SelectedPageIndex) return false;
            return SelectPage(selectablePageIndex);
        }

        /// <summary>
        /// Update the next button.
        /// </summary>
        private void UpdateNextButton()
        {
            // The enabled state of the next button is a combination of the next and "is completed against" states
            UpdateButton(NextButton, () => SelectedPage == null ? null : SelectedPage.NextButton, GetSelectablePageIndexForward() != SelectedPageIndex);
        }
        #endregion

        #region Finish Button
        /// <summary>
        /// Execute the finish button.
        /// If the SelectedPage can complete, invoke the FinishFunc, and report success or failure.
        /// </summary>
        /// <returns>True, if the Finish button was executed successfully, else false.</returns>
        private bool ExecuteFinish()
        {
            // Is current page either null or can complete?
            if (SelectedPage != null && !SelectedPage.Finish()) return false;

            // Return finish func result
            return PropertyEditorHelper.InvokeFunc(FinishFunc, this, true);
        }

        /// <summary>
        /// Update the finish button.
        /// </summary>
        private void UpdateFinishButton()
        {
            // The enabled state of the finish button comes from the page's finish button
            UpdateButton(FinishButton, () => SelectedPage == null ? null : SelectedPage.FinishButton, true);
        }
        #endregion

        #region Cancel Button
        /// <summary>
        /// Execute the cancel button.
        /// If the SelectedPage can cancel, invoke the CancelFunc, and report success or failure.
        /// </summary>
        /// <returns>True, if the Cancel button was executed successfully, else false.</returns>
        private bool ExecuteCancel()
        {
            // Is current page either null or can cancel?
            if (SelectedPage != null && !SelectedPage.Cancel()) return false;
            
            // Return cancel func result, default true
            return PropertyEditorHelper.InvokeFunc(CancelFunc, this, true);
        }

        /// <summary>
        /// Update the cancel button.
        /// </summary>
        private void UpdateCancelButton()
        {
            // The enabled state of the cancel button comes from the page's cancel button
            UpdateButton(CancelButton, () => SelectedPage == null ? null : SelectedPage.CancelButton, true);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Determine the next selectable page.
        /// </summary>
        /// <returns>Returns the index of the next selectable page, else the selected page index.</returns>
        private int GetSelectablePageIndexForward()
        {
            // With no selected page, -1 equals SelectedPageIndex in the callers. Next is then
            // refused and the Next button's "can move" input is false.
            if (SelectedPageIndex == -1) return -1;
            int index = SelectedPageIndex;

            // Pre-increment skips the current page. Example: selected 1, page 2 not selectable,
            // page 3 selectable gives 3.
            while (++index < PageList.Count)
            {
                PropertyEditorPage page = PageList[index];
                // The page's update runs before IsSelectable is read, so the result reflects
                // current state. This happens on every button update for each page passed over.
                page.Update();
                if (page.IsSelectable) return index;
            }

            // Returning the current index, rather than -1, is how callers detect "no later page".
            return SelectedPageIndex;
        }

        /// <summary>
        /// Determine the previous selectable page.
        /// </summary>
        /// <returns>Returns the index of the previous selectable page, else the selected page index.</returns>
        private int GetSelectablePageIndexReverse()
        {
            // Same -1 rule as the forward search.
            if (SelectedPageIndex == -1) return -1;
            int index = SelectedPageIndex;

            // Post-decrement tests before stepping, so the first page visited is SelectedPageIndex
            // - 1 and page 0 is the last. Example: selected 2 visits 1, then 0.
            while (index-- > 0)
            {
                PropertyEditorPage page = PageList[index];
                // Refreshes the page before its selectability is read, as in the forward search.
                page.Update();
                if (page.IsSelectable) return index;
            }

            // Equal to SelectedPageIndex when no earlier page is selectable, so Back is refused.
            return SelectedPageIndex;
        }
        #endregion

        #region Context/Property Managment
        /// <summary>
        /// Updates page completion states when SelectedPageIndex changes.
        /// </summary>
        private void OnSelectedPageIndexChanged()
        {
            // Update completion states of pages
            for (int i = 0; i < PageList.Count; i++)
                ((WizardPage)PageList[i]).IsCompleted = i < SelectedPageIndex;
        }

        /// <summary>
        /// Called when internal property states change.
        /// </summary>
        /// <param name="propertyName"></param>
        protected override void OnPropertyChanged(string propertyName)
        {
            // Matched by string, so renaming SelectedPageIndex silently stops the completion
            // refresh.
            switch (propertyName)
            {
                case "SelectedPageIndex":
                    // Completion flags are refreshed before the base handler runs for the same
                    // change.
                    OnSelectedPageIndexChanged();
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }
        #endregion

        #region External Inheritance Protection
        internal override void ExternalInheritanceProtection() { }
        #endregion
    }
}
