/*
 * A page for PropertySheet whose behaviour is supplied through delegate properties. Each hook
 * receives the page itself and is optional. Unset preview, accept, apply and cancel hooks count as
 * true, unset actions do nothing, and an unset ContentFunc yields null content.
 */
using System;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    public sealed class PropertySheetPage : PropertyEditorPage
    {
        /// <summary>
        /// Hides the base Owner with a typed view; the cast assumes that the owner is a
        /// PropertySheet.
        /// </summary>
        public new PropertySheet Owner
        {
            get
            {
                return (PropertySheet)base.Owner;
            }
        }

        public Func<PropertySheetPage, bool> AcceptFunc { get; set; }
        public Func<PropertySheetPage, bool> ApplyFunc { get; set; }
        public Func<PropertySheetPage, bool> CancelFunc { get; set; }
        public Action<PropertySheetPage> UpdateAction { get; set; }

        /// <summary>
        /// Runs UpdateAction when one is set, and otherwise does nothing.
        /// </summary>
        public override void Update()
        {
            PropertyEditorHelper.InvokeAction<PropertySheetPage>(UpdateAction, this);
        }

        public Func<PropertySheetPage, object> ContentFunc { get; set; }
        public Func<PropertySheetPage, bool> PreviewDeselectFunc { get; set; }
        public Func<PropertySheetPage, bool> PreviewSelectFunc { get; set; }
        public Action<PropertySheetPage> DeselectedAction { get; set; }
        public Action<PropertySheetPage> SelectedAction { get; set; }

        protected override object InvokeContentFunc()
        {
            return PropertyEditorHelper.InvokeFunc<PropertySheetPage, object>(ContentFunc, this, null);
        }

        /// <summary>
        /// Returning true when no hook is set means deselection and selection are allowed by
        /// default.
        /// </summary>
        internal override bool InvokePreviewDeselectFunc()
        {
            return PropertyEditorHelper.InvokeFunc<PropertySheetPage, bool>(PreviewDeselectFunc, this, true);
        }

        internal override bool InvokePreviewSelectFunc()
        {
            return PropertyEditorHelper.InvokeFunc<PropertySheetPage, bool>(PreviewSelectFunc, this, true);
        }

        protected override void InvokeDeselectedAction()
        {
            PropertyEditorHelper.InvokeAction<PropertySheetPage>(DeselectedAction, this);
        }

        protected override void InvokeSelectedAction()
        {
            PropertyEditorHelper.InvokeAction<PropertySheetPage>(SelectedAction, this);
        }

        /// <summary>
        /// PropertySheet calls this for each selectable page when Accept executes; a false result
        /// stops the remaining pages.
        /// </summary>
        internal bool Accept()
        {
            return PropertyEditorHelper.InvokeFunc<PropertySheetPage, bool>(AcceptFunc, this, true);
        }

        /// <summary>
        /// Called the same way for Apply; an unset ApplyFunc counts as success.
        /// </summary>
        internal bool Apply()
        {
            return PropertyEditorHelper.InvokeFunc<PropertySheetPage, bool>(ApplyFunc, this, true);
        }

        internal bool Cancel()
        {
            return PropertyEditorHelper.InvokeFunc<PropertySheetPage, bool>(CancelFunc, this, true);
        }

        /// <summary>
        /// Empty override that satisfies the assembly-internal abstract member.
        /// </summary>
        internal override void ExternalInheritanceProtection()
        {
        }
    }
}
