namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes
{
    using System;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Mvc.Controllers.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;

    /// <summary>
    /// Indicates which name should be used to retrieve a temp data provider factory instance from the service locator.
    /// </summary>
    /// <remarks>
    /// Notes:
    /// This behaviour is currently broken due to incompatibilities between ThinkTecture and System.Web.Mvc.
    /// Also, this (and similar) AttributeUsages should/must only be used at the class level, rather than the method level - otherwise there will be previous values overwriting. This is again because of implementation constraints of System.Web.Mvc.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class TempDataProviderFactoryServiceNameAttribute : Attribute
    {
        /// <summary>
        /// The default name.
        /// </summary>
        public const string defaultName = "tempDataProvider";

        /// <summary>
        /// Initializes a new instance of the <see cref="TempDataProviderFactoryServiceNameAttribute"/> class.
        /// </summary>
        /// <param name="serviceName">
        /// The name of a service factory registered in the ServiceLocator for TempDataProvider generation to use.
        /// </param>
        public TempDataProviderFactoryServiceNameAttribute(string serviceName)
        {
            // A null name is stored as is; it only takes effect at lookup time.
            this.ServiceName = serviceName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TempDataProviderFactoryServiceNameAttribute"/> class.
        /// </summary>
        public TempDataProviderFactoryServiceNameAttribute()
            : this(defaultName)
        {
        }

        /// <summary>
        /// Gets the name of the service.
        /// </summary>
        public string ServiceName { get; private set; }

        /// <summary>
        /// Creates a TempDataProvider by retrieving an instance of a <see cref="ITempDataProviderFactory"/> from the ServiceLocator by name and 
        /// invoking CreateTempDataProvider().
        /// </summary>
        /// <returns>
        /// The temp data provider, or null if one could not be found.
        /// </returns>
        public ITempDataProvider CreateTempDataProvider()
        {
            // The attribute is read in the controller constructor, so any lookup failure is caught
            // here to keep construction from throwing.
            try
            {
                // The name must match a named ITempDataProviderFactory registration in the service
                // locator.
                ITempDataProviderFactory tempDataProviderFactory = ServiceLocation.GetInstance<ITempDataProviderFactory>(this.ServiceName);
                return tempDataProviderFactory.CreateTempDataProvider();
            }
            catch (Exception e)
            {
                TraceHelper.Tracer.WriteWarning(string.Format("Failed create TempDataProvider from factory with name: {0} in the Service Locator. The error was: {1}", this.ServiceName, e));
                // A null result is assigned to TempDataProvider by the caller, replacing the
                // framework default.
                return null;
            }
        }
    }
}
