using System;
using System.Collections.Generic;
using System.Linq;

using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims
{
  /// <summary>
  /// A claim made about a subject: its type, value and value type, the service that issued it,
  /// the service that first issued it, and a set of named string properties.
  /// </summary>
  public class Claim
  {
    public Claim(IClaimsPrincipal subject, string claimType, string value, string valueType, string issuer, string originalIssuer, IDictionary<string, string> properties)
    {
      if (string.IsNullOrEmpty(claimType))
      {
        throw new ArgumentNullException(nameof(claimType));
      }

      this.Subject = subject;
      this.ClaimType = claimType;
      this.Value = value;
      this.ValueType = valueType;
      this.Issuer = issuer;
      this.OriginalIssuer = originalIssuer;
      this.Properties = properties;
    }

    /// <summary>
    /// Copies a claim and makes the given service its issuer; the original issuer is kept.
    /// </summary>
    public Claim(Claim claim, string issuer)
      : this(null, claim.ClaimType, claim.Value, claim.ValueType, issuer, claim.OriginalIssuer, claim.Properties)
    {
    }

    /// <summary>
    /// Builds a claim from its XML form, as read from a claims principal document.
    /// </summary>
    public Claim(Xml.Claim xmlClaim)
      : this(null, xmlClaim.ClaimType, xmlClaim.ClaimValue, xmlClaim.ValueType, xmlClaim.Issuer, xmlClaim.Original, xmlClaim.Properties == null ? null : xmlClaim.PropertyDictionary())
    {
    }

    public IClaimsPrincipal Subject { get; private set; }

    public string ClaimType { get; private set; }

    public string Value { get; private set; }

    public string ValueType { get; private set; }

    public string Issuer { get; private set; }

    public string OriginalIssuer { get; private set; }

    public IDictionary<string, string> Properties { get; private set; }

    /// <summary>
    /// The claims of the given type, compared ordinally, in their original order.
    /// </summary>
    public static List<Claim> FindClaims(IEnumerable<Claim> claims, string claimType)
    {
      if (claims == null)
      {
        return new List<Claim>();
      }

      return claims.Where(claim => claim != null && string.CompareOrdinal(claim.ClaimType, claimType) == 0).ToList();
    }
  }
}
