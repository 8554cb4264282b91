using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.InstallController.Utilities;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;

namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    /// <summary>
    /// Helpers for the installer that remove every configured feature instance and feature class
    /// through the framework's shell commands.
    /// </summary>
    internal static class FeatureUtils
    {
        public const string DatabaseNameKey = "DatabaseName";
        public const string ServerNameKey = "ServerName";
        public const string FolderNameKey = "FolderName";
        public const string ConnectionStringKey = "ConnectionString";
        public const string FrameworkSnapin = "Obrotro.DeliveryServices.Framework.Commands";

        /// <summary>
        /// True only when server, database, folder and connection string are all present and
        /// non-empty; a missing key counts the same as an empty value.
        /// </summary>
        public static bool HasDatabase(Dictionary<string, string> dazzledata)
        {
            var hasdb =
                !String.IsNullOrEmpty(GetDataValue(ServerNameKey, dazzledata)) &&
                !String.IsNullOrEmpty(GetDataValue(DatabaseNameKey, dazzledata)) &&
                !String.IsNullOrEmpty(GetDataValue(FolderNameKey, dazzledata)) &&
                !String.IsNullOrEmpty(GetDataValue(ConnectionStringKey, dazzledata));
            return hasdb;
        }
        
        /// <summary>
        /// Returns null for an absent key instead of throwing, so callers can test presence and
        /// emptiness in one check.
        /// </summary>
        public static string GetDataValue(string key, Dictionary<string, string> data)
        {
            return data.ContainsKey(key) ? data[key] : null;
        }

        /// <summary>
        /// This is meant to order a list of FeatureInstances such that deleting them in
        /// this order will not result in reference errors.  Some instances have dependencies
        /// which must be preserved until dependent instances are removed
        /// </summary>
        /// <param name="featureInstancesToRemove"></param>
        /// <returns></returns>
        public static IEnumerable<IFeatureInstance> SortFeatureInstancesIntoRemovalOrder(
            IEnumerable<IFeatureInstance> featureInstancesToRemove)
        {
            // Each pass of the outer loop moves exactly one instance with no remaining dependents
            // to the output, so the result lists dependents before the instances they rely on.
            var fullSortedList = new List<IFeatureInstance>();
            var remainingClasses = new HashSet<IFeatureInstance>(featureInstancesToRemove.ToArray());
            // If every remaining instance still has a dependent among the others, for example two
            // instances that depend on each other, no instance is removed and this loop never
            // ends.
            while (remainingClasses.Count > 0)
            {
                // The break after one removal is required: removing from the set while enumerating
                // it would otherwise throw, and the query must be rebuilt against the smaller set.
                foreach (var remaining in remainingClasses.Where(remaining => !InstanceHasDependencies(remaining, remainingClasses)))
                {
                    fullSortedList.Add(remaining);
                    remainingClasses.Remove(remaining);
                    break;
                }
            }
            return fullSortedList;
        }

        /// <summary>
        /// An instance has dependencies when any candidate names it as its parent or lists it in
        /// its additional dependencies.
        /// </summary>
        public static bool InstanceHasDependencies(IFeatureInstance featureInstance, IEnumerable<IFeatureInstance> possibleDependentInstances)
        {
            return possibleDependentInstances.Any(HasDependencies(featureInstance));
        }

        private static Func<IFeatureInstance, bool> HasDependencies(IFeatureInstance featureInstance)
        {
            // A null additional dependency list is treated as having no extra dependencies.
            return possibleDependent =>
                   possibleDependent.ParentInstance == featureInstance.Id ||
                   (possibleDependent.AdditionalInstanceDependencies != null &&
                    possibleDependent.AdditionalInstanceDependencies.Any(d => d.DependentId == featureInstance.Id));
        }
        /// <summary>
        /// Call to remove all of the currently configured feature instances on this
        /// machine by executing Remove-DSFeatureInstance for all instances
        /// </summary>
        public static void RemoveConfiguredInstances()
        {
            // The runner comes back with the framework snap-in already loaded, so the command can
            // be resolved.
            var runner = GetCommandRunnerForFramework();
            runner.RunCommand(new PowerShellCommandNoResultBase("Remove-DSFeatureInstance", BuildRemoveAllParams()));
        }

        /// <summary>
        /// Call to remove all of the currently configured feature classes on this machine
        /// by executing Uninstall-DSFeatureClass for all classes
        /// </summary>
        public static void RemoveFeatureClasses()
        {
            var runner = GetCommandRunnerForFramework();
            runner.RunCommand(new PowerShellCommandNoResultBase("Uninstall-DSFeatureClass", BuildRemoveAllParams()));
        }

        /// <summary>
        /// Each call builds a new runner and loads the snap-in into it, so every removal command
        /// runs in its own session.
        /// </summary>
        private static ICommandRunner GetCommandRunnerForFramework()
        {
            var factory =  new CommandRunnerFactory();
            var runner = factory.Create(true);
            runner.RunCommand(new PowerShellCommandNoResultBase("Add-PSSnapin", new Dictionary<string, object>{{"name", FrameworkSnapin}}));
            return runner;
        }

        /// <summary>
        /// Builds the parameters dictionary for both Uninstall-DSFeatureClass and Remove-DSFeatureInstance.  Downgrade operations need
        /// to be uninstall all classes and remove all instances.  The parameters for both of those functions
        /// are the same so this function centralizes that behavior.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<KeyValuePair<string, object>> BuildRemoveAllParams()
        {
            // "All" with a null value is passed as a switch, and Confirm false suppresses the
            // prompt so the command can run unattended during install.
            return new Dictionary<string, object>
            {
                {"All", null},
                {"Confirm", false},
            };
        } 
    }
}
