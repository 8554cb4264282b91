using System.Collections.Generic;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.GenericApplications.Configuration
{
  /// <summary>
  /// Represents a collection of PropertyElement.
  /// </summary>
  [ConfigurationCollection(typeof(PropertyElement), AddItemName = PropertyElementName)]
  public class PropertyElementCollection : ConfigurationElementCollection<string, PropertyElement>
  {
    private const string PropertyElementName = "property";

    /// <summary>
    /// Gets the configuration settings as a Dictionary.
    /// </summary>
    /// <returns>An Dictionary for the collection of settings</returns>
    public Dictionary<string, List<string>> ToDictionary()
    {
      // Each call builds a new dictionary and new value lists. Add throws ArgumentException if two
      // entries share a key, and an empty collection gives an empty dictionary.
      var resultDictionary = new Dictionary<string, List<string>>();

      foreach (var entry in Entries())
      {
          resultDictionary.Add(entry.Key, entry.Values.ToList());
      }

      return resultDictionary;
    }
  }
}
