namespace Obrotro.DeliveryServices.Mvc.Controllers.Factories
{
    using Obrotro.DeliveryServices.Mvc.Controllers.Interfaces;

    using System.Web.Mvc;

    /// <summary>
    /// Used to create a SessionStateTempDataProvider instance.
    /// </summary>
    public class SessionStateTempDataProviderFactory : ITempDataProviderFactory
    {
        /// <summary>
        /// Creates a temp data provider.
        /// </summary>
        /// <returns>
        /// The <see cref="ITempDataProvider"/>.
        /// </returns>
        public ITempDataProvider CreateTempDataProvider()
        {
            // This provider depends on session state being available for the controller.
            return new SessionStateTempDataProvider();
        }
    }
}
