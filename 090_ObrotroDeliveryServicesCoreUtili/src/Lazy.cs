using System;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// A value made by its factory on first use, once, and shared by all threads after that.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public class Lazy<T> : System.Lazy<T>
    {
        public Lazy(Func<T> valueFactory)
            : base(valueFactory, true)
        {
        }
    }
}
