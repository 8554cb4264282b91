/*
 * Choice filter that returns false for every request and never reads the request, so it never lets
 * a choice through.
 */
namespace Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy
{
    using System.Web;

    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;

    public class AlwaysDenyChoiceRequestFilter : IChoiceRequestFilter
    {
        public bool AddChoiceForRequest(HttpRequestBase request)
        {
            return false;
        }
    }
}
