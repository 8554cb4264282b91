using System;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    /// <summary>
    /// One page of a Wizard. On each button, the page's own func runs before the wizard's, and a
    /// false from the page stops the wizard's func from running.
    /// </summary>
    public sealed class WizardPage : PropertyEditorPage
    {
        #region Construction/Destruction/Initialization
        public WizardPage()
        {
            // All four page buttons report changes through the same OnButtonUpdated handler.
            BackButton = new PropertyEditorPageButton(PropertyEditorButtonId.Back, OnButtonUpdated);
            NextButton = new PropertyEditorPageButton(PropertyEditorButtonId.Next, OnButtonUpdated);
            FinishButton = new PropertyEditorPageButton(PropertyEditorButtonId.Finish, OnButtonUpdated);
            CancelButton = new PropertyEditorPageButton(PropertyEditorButtonId.Cancel, OnButtonUpdated);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Owner (overridden to return more specific type)
        /// </summary>
        public new Wizard Owner { get { return (Wizard)base.Owner; } }

        /// <summary>
        /// Is completed
        /// </summary>
        public Boolean IsCompleted
        {
            // Read-only to callers: the Wizard sets it so that exactly the pages before the
            // selected one are completed. Example: selected index 2 marks pages 0 and 1.
            get { return PropertyBag.Get(() => IsCompleted); }
            // Internal, so only code in this assembly, such as the Wizard, can change it.
            internal set { PropertyBag.Set(() => IsCompleted, value); }
        }

        /// <summary>
        /// Back button
        /// </summary>
        public PropertyEditorPageButton BackButton { get; private set; }

        /// <summary>
        /// Next button
        /// </summary>
        public PropertyEditorPageButton NextButton { get; private set; }

        /// <summary>
        /// Finish button 
        /// </summary>
        public PropertyEditorPageButton FinishButton { get; private set; }

        /// <summary>
        /// Cancel button
        /// </summary>
        public PropertyEditorPageButton CancelButton { get; private set; }

        /// <summary>
        /// Func to be called prior to moving to the next page.
        /// </summary>
        public Func<WizardPage, Boolean> NextFunc { get; set; }

        /// <summary>
        /// Func to be called prior to moving to the previous page.
        /// </summary>
        public Func<WizardPage, Boolean> BackFunc { get; set; }

        /// <summary>
        /// Func to be called prior to finishing the wizard.
        /// </summary>
        public Func<WizardPage, Boolean> FinishFunc { get; set; }

        /// <summary>
        /// Func to be called prior to canceling the wizard.
        /// </summary>
        public Func<WizardPage, Boolean> CancelFunc { get; set; }

        /// <summary>
        /// Called to update the page's state, before presenting it to the client
        /// </summary>
        public Action<WizardPage> UpdateAction { get; set; }

        /// <summary>
        /// Update (called when going to do a button update)
        /// </summary>
        public override void Update() { PropertyEditorHelper.InvokeAction(UpdateAction, this); }
        /// <summary>
        /// Func to be called to create a custom page.
        /// </summary>
        public Func<WizardPage, Object> ContentFunc { get; set; }

        /// <summary>
        /// Func called just before the page is deselected, allowing the selection change to be vetoed.
        /// </summary>
        public Func<WizardPage, Boolean> PreviewDeselectFunc { get; set; }

        /// <summary>
        /// Func called just before the page is selected, allowing the selection change to be vetoed.
        /// </summary>
        public Func<WizardPage, Boolean> PreviewSelectFunc { get; set; }

        /// <summary>
        /// Action called when the page is deselected.
        /// </summary>
        public Action<WizardPage> DeselectedAction { get; set; }

        /// <summary>
        /// Action called when the page is selected.
        /// </summary>
        public Action<WizardPage> SelectedAction { get; set; }
        #endregion

        #region Content
        /// <summary>
        /// Invoke the content func.
        /// </summary>
        /// <returns>Returns the content object.</returns>
        protected override Object InvokeContentFunc() { return PropertyEditorHelper.InvokeFunc(ContentFunc, this, null); }
        #endregion

        #region Selection
        /// <summary>
        /// True is the fallback, so an unset preview func never vetoes a selection change.
        /// </summary>
        internal override Boolean InvokePreviewDeselectFunc() { return PropertyEditorHelper.InvokeFunc(PreviewDeselectFunc, this, true); }
        internal override Boolean InvokePreviewSelectFunc() { return PropertyEditorHelper.InvokeFunc(PreviewSelectFunc, this, true); }
        protected override void InvokeDeselectedAction() { PropertyEditorHelper.InvokeAction(DeselectedAction, this); }
        protected override void InvokeSelectedAction() { PropertyEditorHelper.InvokeAction(SelectedAction, this); }
        #endregion

        #region Button Invoking
        /// <summary>
        /// Each button invoker falls back to true, so an unset func lets the wizard-level func
        /// decide.
        /// </summary>
        internal Boolean Back() { return PropertyEditorHelper.InvokeFunc(BackFunc, this, true); }
        internal Boolean Next() { return PropertyEditorHelper.InvokeFunc(NextFunc, this, true); }
        internal Boolean Finish() { return PropertyEditorHelper.InvokeFunc(FinishFunc, this, true); }
        internal Boolean Cancel() { return PropertyEditorHelper.InvokeFunc(CancelFunc, this, true); }
        #endregion

        #region External Inheritance Protection
        internal override void ExternalInheritanceProtection() { }
        #endregion
    }
}
