/*
 * A checklist item whose Visible flag is worked out from a condition string and reported through
 * PropertyChanged. Changing Condition calls Refresh, which evaluates the condition and writes
 * Visible through Set, and Set raises the event only when the value really changes. The
 * constructors store the condition without calling Refresh, so Visible stays false until Refresh
 * runs or Condition changes.
 */
using System;
using System.ComponentModel;
using Obrotro.Velbelia.ConfigChecklist.Interfaces;
using Obrotro.Velbelia.Common;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Obrotro.Velbelia.ConfigChecklist
{
    public class ChecklistBase : IChecklistBase, INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _propertyChanged;
        private bool _visible;
        private string _condition;

        public ChecklistBase() : this(string.Empty)
        {
        }

        public ChecklistBase(string condition)
        {
            _condition = condition;
        }

        protected string Condition
        {
            get { return _condition; }
            set
            {
                // A null assignment is ignored and the previous condition is kept.
                if (value != null)
                {
                    if (_condition != value)
                    {
                        _condition = value;
                        // Refresh is virtual, so an override in a derived class runs here too.
                        Refresh();
                    }
                }
            }
        }

        public bool Visible
        {
            get { return _visible; }
            protected set { Set(ref _visible, "Visible", value); }
        }

        public virtual void Refresh()
        {
            // No condition means it's visible
            Visible = string.IsNullOrEmpty(Condition) || Expression.EvaluateCondition(Condition);
        }

        #region INotifyPropertyChanged Members

        // Note: using System.Runtime.CompilerServices.MethodImpl decoration below
        // is an old style (.NET 2.0) way of making the Add/Remove a thread-safe lock
        // for those implementations of PropertyChanged that raise the event from
        // another thread.
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _propertyChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _propertyChanged -= value; }
        }
        #endregion

        protected void OnPropertyChanged(string propertyName)
        {
            // The field is null when nobody has subscribed, so the check skips raising the event.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected bool Set<T>(ref T field, string name, T value)
        {
            // For example, if Visible is false and Refresh computes true, the field becomes true,
            // PropertyChanged fires with "Visible", and Set returns true. Computing true again
            // returns false and raises no event.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(name);
                return true;
            }
            return false;
        }
    }
}
