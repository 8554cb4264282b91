using System;
using System.ComponentModel;

namespace Obrotro.Console.Common.StateManagement
{
    /// <summary>
    /// Class that is used to represent a model property that can be edited.
    /// The editing key is Editable.
    /// This class is not thread safe.
    /// </summary>
    public class EditableProperty<TPropertyType> : ICommitableObject, IEditableObject
    {
        private TPropertyType _value;
        private TPropertyType _editableValue;

        /// <summary>
        /// Wraps the IEditableObject BeginEdit method.
        /// </summary>
        public void BeginEdit()
        {
            // Discards any uncommitted edit by resetting to the base value, and raises EditEnded
            // as a cancel does.
            CancelEdit();
        }

        /// <summary>
        /// Wraps the IEditableObject CancelEdit method.
        /// </summary>
        public void CancelEdit()
        {
            _editableValue = _value;
            OnEndEdit();
        }

        /// <summary>
        /// Wraps the IEditableObject EndEdit method.
        /// </summary>
        public void EndEdit()
        {
            _value = _editableValue;
            OnEndEdit();
        }

        /// <summary>Whether or not the editable value has been changed since last commit.</summary>
        public bool IsStale
        {
            // Two nulls read as not stale; a null on only one side reads as stale.
            // Otherwise the type's Equals decides.
            get { return !Equals(_value, _editableValue); }
        }

        private event EventHandler _endEdit;
        /// <summary>An event that is raised when the edit is completed (either committed or rolled back.)</summary>
        public event EventHandler EditEnded
        {
            add { _endEdit += value; }
            remove { _endEdit -= value; }
        }

        /// <summary>Returns the editable value of this object.</summary>
        public object GetUpdatedValue()
        {
            // Returns the editable value boxed as object, for callers that see only
            // ICommitableObject.
            return GetValue(PropertyValueType.Editable);
        }

        /// <summary>
        /// Allows getting either the base (original) or editable values that were placed in this object.
        /// </summary>
        /// <param name="valueType">The property value type (base and editable).</param>
        /// <returns>The desired property value.</returns>
        public TPropertyType GetValue(PropertyValueType valueType)
        {
            return valueType == PropertyValueType.Base ? _value : _editableValue;
        }

        /// <summary>
        /// Allows setting the base (original) or editable values that were placed in this object.
        /// If the PropertyValueType.Base is used, both the base and Editable values are re-baselined to match the new base value.
        /// </summary>
        /// <param name="value">The value to set.</param>
        /// <param name="valueType">The property value type (base and editable).</param>
        public void SetValue(TPropertyType value, PropertyValueType valueType)
        {
            if (valueType == PropertyValueType.Base)
            {
                // Setting the base overwrites the editable value too, so IsStale is false
                // afterwards.
                _editableValue = _value = value;
                return;
            }
            // Only the editable value changes; no event is raised.
            _editableValue = value;
        }

        /// <summary>Gets the orignal value.</summary>
        public TPropertyType BaseValue
        {
            get { return GetValue(PropertyValueType.Base); }
        }

        /// <summary>Called when the edit is ended (either committed or discarded).</summary>
        protected virtual void OnEndEdit()
        {
            var handler = _endEdit;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
