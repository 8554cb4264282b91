// Stand-in for the Windows PowerShell hosting API: the items of one stream, in order.
using System.Collections;
using System.Collections.Generic;

namespace System.Management.Automation
{
    public class PSDataCollection<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public int Count
        {
            get { return items.Count; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void Add(T item)
        {
            items.Add(item);
        }

        internal void Clear()
        {
            items.Clear();
        }
    }
}
