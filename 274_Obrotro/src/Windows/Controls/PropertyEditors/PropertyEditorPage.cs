/*
 * Base for editor pages that keeps every property in a PropertyBag and re-raises the bag's change
 * notifications through OnPropertyChanged, which also runs selection hooks. Derived pages supply
 * content, preview and selection callbacks through the abstract Invoke members. Changes to
 * IsSelectable notify the owning editor, while changes to IsSelected run the selected or
 * deselected action before PropertyChanged is raised.
 */
using System.ComponentModel;

namespace Obrotro.Windows.Controls.PropertyEditors
{
  public abstract class PropertyEditorPage : INotifyPropertyChanged
  {
    protected PropertyEditorPage()
    {
      PropertyBag = new Collections.PropertyBag();
      // Every change the bag reports flows into OnPropertyChanged, so the IsSelectable and
      // IsSelected hooks fire from here.
      PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
      IsSelectable = true;
    }

    public PropertyEditor Owner
    {
      get { return PropertyBag.Get(() => Owner); }
      internal set { PropertyBag.Set(() => Owner, value); }
    }

    public string Name
    {
      get { return PropertyBag.Get(() => Name); }
      set { PropertyBag.Set(() => Name, value); }
    }

    public string Title
    {
      get { return PropertyBag.Get(() => Title); }
      set { PropertyBag.Set(() => Title, value); }
    }

    public string InstructionText
    {
      get { return PropertyBag.Get(() => InstructionText); }
      set { PropertyBag.Set(() => InstructionText, value); }
    }

    public object Content
    {
      // Content is produced lazily: a null stored value triggers InvokeContentFunc and caches the
      // result, and if that also returns null, the next get calls it again.
      get
      {
        var value = PropertyBag.Get(() => Content);
        if (value == null)
        {
          value = InvokeContentFunc();
          PropertyBag.Set(() => Content, value);
        }
        return value;
      }
      set { PropertyBag.Set(() => Content, value); }
    }

    public int IndentLevel
    {
      get { return PropertyBag.Get(() => IndentLevel); }
      set { PropertyBag.Set(() => IndentLevel, value); }
    }

    public bool IsSelectable
    {
      get { return PropertyBag.Get(() => IsSelectable); }
      set { PropertyBag.Set(() => IsSelectable, value); }
    }

    public bool IsSelected
    {
      get { return PropertyBag.Get(() => IsSelected); }
      internal set { PropertyBag.Set(() => IsSelected, value); }
    }

    public abstract void Update();

    protected abstract object InvokeContentFunc();
    internal abstract bool InvokePreviewDeselectFunc();
    internal abstract bool InvokePreviewSelectFunc();
    protected abstract void InvokeDeselectedAction();
    protected abstract void InvokeSelectedAction();

    /// <summary>
    /// Because this member is internal and abstract, it cannot be overridden outside the assembly,
    /// so only this assembly can derive concrete pages.
    /// </summary>
    internal abstract void ExternalInheritanceProtection();

    protected Collections.PropertyBag PropertyBag { get; private set; }

    public event PropertyChangedEventHandler PropertyChanged
    {
      add { _propertyChanged += value; }
      remove { _propertyChanged -= value; }
    }

    PropertyChangedEventHandler _propertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
      // Hooks run before subscribers are notified, so handlers see the selected or deselected
      // action already done.
      switch (propertyName)
      {
        case "IsSelectable":
          OnIsSelectableChanged();
          break;
        case "IsSelected":
          OnIsSelectedChanged();
          break;
      }
      if (_propertyChanged != null)
        _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    protected void OnButtonUpdated()
    {
      if (Owner != null)
        Owner.OnPageButtonUpdated();
    }

    void OnIsSelectableChanged()
    {
      if (Owner != null)
        Owner.OnPageIsSelectableUpdated();
    }

    void OnIsSelectedChanged()
    {
      if (IsSelected)
        InvokeSelectedAction();
      else
        InvokeDeselectedAction();
    }
  }
}
