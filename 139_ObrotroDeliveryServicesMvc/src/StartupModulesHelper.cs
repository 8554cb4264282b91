using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Mvc
{
    /// <summary>
    /// Contains utility methods for startup module management.
    /// </summary>
    /// <remarks>
    /// This class is a 'helpers' class designed to be used by consumers to execute all <see cref="IStartupModule"/>
    /// instances. It is not required to use this class and startup modules can be executed
    /// in other ways.
    /// </remarks>
    public static class StartupModulesHelper
    {
        /// <summary>
        /// Gets all available startup modules.
        /// </summary>
        /// <returns>A list of all the startup modules.</returns>
        public static List<IStartupModule> GetStartupModules()
        {
            return ServiceLocation.GetAllInstances<IStartupModule>().ToList();
        }

        /// <summary>
        /// Take all available startup modules and run them in order to register components.
        /// </summary>
        /// <remarks>
        /// Executes the registration methods on all startup modules in the correct order. The startup modules are
        /// obtained from the service location repository and passed to <see cref="IStartupModule"/>'s three methods
        /// in the following order:
        /// <list type="order">
        /// <item><see cref="IStartupModule.PreRegisterComponents"/></item>
        /// <item><see cref="IStartupModule.RegisterComponents"/></item>
        /// <item><see cref="IStartupModule.PostRegisterComponents"/></item>
        /// </list>
        /// </remarks>
        /// <exception cref="StartupModuleException">Thrown if any error occurs during the execution of the
        /// registration methods. The inner exception provides information about what caused the error.</exception>
        public static void RunStartupModules(IEnumerable<IStartupModule> startupModules = null)
        {
            // This message is updated before each phase, so the wrapping exception names the phase
            // that failed.
            var registrationErrorMessage = Properties.Resources.ModuleRegistrationError;

            try
            {
                if (startupModules == null)
                {
                    // A null argument means every module is taken from service location. An empty
                    // sequence runs nothing.
                    startupModules = GetStartupModules();
                }

                registrationErrorMessage = Properties.Resources.ComponentPreRegistrationError;
                // Each phase completes for every module before the next phase starts, so a
                // module's RegisterComponents can rely on all PreRegisterComponents calls having
                // run.
                startupModules.ForEach(module => module.PreRegisterComponents());

                registrationErrorMessage = Properties.Resources.ComponentRegistrationError;
                // An exception stops the remaining modules and phases. Work already done is not
                // undone.
                startupModules.ForEach(module => module.RegisterComponents());

                registrationErrorMessage = Properties.Resources.ComponentPostRegistrationError;
                startupModules.ForEach(module => module.PostRegisterComponents());
            }
            catch (Exception e)
            {
                throw new StartupModuleException(registrationErrorMessage, e);
            }
        }

        /// <summary>
        /// Initialize is separate from RunStartupModules and calls each module's Initialize once,
        /// in sequence order. The first failure stops the rest.
        /// </summary>
        public static void Initialize(IEnumerable<IStartupModule> startupModules = null)
        {
            try
            {
                if (startupModules == null)
                {
                    startupModules = GetStartupModules();
                }

                foreach (var module in startupModules)
                {
                    module.Initialize();
                }
            }
            catch (Exception ex)
            {
                throw new StartupModuleException("Startup initialization error", ex);
            }
        }
    }
}
