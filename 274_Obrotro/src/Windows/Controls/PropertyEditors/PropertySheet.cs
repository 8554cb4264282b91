/*
 * A property editor with Accept, Apply and Cancel buttons, each of which runs its command over
 * every selectable page and then over the sheet-level delegate. The constructor wires the buttons,
 * registers PropertySheetPage as the page type, starts with no pages and marks initialization
 * complete.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Windows.Controls.PropertyEditors
{
  public sealed class PropertySheet : PropertyEditor
  {
    public PropertySheet()
    {
      AcceptButton = new PropertyEditorButton(PropertyEditorButtonId.Accept, x => ExecuteAccept(), true, true, Obrotro.Properties.Resources.PropertySheetAcceptButtonText, UpdateAcceptButton);
      ApplyButton = new PropertyEditorButton(PropertyEditorButtonId.Apply, x => ExecuteApply(), true, true, Obrotro.Properties.Resources.PropertySheetApplyButtonText, UpdateApplyButton);
      CancelButton = new PropertyEditorButton(PropertyEditorButtonId.Cancel, x => ExecuteCancel(), true, true, Obrotro.Properties.Resources.PropertySheetCancelButtonText, UpdateCancelButton);
      PageType = typeof(PropertySheetPage);
      // AllButtons and DefaultButtons hold the same three buttons in the same order.
      AllButtons = new[] { AcceptButton, ApplyButton, CancelButton };
      DefaultButtons = new[] { AcceptButton, ApplyButton, CancelButton };
      InitializePages(new PropertySheetPage[0]);
      SetInitializationComplete();
    }

    public PropertySheetPage SelectedPage
    {
      get { return (PropertySheetPage) base.SelectedPage; }
    }

    public PropertyEditorButton AcceptButton { get; private set; }
    public PropertyEditorButton ApplyButton { get; private set; }
    public PropertyEditorButton CancelButton { get; private set; }

    public Func<PropertySheet, bool> AcceptFunc { get; set; }
    public Func<PropertySheet, bool> ApplyFunc { get; set; }
    public Func<PropertySheet, bool> CancelFunc { get; set; }

    bool ExecuteAccept()
    {
      // All stops at the first page returning false: with three selectable pages where the second
      // refuses, the third is not asked, AcceptFunc is not invoked and the result is false.
      // Unselectable pages are skipped, and a null AcceptFunc counts as true.
      var pages = Pages.Where(x => x.IsSelectable).Cast<PropertySheetPage>();
      if (!pages.All(x => x.Accept()))
        return false;
      if (!PropertyEditorHelper.InvokeFunc(AcceptFunc, this, true))
        return false;
      return true;
    }

    void UpdateAcceptButton()
    {
      UpdateButton(AcceptButton);
    }

    bool ExecuteApply()
    {
      // This follows the same order as accept: every selectable page must apply before ApplyFunc
      // runs.
      var pages = Pages.Where(x => x.IsSelectable).Cast<PropertySheetPage>();
      if (!pages.All(x => x.Apply()))
        return false;
      if (!PropertyEditorHelper.InvokeFunc(ApplyFunc, this, true))
        return false;
      return true;
    }

    void UpdateApplyButton()
    {
      UpdateButton(ApplyButton);
    }

    bool ExecuteCancel()
    {
      // Cancel follows the same rule, so a page can refuse cancellation and keep the sheet from
      // reaching CancelFunc.
      var pages = Pages.Where(x => x.IsSelectable).Cast<PropertySheetPage>();
      if (!pages.All(x => x.Cancel()))
        return false;
      if (!PropertyEditorHelper.InvokeFunc(CancelFunc, this, true))
        return false;
      return true;
    }

    void UpdateCancelButton()
    {
      UpdateButton(CancelButton);
    }

    internal override void ExternalInheritanceProtection() { }
  }
}
