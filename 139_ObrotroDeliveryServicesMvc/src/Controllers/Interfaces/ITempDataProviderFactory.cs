using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Interfaces {
    /// <summary>
    /// Makes MVC TempDataProvider creation more unit testable by providing an Adapter to the HttpContext.
    /// </summary>
    public interface ITempDataProviderFactory {

        /// <summary>
        /// Creates an MVC ITempDataProvider
        /// </summary>
        ITempDataProvider CreateTempDataProvider();
    }
}
