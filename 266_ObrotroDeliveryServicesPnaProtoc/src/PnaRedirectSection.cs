/*
 * Adds an optional xmlConfigUrl attribute to the route configuration section, kept in the base
 * property bag and checked by UriValidator with http and https schemes.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.PnaProtocol.Redirect.Configuration
{
  public class PnaRedirectSection : Obrotro.DeliveryServices.Web.Route.Configuration.RouteSection
	{
    public const string XmlConfigUrlAttribute = "xmlConfigUrl";
    [ConfigurationProperty(XmlConfigUrlAttribute, IsRequired = false, IsKey = false)]
    [UriValidator(new string[] { "http", "https" }, AllowMissing = true)]
    public string XmlConfigUrl
    {
      get
      {
        // The as cast returns null instead of throwing when the attribute is unset.
        return base[XmlConfigUrlAttribute] as string;
      }
      set
      {
        base[XmlConfigUrlAttribute] = value;
      }
    }
	}
}
