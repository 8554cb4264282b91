/*
 * Holds a snapshot of an identity's name, authentication type and authenticated flag, plus a
 * read-only copy of its claims, and renders the whole principal as a claims principal document
 * through the Xml property; ClaimsPrincipalFactoryBase.CreatePrincipal(string) reads that text
 * back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Principal;

using Obrotro.DeliveryServices.Security.Claims.Interfaces;

using XmlPrincipal = Obrotro.DeliveryServices.Security.Claims.Xml.Principal;

namespace Obrotro.DeliveryServices.Security.Claims.Abstractions
{
  /// <summary>
  /// An identity together with the claims made about it; Xml is the claims principal document
  /// that Claims.Xml.Principal writes for it.
  /// </summary>
  public class ClaimsPrincipalBase : IClaimsPrincipal
  {
    public ClaimsPrincipalBase(IIdentity identity, IEnumerable<Claim> claims)
    {
      if (identity == null)
      {
        throw new System.ArgumentNullException(nameof(identity));
      }

      this.Name = identity.Name;
      this.AuthenticationType = identity.AuthenticationType;
      this.IsAuthenticated = identity.IsAuthenticated;
      // The claims are copied into a new list, so later changes to the caller's sequence don't
      // show here; null claims give an empty collection.
      this.Claims = new ReadOnlyCollection<Claim>(claims == null ? new List<Claim>() : new List<Claim>(claims));
    }

    public string Name { get; private set; }

    public string AuthenticationType { get; private set; }

    public bool IsAuthenticated { get; private set; }

    public ReadOnlyCollection<Claim> Claims { get; private set; }

    public string Xml
    {
      get
      {
        using (var stream = new MemoryStream())
        {
          new XmlPrincipal(this).Write(stream);
          // Decoded with the same ContentEncoding the factory uses to encode, so the text
          // round-trips; it is rebuilt on every get.
          return XmlPrincipal.ContentEncoding.GetString(stream.ToArray());
        }
      }
    }
  }
}
