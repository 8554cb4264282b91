using System;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Abstractions
{
    /// <summary>
    /// Provides helpful extensions to the <see cref="IFeatureInstance"/>
    /// </summary>
    public static class FeatureInstanceExtensions
    {
        /// <summary>
        /// The unique identifier of the 'Web Application' feature instance class.
        /// </summary>
        public static readonly Guid WebApplicationClassId = new Guid("1a6f66d6-1128-4c79-ad96-a7a0589f2d58");  

        /// <summary>
        /// Gets whether or not a feature instance represents a windows service.
        /// </summary>
        /// <param name="featureInstance">The feature instance to report from</param>
        /// <returns>true if it is a windows service</returns>
        public static bool IsWindowsService(this IFeatureInstance featureInstance)
        {
            // The flag must equal "True", ignoring case; a missing key or any other value means
            // not a service.
            return featureInstance.ReadOnlyData != null
                && featureInstance.ReadOnlyData.ContainsKey("IsService")
                && featureInstance.ReadOnlyData["IsService"].Equals(bool.TrueString, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Gets the name of the windows service that the feature instance installed, this is usually only present if
        /// <see cref="IsWindowsService"/> returns true.
        /// </summary>
        /// <param name="featureInstance">The feature instance to report from</param>
        /// <returns>The name of the windows service this instance represents</returns>
        public static string WindowsServiceName(this IFeatureInstance featureInstance)
        {
            // The name is returned only for instances flagged as services, even if a
            // WindowsServiceName entry exists.
            if(!featureInstance.IsWindowsService() || !featureInstance.ReadOnlyData.ContainsKey("WindowsServiceName"))
            {
                return null;
            }
            return featureInstance.ReadOnlyData["WindowsServiceName"];
        }

        /// <summary>
        /// Gets whether or not a feature instance represents a web application
        /// </summary>
        /// <param name="instance">The instance to check</param>
        /// <returns>true if the instance is a web application, otherwise false</returns>
        public static bool IsWebApplication(this IFeatureInstance instance)
        {
            // Web applications are recognised only by their class id, not by any instance data.
            return instance.ClassType == WebApplicationClassId;
        }
        
        /// <summary>
        /// Retrieves the collection of direct child instances for the specified instance.
        /// </summary>
        /// <param name="parentInstance">The parent instance.</param>
        /// <returns>A collection of child instance that exist for this instance (may be zero)</returns>
        public static ReadOnlyCollection<IFeatureInstance> GetChildInstances(this IFeatureInstance parentInstance)
        {
            // The result is a snapshot of the controller's instances at call time; later
            // deployments are not reflected.
            return new ReadOnlyCollection<IFeatureInstance>(
                parentInstance.FrameworkController.FeatureInstances.Where(
                    instance => instance.ParentInstance == parentInstance.Id).ToList());
        }
        
        /// <summary>
        /// Gets the directly parent of an instance
        /// </summary>
        /// <param name="instance">The instance that we want the parent for</param>
        /// <returns>An instance of <see cref="IFeatureInstance"/>, or null if there is no parent instance</returns>
        public static IFeatureInstance GetParent(this IFeatureInstance instance)
        {
            // FirstOrDefault gives null when the parent id is set but no such instance is
            // registered.
            return instance.ParentInstance == Guid.Empty 
                ? null 
                : instance.FrameworkController.FeatureInstances.FirstOrDefault(
                    i => i.Id == instance.ParentInstance);
        }

        /// <summary>
        /// Gets the root instance of an instance
        /// </summary>
        /// <param name="instance">The instance that we want the root for</param>
        /// <returns>An instance of <see cref="IFeatureInstance"/>, or null if there is no root instance</returns>
        public static IFeatureInstance GetRoot(this IFeatureInstance instance)
        {
            // RootInstance is never empty, since it returns this instance's Id at the top; the
            // root lookup walks the parents through the controller first.
            return instance.RootInstance == Guid.Empty 
                ? null 
                : instance.FrameworkController.FeatureInstances.FirstOrDefault(
                    i => i.Id == instance.RootInstance);
        }
    }
}
