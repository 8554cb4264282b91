namespace Obrotro.DeliveryServices.Mvc.Controllers.Factories
{
    using System.Collections.Generic;
    using System.Web.Mvc;

    /// <summary>
    /// A no-op ASP.NET MVC temporary data provider.
    /// </summary>
    internal class DummyTempDataProvider : ITempDataProvider
    {
        /// <summary>
        /// Loads the TempData.
        /// </summary>
        /// <param name="controllerContext">The controller context.</param>
        /// <returns>
        /// An empty dictionary.
        /// </returns>
        public IDictionary<string, object> LoadTempData(ControllerContext controllerContext)
        {
            // A fresh empty dictionary each time, so nothing persists between requests.
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// Saves the TempData.
        /// </summary>
        /// <param name="controllerContext">The controller context.</param>
        /// <param name="values">A dictionary of transient key and values to be saved.</param>
        public void SaveTempData(ControllerContext controllerContext, IDictionary<string, object> values)
        {
        }
    }
}
