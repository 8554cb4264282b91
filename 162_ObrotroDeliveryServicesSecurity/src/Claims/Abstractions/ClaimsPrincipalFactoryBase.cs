/*
 * Builds ClaimsPrincipalBase instances in three ways: from an identity and claims, from a
 * principal's Xml text, or by appending claims to an existing principal. The text and binding
 * paths both end in the virtual CreatePrincipal(identity, claims), so a subclass that overrides it
 * changes all three.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;

using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Abstractions
{
  /// <summary>
  /// Makes claims principals from an identity and its claims, or from the claims principal
  /// document that a principal's Xml holds.
  /// </summary>
  public class ClaimsPrincipalFactoryBase : IClaimsPrincipalFactory
  {
    public virtual IClaimsPrincipal CreatePrincipal(IIdentity identity, IEnumerable<Claim> claims)
    {
      return new ClaimsPrincipalBase(identity, claims);
    }

    public virtual IClaimsPrincipal CreatePrincipal(string xml)
    {
      // Null and empty text alike throw ArgumentNullException.
      if (string.IsNullOrEmpty(xml))
      {
        throw new ArgumentNullException(nameof(xml));
      }

      using (var stream = new MemoryStream(Xml.Principal.ContentEncoding.GetBytes(xml)))
      {
        var principal = Xml.Principal.Read(stream);
        var identity = new IdentityBase(principal.Identity.Name, principal.Identity.AuthMethod, principal.Identity.IsAuthenticated);
        var claims = principal.Claims == null ? new List<Claim>() : principal.Claims.Select(claim => new Claim(claim)).ToList();
        // Goes through the virtual overload rather than constructing directly, so overrides apply
        // to parsed principals too.
        return this.CreatePrincipal(identity, claims);
      }
    }

    public virtual IClaimsPrincipal BindToPrincipal(IClaimsPrincipal principal, IEnumerable<Claim> claims)
    {
      if (principal == null)
      {
        throw new ArgumentNullException(nameof(principal));
      }

      // Existing claims come first, then the new ones; duplicates are kept, and the given
      // principal itself is left unchanged.
      var bound = new List<Claim>(principal.Claims ?? Enumerable.Empty<Claim>());
      if (claims != null)
      {
        bound.AddRange(claims);
      }

      return this.CreatePrincipal(principal, bound);
    }
  }
}
