using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Xml
{
  /// <summary>
  /// Name/value pair of a claim property; the name must be non-empty, but an empty value is
  /// allowed.
  /// </summary>
  [Serializable]
  public class ClaimProperty
  {
    public const string NameAttributeName = "name";
    public const string ValueAttributeName = "value";

    /// <summary>
    /// Initializes a new instance of the <see cref="ClaimProperty"/> class.
    /// </summary>
    /// <remarks>
    /// This default constructor is required for xml serialization.
    /// </remarks>
    public ClaimProperty()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ClaimProperty"/> class.
    /// </summary>
    /// <param name="name">The name of the ClaimProperty.</param>
    /// <param name="value">The value of the ClaimProperty</param>
    public ClaimProperty(string name, string value)
    {
      if (string.IsNullOrEmpty(name))
      {
        throw new ArgumentNullException(NameAttributeName);
      }

      this.propertyName = name;
      // A null value is stored as empty so that Value never holds null.
      this.propertyValue = value ?? string.Empty;
    }

    private string propertyName = string.Empty;

    /// <summary>
    /// Gets or sets the name of the ClaimProperty.
    /// </summary>
    [XmlAttribute(AttributeName = NameAttributeName, DataType = "string")]
    public string Name
    {
      get
      {
        return this.propertyName;
      }

      set
      {
        if (string.IsNullOrEmpty(value))
        {
          throw new ArgumentNullException(NameAttributeName, NameAttributeName);
        }

        this.propertyName = value;
      }
    }

    private string propertyValue = string.Empty;

    /// <summary>
    /// Gets or sets the value of the ClaimProperty.
    /// </summary>
    [XmlAttribute(AttributeName = ValueAttributeName, DataType = "string")]
    public string Value
    {
      get
      {
        return this.propertyValue;
      }

      set
      {
        // Only null is refused; an empty string is a valid property value.
        if (value == null)
        {
          throw new ArgumentNullException(ValueAttributeName, ValueAttributeName);
        }

        this.propertyValue = value;
      }
    }
  }
}
