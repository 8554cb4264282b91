using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Xml
{
  /// <summary>
  /// XML form of a claims identity; validity needs only a name and an authentication method.
  /// </summary>
  [Serializable]
  public class Identity
  {
    public const string NameAttributeName = "name";
    public const string AuthenticatedAttributeName = "isAuthenticated";
    public const string AuthMethodAttributeName = "authMethod";

    /// <summary>
    /// Gets or sets the Name of the Identity.
    /// </summary>
    [XmlAttribute(AttributeName = NameAttributeName, DataType = "string")]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the Identity is authenticated.
    /// </summary>
    [XmlAttribute(AttributeName = AuthenticatedAttributeName)]
    public bool IsAuthenticated { get; set; }

    /// <summary>
    /// Gets or sets the Authentication method of the Identity.
    /// </summary>
    [XmlAttribute(AttributeName = AuthMethodAttributeName, DataType = "string")]
    public string AuthMethod { get; set; }

    /// <summary>
    /// Gets a value indicating whether the identity is valid.
    /// </summary>
    public bool IsValid()
    {
      // IsAuthenticated plays no part, so an unauthenticated identity with a name and method still
      // counts as valid.
      return !string.IsNullOrEmpty(this.Name) && !string.IsNullOrEmpty(this.AuthMethod);
    }
  }
}
