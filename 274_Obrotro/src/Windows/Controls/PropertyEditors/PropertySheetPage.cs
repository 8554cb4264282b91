/*
 * A concrete page whose behaviour comes entirely from optional delegates, each invoked with the
 * page itself. Missing command and preview delegates default to true, so an unconfigured page
 * never refuses selection, accept, apply or cancel, and missing content yields null.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Windows.Controls.PropertyEditors
{
  public sealed class PropertySheetPage : PropertyEditorPage
  {
    public PropertySheetPage()
    {
    }

    /// <summary>
    /// Returns null while the base Owner is null, since the cast passes null through.
    /// </summary>
    public new PropertySheet Owner
    {
      get { return (PropertySheet) base.Owner; }
    }

    public Func<PropertySheetPage, bool> AcceptFunc { get; set; }
    public Func<PropertySheetPage, bool> ApplyFunc { get; set; }
    public Func<PropertySheetPage, bool> CancelFunc { get; set; }

    public Action<PropertySheetPage> UpdateAction { get; set; }

    public override void Update()
    {
      PropertyEditorHelper.InvokeAction(UpdateAction, this);
    }

    public Func<PropertySheetPage, object> ContentFunc { get; set; }
    public Func<PropertySheetPage, bool> PreviewDeselectFunc { get; set; }
    public Func<PropertySheetPage, bool> PreviewSelectFunc { get; set; }
    public Action<PropertySheetPage> DeselectedAction { get; set; }
    public Action<PropertySheetPage> SelectedAction { get; set; }

    protected override object InvokeContentFunc()
    {
      // A null result here leaves Content unset, so the base getter asks again on the next read.
      return PropertyEditorHelper.InvokeFunc(ContentFunc, this, null);
    }

    internal override bool InvokePreviewDeselectFunc()
    {
      return PropertyEditorHelper.InvokeFunc(PreviewDeselectFunc, this, true);
    }

    internal override bool InvokePreviewSelectFunc()
    {
      return PropertyEditorHelper.InvokeFunc(PreviewSelectFunc, this, true);
    }

    protected override void InvokeDeselectedAction()
    {
      PropertyEditorHelper.InvokeAction(DeselectedAction, this);
    }

    protected override void InvokeSelectedAction()
    {
      PropertyEditorHelper.InvokeAction(SelectedAction, this);
    }

    /// <summary>
    /// The owning sheet calls this for each selectable page, and false stops the remaining pages
    /// and the sheet-level delegate.
    /// </summary>
    internal bool Accept()
    {
      return PropertyEditorHelper.InvokeFunc(AcceptFunc, this, true);
    }

    internal bool Apply()
    {
      return PropertyEditorHelper.InvokeFunc(ApplyFunc, this, true);
    }

    internal bool Cancel()
    {
      return PropertyEditorHelper.InvokeFunc(CancelFunc, this, true);
    }

    internal override void ExternalInheritanceProtection() { }
  }
}
