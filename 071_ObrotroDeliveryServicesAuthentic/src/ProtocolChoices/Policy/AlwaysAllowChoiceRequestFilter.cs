/*
 * Choice filter that returns true for every request and never reads the request, so it never
 * blocks a choice.
 */
namespace Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy
{
    using System.Web;

    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;

    public class AlwaysAllowChoiceRequestFilter : IChoiceRequestFilter
    {
        public bool AddChoiceForRequest(HttpRequestBase request)
        {
            return true;
        }
    }
}
