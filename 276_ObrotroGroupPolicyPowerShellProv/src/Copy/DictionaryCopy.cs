/*
 * Copies or moves entries between non-generic IDictionary containers. A child is an entry's value,
 * its name is its key as text, and a copy is added under the new key, converted to the
 * destination's key type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.PowerShellProvider.PathWalking;

namespace Obrotro.GroupPolicy.PowerShellProvider.Copy
{
    internal class DictionaryCopy : CopyHandler<IDictionary, object>
    {
        public DictionaryCopy(CopyContext context)
            : base(context)
        {
        }

        protected override bool ValidateChild(IDictionary source, object child, object newName, IDictionary newParent)
        {
            // Without Force an existing key is an error. With Force the base class deletes that
            // entry before Create adds the new one.
            if (newParent.ContainsKey(newName) && !Context.Provider.Force)
            {
                ErrorItemExists(Context.DestinationPath);
                return false;
            }

            return true;
        }

        protected override object DefaultChildName(IDictionary parent, object child)
        {
            // The default name is the child's existing key object, not its text.
            return parent.KeyFor(child);
        }

        protected override IEnumerable<object> GetChildren(IDictionary parent)
        {
            return parent.Values.Cast<object>();
        }

        protected override string GetChildName(IDictionary parent, object child)
        {
            return parent.KeyFor(child).ToString();
        }

        protected override void Delete(IDictionary parent, object toDelete)
        {
            parent.Remove(parent.KeyFor(toDelete));
        }

        protected override IEnumerable<object> Create(object child, IDictionary newParent, object newName)
        {
            // A value that is not ICloneable is added as the same object under the new key.
            if (child is System.ICloneable)
            {
                child = ((System.ICloneable)child).Clone();
            }

            // The first generic argument is taken as the key type. For a Dictionary<int, X>, the
            // name "3" is converted to 3, while a non-generic dictionary keeps the name unchanged.
            var keyType = newParent.GetType().GetGenericArguments().FirstOrDefault();
            var destinationKey = keyType == null ? newName : Utilities.Convert(keyType, newName);

            newParent.Add(destinationKey, child);
            yield return child;
        }

        protected override object ConvertToExternalForm(object created)
        {
            return created;
        }
    }
}
