using System.Security.Principal;

namespace Obrotro.DeliveryServices.Security.Claims.Abstractions
{
  /// <summary>
  /// A plain identity: the user's name, how the user was authenticated, and whether they were.
  /// </summary>
  public class IdentityBase : IIdentity
  {
    public IdentityBase(string name, string authenticationType, bool isAuthenticated)
    {
      this.Name = name;
      this.AuthenticationType = authenticationType;
      this.IsAuthenticated = isAuthenticated;
    }

    public string Name { get; private set; }

    public string AuthenticationType { get; private set; }

    public bool IsAuthenticated { get; private set; }
  }
}
