/*
 * A property editor with Accept, Apply and Cancel buttons over PropertySheetPage pages. Each
 * button's execute delegate asks every selectable page in turn and then the sheet-level func, and
 * a refusal at any point returns false. Each button's update callback passes that button to the
 * base UpdateButton.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Obrotro.Properties;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    public sealed class PropertySheet : PropertyEditor
    {
        public PropertySheet()
        {
            // The execute lambdas ignore their argument and return the result of the matching
            // Execute method; UpdateAcceptButton is handed over as this button's callback.
            AcceptButton = new PropertyEditorButton(
                PropertyEditorButtonId.Accept,
                x => ExecuteAccept(),
                true,
                true,
                Resources.PropertySheetAcceptButtonText,
                UpdateAcceptButton);

            ApplyButton = new PropertyEditorButton(
                PropertyEditorButtonId.Apply,
                x => ExecuteApply(),
                true,
                true,
                Resources.PropertySheetApplyButtonText,
                UpdateApplyButton);

            CancelButton = new PropertyEditorButton(
                PropertyEditorButtonId.Cancel,
                x => ExecuteCancel(),
                true,
                true,
                Resources.PropertySheetCancelButtonText,
                UpdateCancelButton);

            // PageType is PropertySheetPage, the type that SelectedPage and the Execute methods
            // cast pages to.
            PageType = typeof(PropertySheetPage);
            AllButtons = new PropertyEditorButton[] { AcceptButton, ApplyButton, CancelButton };
            DefaultButtons = new PropertyEditorButton[] { AcceptButton, ApplyButton, CancelButton };
            // Starts with no pages; SetInitializationComplete is called last, after the buttons
            // and pages are set.
            InitializePages(new PropertySheetPage[] { });
            SetInitializationComplete();
        }

        public new PropertySheetPage SelectedPage
        {
            get
            {
                return (PropertySheetPage)base.SelectedPage;
            }
        }

        public PropertyEditorButton AcceptButton { get; private set; }
        public PropertyEditorButton ApplyButton { get; private set; }
        public PropertyEditorButton CancelButton { get; private set; }

        /// <summary>
        /// Sheet-level hooks, each consulted only after all selectable pages agreed; an unset hook
        /// counts as true.
        /// </summary>
        public Func<PropertySheet, bool> AcceptFunc { get; set; }
        public Func<PropertySheet, bool> ApplyFunc { get; set; }
        public Func<PropertySheet, bool> CancelFunc { get; set; }

        private bool ExecuteAccept()
        {
            // Only selectable pages take part. All stops at the first page that returns false, so
            // later pages are not asked and AcceptFunc is not called. Example: with pages A, B and
            // C where B refuses, A and B run, but C and AcceptFunc do not.
            IEnumerable<PropertySheetPage> pages = Pages.Where(x => x.IsSelectable).Cast<PropertySheetPage>();

            if (!pages.All(x => x.Accept()))
            {
                return false;
            }
            
            if (!PropertyEditorHelper.InvokeFunc<PropertySheet, bool>(AcceptFunc, this, true))
            {
                return false;
            }

            return true;
        }

        private void UpdateAcceptButton()
        {
            UpdateButton(AcceptButton);
        }

        /// <summary>
        /// Follows the same order as ExecuteAccept: each selectable page's Apply, then ApplyFunc.
        /// </summary>
        private bool ExecuteApply()
        {
            IEnumerable<PropertySheetPage> pages = Pages.Where(x => x.IsSelectable).Cast<PropertySheetPage>();

            if (!pages.All(x => x.Apply()))
            {
                return false;
            }

            if (!PropertyEditorHelper.InvokeFunc<PropertySheet, bool>(ApplyFunc, this, true))
            {
                return false;
            }

            return true;
        }

        private void UpdateApplyButton()
        {
            UpdateButton(ApplyButton);
        }

        /// <summary>
        /// Follows the same order for Cancel; a page returning false stops the remaining pages and
        /// CancelFunc.
        /// </summary>
        private bool ExecuteCancel()
        {
            IEnumerable<PropertySheetPage> pages = Pages.Where(x => x.IsSelectable).Cast<PropertySheetPage>();

            if (!pages.All(x => x.Cancel()))
            {
                return false;
            }

            if (!PropertyEditorHelper.InvokeFunc<PropertySheet, bool>(CancelFunc, this, true))
            {
                return false;
            }

            return true;
        }

        private void UpdateCancelButton()
        {
            UpdateButton(CancelButton);
        }

        internal override void ExternalInheritanceProtection()
        {
        }
    }
}
