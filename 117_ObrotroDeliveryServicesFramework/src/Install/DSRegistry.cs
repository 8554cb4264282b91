using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Install
{
    /// <summary>
    /// What the platform registry key says about this installation: its folders, and the framework
    /// controller that holds the features, made from the type that the key names and loaded once
    /// for the process until Close or SetRegistry.
    /// </summary>
    public class DSRegistry
    {
        public const string InstallDirValueName = "InstallDir";
        public const string FrameworkControllerAssemblyPathValueName = "FrameworkControllerAssemblyPath";
        public const string FrameworkControllerTypeValueName = "FrameworkControllerType";

        /// <summary>
        /// The subkey whose values are handed to the controller's constructor.
        /// </summary>
        public const string FrameworkControllerDataKeyName = "FrameworkControllerData";

        private static readonly object LockObject = new object();
        private static DSRegistry registry;

        private IFrameworkController frameworkController;

        public DSRegistry(DSPath path, IFrameworkController frameworkController)
        {
            Path = path;
            this.frameworkController = frameworkController;
        }

        private DSRegistry(DSPath path)
        {
            Path = path;
        }

        public DSPath Path { get; private set; }

        /// <summary>
        /// The framework controller, created and loaded on first use.
        /// </summary>
        public IFrameworkController FrameworkController
        {
            get
            {
                lock (LockObject)
                {
                    if (frameworkController == null)
                    {
                        frameworkController = CreateFrameworkController();
                        frameworkController.Load();
                    }
                    return frameworkController;
                }
            }
        }

        /// <summary>
        /// The registry of this installation, read from the platform key on first use.
        /// </summary>
        public static DSRegistry GetRegistry()
        {
            lock (LockObject)
            {
                if (registry == null)
                {
                    string installDir = StoreFrontRegistry.GetPlatformProperty(InstallDirValueName) as string;
                    if (string.IsNullOrEmpty(installDir))
                    {
                        throw new RegistryKeyNotFoundException(StoreFrontRegistry.PlatformRegistryKeyPath + @"\" + InstallDirValueName);
                    }
                    registry = new DSRegistry(new DSPath(installDir));
                }
                return registry;
            }
        }

        /// <summary>
        /// Replaces the registry of the process; null makes the next GetRegistry read the key again.
        /// </summary>
        public static void SetRegistry(DSRegistry value)
        {
            lock (LockObject)
            {
                registry = value;
            }
        }

        /// <summary>
        /// Lets go of the registry and its controller, so the next use reads them afresh.
        /// </summary>
        public static void Close()
        {
            SetRegistry(null);
        }

        private static IFrameworkController CreateFrameworkController()
        {
            string typeName = StoreFrontRegistry.GetPlatformProperty(FrameworkControllerTypeValueName) as string;
            if (string.IsNullOrEmpty(typeName))
            {
                throw new RegistryKeyNotFoundException(StoreFrontRegistry.PlatformRegistryKeyPath + @"\" + FrameworkControllerTypeValueName);
            }

            IDictionary<string, object> registryData = StoreFrontRegistry.GetPlatformKeyValues(FrameworkControllerDataKeyName);
            var factory = new Factory<IFrameworkController>
            {
                AssemblyPath = StoreFrontRegistry.GetPlatformProperty(FrameworkControllerAssemblyPathValueName) as string,
                Typename = typeName
            };

            IFrameworkController controller;
            try
            {
                controller = factory.Create(new object[] { registryData });
            }
            catch (Exception ex)
            {
                throw new FrameworkControllerNotFoundException(typeName, ex);
            }

            if (controller == null)
            {
                throw new FrameworkControllerNotFoundException(typeName);
            }
            return controller;
        }
    }
}
