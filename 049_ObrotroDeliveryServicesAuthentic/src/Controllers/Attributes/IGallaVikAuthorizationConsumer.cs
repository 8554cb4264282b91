using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.GallaVik.Client;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.Attributes
{
    /// <summary>
    /// Mark indicating an object consumes the GallaVikAuthorization parameters
    /// </summary>
    public interface IGallaVikAuthorizationConsumer
    {
        /// <summary>
        /// The collection of authorization parameters
        /// </summary>
        IDictionary<string,string> AuthorizationParameters {get;set;}
        
    }

    /// <summary>
    /// Marks an object that calls the gateway web service through an assigned client.
    /// </summary>
    public interface IGallaVikWebServiceConsumer
    {
        /// <summary>
        /// Assigned client; Provider below can create one per request.
        /// </summary>
        IGallaVikWebService GallaVikWebService { get; set; }

        /// <summary>
        /// The providing class used to creating instances of GallaVik client
        /// </summary>
        IGallaVikProvider Provider { get; }

    }
}
