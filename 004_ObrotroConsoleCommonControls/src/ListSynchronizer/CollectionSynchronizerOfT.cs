using System.Collections.Generic;
using Obrotro.Console.Common;

namespace Obrotro.Console.CommonControls.ListSynchronizer
{
    /// <summary>
    /// Identity converters and no disposal: both lists share the same instances, so removing an
    /// item from one list must not dispose it.
    /// </summary>
    public class CollectionSynchronizer<T> : CollectionSynchronizer<T,T> where T : class
    {
        ///<summary>
        /// Constructs a synchronizer on the current thread.
        ///</summary>
        ///<param name="firstList"></param>
        ///<param name="secondList"></param>
        ///<exception cref="System.InvalidOperationException">The current thread is not the dispatcher thread</exception>        
        public CollectionSynchronizer(IList<T> firstList, IList<T> secondList)
            :base(firstList, secondList, (o)=>o, (o)=>o, false)
        {
        }
    }
}
