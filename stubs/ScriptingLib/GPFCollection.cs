// Stand-in for the scripting library's collections (ScriptingLib): an ordered list whose items are
// found by name (ignoring case) or by a position counted from 1; a name or position that is not
// there gives null. Enumeration walks a copy, so items may be deleted or moved while it runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace ScriptingLib
{
    public class GPFCollection<T> : IEnumerable where T : class
    {
        internal readonly List<T> Items = new List<T>();

        public int Count
        {
            get { return Items.Count; }
        }

        internal T Get(object index)
        {
            if (index is int)
            {
                var position = (int)index;
                return position >= 1 && position <= Items.Count ? Items[position - 1] : null;
            }

            var name = Convert.ToString(index, CultureInfo.InvariantCulture);
            return Items.Find(item => string.Equals(((IGPFNamed)item).Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal void Add(T item)
        {
            Items.Add(item);
        }

        internal void Remove(T item)
        {
            Items.Remove(item);
        }

        /// <summary>
        /// Puts the item at the position (from 1, kept within the collection); an item that is
        /// already in the collection moves there.
        /// </summary>
        internal void InsertAt(int position, T item)
        {
            Items.Remove(item);
            Items.Insert(Math.Max(0, Math.Min(position - 1, Items.Count)), item);
        }

        public IEnumerator GetEnumerator()
        {
            return Items.ToArray().GetEnumerator();
        }
    }
}
