using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Obrotro.GroupPolicy.Utilities
{
    /// <summary>
    /// This class is a read-only wrapper for the LiveCollection.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ReadOnlyLiveCollection<T> : ReadOnlyObservableCollection<T>
    {
        /// <summary>
        /// Provides a constructor, populating the underying Items collection with the items in the LiveCollection.
        /// </summary>
        /// <param name="collection">A LiveCollection used to populate the underlying Items collection.</param>
        public ReadOnlyLiveCollection(LiveCollection<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// This method calls the Update method on the underlying LiveCollection object.
        /// </summary>
        public void Update()
        {
            ((LiveCollection<T>)Items).Update();
        }

        /// <summary>
        /// A convenience property to indicate that the collection is ReadOnly
        /// </summary>
        public bool IsReadOnly { get { return true; } }

        /// <summary>
        /// Gets the LiveMode behavior from the underlying LiveCollection.
        /// </summary>
        public LiveMode LiveMode        
        { 
            // Items is the LiveCollection given to the constructor, so this cast cannot fail.
            get { return ((LiveCollection<T>)Items).LiveMode; } 
        }
    }
}
