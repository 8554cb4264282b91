/*
 * Deploys and retracts a feature that sits inside a web application. It walks up the instance
 * parent chain to the nearest IWebApplicationInstance and builds a WebFeatureDeployer from that
 * instance's SiteId, VirtualPath and Path. Deploy starts the search at the parent it is given,
 * while Retract starts at this instance itself. Derived classes choose the steps through
 * AddDeploymentSteps and AddRetractSteps, which must set deployer.Steps before Execute runs.
 * Further helpers walk the same chain to find the nearest configurable instance or its config
 * file, or to climb to the root instance.
 */
namespace Obrotro.DeliveryServices.Framework.Web.Feature.Web
{
 using System;
 using System.Collections.Generic;
 using System.Diagnostics;

 using Obrotro.DeliveryServices.Framework.Feature;
 using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
 using Obrotro.DeliveryServices.Framework.Feature.Data;
 using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
 using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
 using Obrotro.DeliveryServices.Framework.Web.Deployment;
 using Obrotro.DeliveryServices.Framework.Web.Helpers;

 public class WebFeatureInstance : FeatureInstanceBase
    {
        public WebFeatureInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        public override void Deploy(IFeatureInstance parent, InstanceProperties data)
        {
            try
            {
                Trace.WriteLine("WebFeatureInstance::Deploy called");

                // find the web application instance
                IWebApplicationInstance webAppInstance = this.FindWebApplication(parent);
                if (webAppInstance == null)
                {
                    Trace.WriteLine("WebFeatureInstance::Deploy Could not find the web application instance");
                    // Thrown inside the try, so this failure is also traced before it propagates.
                    throw new FeatureInstanceNotFoundException(FrameworkWebLocaliser.ParentWebAppNotFound(this));
                }

                FeatureClass featureClass = this.FrameworkController.GetClass(this.ClassType);

                // The found instance must also implement IConfigurableFeatureInstance, or the cast
                // throws InvalidCastException. Its Path is the directory the web application
                // recorded when it was deployed.
                var deployer = new WebFeatureDeployer(featureClass, webAppInstance.SiteId, webAppInstance.VirtualPath, ((IConfigurableFeatureInstance)webAppInstance).Path);
                this.AddDeploymentSteps(deployer);

                deployer.Execute();
                // Set only after every step has run without throwing.
                this.IsDeployed = true;

                Trace.WriteLine("WebFeatureInstance::Deploy completed");
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("WebFeatureInstance:Deploy failed due to exception: {0}", e));
                throw;
            }
        }

        public override void Retract()
        {
            try
            {
                Trace.WriteLine("WebFeatureInstance::Retract called");

                // find the web application instance
                IWebApplicationInstance webAppInstance = this.FindWebApplication(this);
                if (webAppInstance == null)
                {
                    Trace.WriteLine("WebFeatureInstance::Retract Could not find the web application instance");
                    throw new FeatureInstanceNotFoundException(FrameworkWebLocaliser.ParentWebAppNotFound(this));
                }
                FeatureClass featureClass = this.FrameworkController.GetClass(this.ClassType);

                var deployer = new WebFeatureDeployer(featureClass, webAppInstance.SiteId, webAppInstance.VirtualPath, ((IConfigurableFeatureInstance)webAppInstance).Path);
                this.AddRetractSteps(deployer);

                deployer.Execute();
                this.IsDeployed = false;

                Trace.WriteLine("WebFeatureInstance::Retract completed");
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("WebApplicationInstance:Retract failed due to exception: {0}", e));
                throw;
            }
        }

        public IWebApplicationInstance FindWebApplication()
        {
            // Public entry point that starts the walk at this instance.
            return this.FindWebApplication(this);
        }

        /// <summary>
        /// Allows for derived classes to add more steps or alter deployment behaviour
        /// </summary>
        /// <param name="deployer"></param>
        protected virtual void AddDeploymentSteps(WebFeatureDeployer deployer)
        {
            if (deployer == null)
            {
                throw new ArgumentNullException("deployer");
            }

            // Replaces any existing list with the defaults; an override can call the base method
            // and then append to Steps.
            deployer.Steps = deployer.GetDefaultDeploymentSteps();
        }

        /// <summary>
        /// Allows for derived classes to add more steps or alter retract behaviour
        /// </summary>
        /// <param name="deployer"></param>
        protected virtual void AddRetractSteps(WebFeatureDeployer deployer)
        {
            if (deployer == null)
            {
                throw new ArgumentNullException("deployer");
            }

            // Replaces Steps with the default retract list, which overrides can extend after
            // calling the base method.
            deployer.Steps = deployer.GetDefaultRetractSteps();
        }

        /// <summary>
        /// Returns the first instance in the chain, including the start, that implements
        /// IWebApplicationInstance. The walk stops at a Guid.Empty parent or when GetInstance
        /// returns null. Example: feature, then folder, then web application gives three iterations
        /// and returns the third.
        /// </summary>
        protected IWebApplicationInstance FindWebApplication(IFeatureInstance instance)
        {
            IFeatureInstance currentInstance = instance;
            while (currentInstance != null)
            {
                if (currentInstance is IWebApplicationInstance)
                {
                    return currentInstance as IWebApplicationInstance;
                }

                if (currentInstance.ParentInstance.Equals(Guid.Empty))
                {
                    break;
                }

                currentInstance = this.FrameworkController.GetInstance(currentInstance.ParentInstance);
            }

            return null;
        }

        public IConfigurableFeatureInstance FindConfigurableInstance()
        {
            return this.FindConfigurableInstance(this);
        }

        /// <summary>
        /// Same walk as FindWebApplication, but the nearest configurable ancestor wins, even one
        /// closer than the web application.
        /// </summary>
        protected IConfigurableFeatureInstance FindConfigurableInstance(IFeatureInstance instance)
        {
            IFeatureInstance currentInstance = instance;
            while (currentInstance != null)
            {
                if (currentInstance is IConfigurableFeatureInstance)
                {
                    return currentInstance as IConfigurableFeatureInstance;
                }

                if (currentInstance.ParentInstance.Equals(Guid.Empty))
                {
                    break;
                }

                currentInstance = this.FrameworkController.GetInstance(currentInstance.ParentInstance);
            }

            return null;
        }

        /// <summary>
        /// Returns null when no configurable instance exists anywhere in the chain.
        /// </summary>
        protected string FindConfigurationFile()
        {
            var instance = this.FindConfigurableInstance(this);
            if (instance != null)
            {
                return instance.ConfigLocation;
            }

            return null;
        }

        /// <summary>
        /// Recurses through each instance's own FrameworkController until it reaches the instance
        /// whose ParentInstance is Guid.Empty, and returns that root. The recursion depth equals
        /// the length of the chain.
        /// </summary>
        protected IFeatureInstance GetParentInstance(IFeatureInstance featureInstance)
        {
            if (featureInstance.ParentInstance == Guid.Empty)
            {
                return featureInstance;
            }

            return GetParentInstance(featureInstance.FrameworkController.GetInstance(featureInstance.ParentInstance));
        }
    }
}
