// Stand-in for the Windows PowerShell hosting API: the error records a pipeline left behind.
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
