// Stand-in: the reader of a Windows PowerShell pipeline's output and error streams (Count, Peek, Read,
// ReadToEnd, DataReady), which PowerShellStandard.Library does not declare.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Management.Automation.Runspaces
{
    public class PipelineReader<T>
    {
        private readonly Queue<T> items = new Queue<T>();

        public int Count
        {
            get { return items.Count; }
        }

        public T Peek()
        {
            return items.Peek();
        }

        /// <summary>
        /// Takes the next item, or gives the default value when none is left.
        /// </summary>
        public T Read()
        {
            return items.Count > 0 ? items.Dequeue() : default(T);
        }

        /// <summary>
        /// Takes up to count items.
        /// </summary>
        public Collection<T> Read(int count)
        {
            var some = new Collection<T>();
            while (some.Count < count && items.Count > 0)
            {
                some.Add(items.Dequeue());
            }

            return some;
        }

        public event EventHandler DataReady;

        internal void OnDataReady()
        {
            var handler = DataReady;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public Collection<T> ReadToEnd()
        {
            var all = new Collection<T>(new List<T>(items));
            items.Clear();
            return all;
        }

        internal void Add(T item)
        {
            items.Enqueue(item);
        }
    }
}
