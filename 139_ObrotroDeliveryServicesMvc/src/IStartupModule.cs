namespace Obrotro.DeliveryServices.Mvc {
    /// A complex unit that initializes portions of the system in the front-end. In CDS, we began to realise that having
    /// all components within the same "space" was proving to be a limitation.As a result, this unit "registers" components" to allow us to host components within a
    /// UI context and easily toggle between those component features. Modules can be replaced, disabled or dynamic to allow a ui version to evolve.
    /// In an MVC context, this provides a easy way for Controllers (and there actions) to call into our domain and maintain an "evolvable" state where
    /// we can change modules we plan to support and easily plug in new api's for them.
    public interface IStartupModule {
        /// Startup Module Initilaize callback method
        void Initialize();

        /// Startup Module Register Componenets callback method
        void RegisterComponents();

        /// Startup Module Pre Register Componenets callback method
        void PreRegisterComponents();

        /// Startup Module Post Register Componenets callback method
        void PostRegisterComponents();
    }
}
