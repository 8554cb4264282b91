using System.Threading;

namespace com.obrotro.wing.platform
{
    /// <summary>
    /// A value that each thread holds for itself.
    /// </summary>
    public sealed class ThreadLocalSlot
    {
        private readonly ThreadLocal<object> data = new ThreadLocal<object>();

        public object getData()
        {
            return data.Value;
        }

        public void setData(object value)
        {
            data.Value = value;
        }
    }
}
