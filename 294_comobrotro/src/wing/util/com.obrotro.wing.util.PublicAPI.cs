using System;

namespace com.obrotro.wing.util
{
  /// <summary>
  /// This interface provides the basic contract for what should be provided by classes
  /// which are used to temporarily cache data. 
  /// </summary>
  public interface IValidityCache<in TKey, in TTag, TData>
  {
    /// <summary>
    /// Sets the data for a given key.  If the key and tag are not present, it creates
    /// an entry.
    /// If it is present, it will update the data.  If it is updating the data
    /// for the key and tag.
    /// If the data is different than the current key and tag value, it will create a
    /// new entry.
    /// All entries for that key that do not use that tag are stale and removed.
    /// </summary>
    TData this[TKey key, TTag validityTag] { get; set; }

    /// <summary>
    /// If the key and tag exist, return the value.
    /// If the cache does not exist it will call the
    /// factory to produce the data for the key and tag.
    /// </summary>
    /// <returns>Returns the data for the specified key and tag. </returns>
    TData GetOrAdd(TKey key, TTag validityTag, Func<TData> factory);
  }
}
