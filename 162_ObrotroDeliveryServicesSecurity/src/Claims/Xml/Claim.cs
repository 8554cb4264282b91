using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Xml
{
  /// <summary>
  /// XML-serializable copy of a claim; every string attribute defaults to empty and its setter
  /// rejects null or empty, so a document that carries an attribute with an empty value fails to
  /// deserialize.
  /// </summary>
  [Serializable]
  public class Claim
  {
    public const string TypeAttributeName = "type";
    public const string ValueAttributeName = "value";
    public const string ValueTypeAttributeName = "valueType";
    public const string IssuerAttributeName = "issuer";
    public const string OriginalAttributeName = "original";
    public const string PropertiesElementName = "properties";
    public const string PropertyElementName = "property";

    /// <summary>
    /// Default constructor required for XML serializing.
    /// </summary>
    public Claim()
    {
    }

    /// <summary>
    /// Creates an instance of the Claim class from a claim.
    /// </summary>
    /// <param name="claim">The claim on which to base the Claim.</param>
    public Claim(global::Obrotro.DeliveryServices.Security.Claims.Claim claim)
    {
      if (claim == null)
      {
        throw new ArgumentNullException(nameof(claim));
      }

      // These assignments go to the fields, not the properties, so a source claim with null or
      // empty members is copied as is and skips the setter checks.
      this.claimType = claim.ClaimType;
      this.claimValue = claim.Value;
      this.valueType = claim.ValueType;
      this.issuer = claim.Issuer;
      this.original = claim.OriginalIssuer;

      // A null or empty property collection becomes an empty list, so Properties is never null
      // after this constructor.
      if ((claim.Properties != null) && (claim.Properties.Count > 0))
      {
        // Pre-sized to the source count; each entry goes through ClaimProperty, which rejects an
        // empty key and turns a null value into empty.
        var thisProperties = new List<ClaimProperty>(claim.Properties.Count);
        foreach (var property in claim.Properties)
        {
          thisProperties.Add(new ClaimProperty(property.Key, property.Value));
        }

        this.Properties = thisProperties;
      }
      else
      {
        this.Properties = new List<ClaimProperty>();
      }
    }

    private string claimType = string.Empty;

    /// <summary>
    /// Gets or sets the claim type of the Claim.
    /// </summary>
    [XmlAttribute(AttributeName = TypeAttributeName, DataType = "string")]
    public string ClaimType
    {
      get
      {
        return this.claimType;
      }

      set
      {
        if (string.IsNullOrEmpty(value))
        {
          throw new ArgumentNullException(TypeAttributeName, TypeAttributeName);
        }

        this.claimType = value;
      }
    }

    private string claimValue = string.Empty;

    /// <summary>
    /// Gets or sets the value of the Claim.
    /// </summary>
    [XmlAttribute(AttributeName = ValueAttributeName, DataType = "string")]
    public string ClaimValue
    {
      get
      {
        return this.claimValue;
      }

      set
      {
        if (string.IsNullOrEmpty(value))
        {
          // Unlike the other setters, the parameter name here is the field name rather than the
          // attribute name.
          throw new ArgumentNullException("claimValue", ValueAttributeName);
        }

        this.claimValue = value;
      }
    }

    private string valueType = string.Empty;

    /// <summary>
    /// Gets or sets the value type of the Claim.
    /// </summary>
    [XmlAttribute(AttributeName = ValueTypeAttributeName, DataType = "string")]
    public string ValueType
    {
      get
      {
        return this.valueType;
      }

      set
      {
        if (string.IsNullOrEmpty(value))
        {
          throw new ArgumentNullException(ValueTypeAttributeName, ValueTypeAttributeName);
        }

        this.valueType = value;
      }
    }

    private string issuer = string.Empty;

    /// <summary>
    /// Gets or sets the issuer of the Claim.
    /// </summary>
    [XmlAttribute(AttributeName = IssuerAttributeName, DataType = "string")]
    public string Issuer
    {
      get
      {
        return this.issuer;
      }

      set
      {
        if (string.IsNullOrEmpty(value))
        {
          throw new ArgumentNullException(IssuerAttributeName, IssuerAttributeName);
        }

        this.issuer = value;
      }
    }

    private string original = string.Empty;

    /// <summary>
    /// Gets or sets the original issuer of the Claim.
    /// </summary>
    [XmlAttribute(AttributeName = OriginalAttributeName, DataType = "string")]
    public string Original
    {
      get
      {
        return this.original;
      }

      set
      {
        if (string.IsNullOrEmpty(value))
        {
          throw new ArgumentNullException(OriginalAttributeName, OriginalAttributeName);
        }

        this.original = value;
      }
    }

    /// <summary>
    /// Gets or sets the properties associated with the Claim.
    /// </summary>
    [XmlArray(ElementName = PropertiesElementName, IsNullable = false)]
    [XmlArrayItem(ElementName = PropertyElementName)]
    public List<ClaimProperty> Properties { get; set; }

    /// <summary>
    /// Gets the properties as a Dictionary of key value pairs.
    /// </summary>
    /// <returns>A dictionary of the properties.</returns>
    public IDictionary<string, string> PropertyDictionary()
    {
      // Throws ArgumentException on a duplicate property name; returns an empty dictionary when
      // Properties is null, as it can be after the default constructor.
      var dictionary = new Dictionary<string, string>();
      foreach (var property in this.Properties ?? new List<ClaimProperty>())
      {
        dictionary.Add(property.Name, property.Value);
      }

      return dictionary;
    }
  }
}
