#region Using Directives


using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Workflow.NFuse.Configuration;
using Obrotro.DeliveryServices.Mvc;

using Castle.Windsor;
using Castle.MicroKernel.Registration;

#endregion

namespace Obrotro.DeliveryServices.Workflow.NFuse
{
    /// <summary>
    /// The module initialization entry point for the Workflow NFuse resources integration
    /// </summary>
    public class NFuseWorkflowStartupModule : IStartupModule
    {
        #region Public Methods

        /// <summary>
        /// This method is called after all of the modules in the solution are done initializing.
        /// In this method you should do the inter-additional setup that is required for this module in conjunction with other modules. For eg:
        /// Register a service locator shortcut for accessing a service exposed by another module. This is the third method during startup.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// In this method you should register all components that you want to make available. This is the second method that is called.
        /// </summary>
        public void RegisterComponents()
        {
            // Registration goes straight into the shared container behind the service locator,
            // which must already be initialised when this second startup step runs.
            WindsorContainer container = GetWindsorContainer();

            // The factory method defers parsing of the workflow configuration until
            // IWorkflowAdaptorCollection is first resolved, so configuration errors surface at
            // resolve time rather than here. The explicit name lets this registration coexist with
            // other IWorkflowAdaptorCollection components registered by other modules.
            container.Register(
                    Component.For<IWorkflowAdaptorCollection>()
                      .Named("NFuseWorkflowAdaptorFactory")
                      .UsingFactoryMethod(() => new NFuseWorkflowConfigurationParser().CreateAdaptors())
                );
        }

        /// <summary>
        /// This method is called right at startup, even before the RegisterComponents() method. You could perform some custom setups here that are not dependent on any other module.
        /// </summary>
        public void PreRegisterComponents()
        {
        }

        /// <summary>
        /// This method is called after all of the modules in the solution are done registering their components.
        /// In this method you can attempt to resolve any classes that are part of another module or perform any tasks that requires access to other components.
        /// </summary>
        public void PostRegisterComponents()
        {
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Gets the windsor container.
        /// </summary>
        /// <returns></returns>
        private static WindsorContainer GetWindsorContainer()
        {
            // This relies on the locator having been set up before any module registers
            // components; if it has not, registration fails here.
            return WindsorServiceLocator.WindsorServiceLocatorInitializer.Locator.Container;
        }


        #endregion
    }
}
