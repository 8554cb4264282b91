/*
 * Decides from an HTTP request whether a protocol choice is added.
 */
namespace Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces
{
    using System.Web;

    public interface IChoiceRequestFilter
    {
        bool AddChoiceForRequest(HttpRequestBase request);
    }
}
