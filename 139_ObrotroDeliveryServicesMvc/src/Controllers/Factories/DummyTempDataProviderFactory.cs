namespace Obrotro.DeliveryServices.Mvc.Controllers.Factories
{
    using Obrotro.DeliveryServices.Mvc.Controllers.Interfaces;

    using System.Web.Mvc;

    /// <summary>
    /// Used to create a DummyTempDataProvider instance.
    /// </summary>
    public class DummyTempDataProviderFactory : ITempDataProviderFactory
    {
        /// <summary>
        /// Creates a temp data provider.
        /// </summary>
        /// <returns>
        /// The <see cref="ITempDataProvider"/>.
        /// </returns>
        public ITempDataProvider CreateTempDataProvider()
        {
            // A new instance per call; this provider keeps no state.
            return new DummyTempDataProvider();
        }
    }
}
