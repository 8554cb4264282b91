// --------------------------------------------------------------------------------------------------------------------
// <summary>
//   Provides functionality to uninstall feature classes and verify system state before uninstallation. Delegates to the
//   core services.
// </summary>
// --------------------------------------------------------------------------------------------------------------------

namespace Obrotro.DeliveryServices.Framework.Uninstall
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Policy;

    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.Framework.Properties;

    /// <summary>
    /// Provides functionality to uninstall feature classes and verify system state before uninstallation. Delegates to the core services.
    /// </summary>
    public static class UninstallHelper
    {
        #region Public Methods

        /// <summary>
        /// Count the installed feature instances.
        /// </summary>
        /// <exception cref="Exception" />
        /// <returns>The number of instances still installed.</returns>
        public static int CountFeatureInstances()
        {
            // The string only names the temporary app domain. Every public method here builds a
            // new domain for one call and unloads it when the using block ends.
            using (var proxy = new MethodProxy("CountFeatureInstances"))
            {
                string error;
                // Exceptions in the child domain come back as a string through the out parameter,
                // so the exception type does not need to cross the domain boundary. Any non-null
                // string is thrown again here as a plain Exception.
                var result = proxy.Proxy.CountFeatureInstances(out error);
                if (error != null)
                {
                    throw new Exception(error);
                }

                return result;
            }
        }

        /// <summary>
        /// Counts the feature instances of class.
        /// </summary>
        /// <param name="classId">
        /// The class id.
        /// </param>
        /// <exception cref="Exception" />
        /// <returns>
        /// The number of instances of a particular class still installed.
        /// </returns>
        public static int CountFeatureInstancesOfClass(Guid classId)
        {
            using (var proxy = new MethodProxy("CountFeatureInstancesOfClass"))
            {
                string error;
                var result = proxy.Proxy.CountFeatureInstancesOfClass(classId, out error);
                if (error != null)
                {
                    throw new Exception(error);
                }

                return result;
            }
        }

        /// <summary>
        /// Determine whether there are installed web application instances.
        /// </summary>
        /// <exception cref="Exception" />
        /// <returns>The number of web application instances still installed.</returns>
        public static int WebFeatureInstancesCount()
        {
            // The domain name is the same as WindowsServicesInstances. It is only a label for the
            // domain and does not decide which method runs.
            using (var proxy = new MethodProxy("WindowsServicesInstances"))
            {
                string error;
                var result = proxy.Proxy.WebFeatureInstancesCount(out error);
                if (error != null)
                {
                    throw new Exception(error);
                }

                return result;
            }
        }

        /// <summary>
        /// Obtains the windows services names from the installed features.
        /// </summary>
        /// <exception cref="Exception" />
        /// <returns>List of windows services installed.</returns>
        public static List<string> WindowsServicesInstances()
        {
            using (var proxy = new MethodProxy("WindowsServicesInstances"))
            {
                string error;
                var result = proxy.Proxy.WindowsServicesInstances(out error);
                if (error != null)
                {
                    throw new Exception(error);
                }

                return result;
            }
        }

        /// <summary>
        /// Count the installed feature classes.
        /// </summary>
        /// <exception cref="Exception" />
        /// <returns>The number of classes still installed.</returns>
        public static int CountFeatureClasses()
        {
            using (var proxy = new MethodProxy("CountFeatureClasses"))
            {
                string error;
                var result = proxy.Proxy.CountFeatureClasses(out error);
                if (error != null)
                {
                    throw new Exception(error);
                }

                return result;
            }
        }
        
        /// <summary>
        /// Uninstall all feature instances installed in the system.
        /// </summary>
        /// <exception cref="Exception" />
        public static void UninstallFeatureInstances()
        {
            using (var proxy = new MethodProxy("UninstallFeatureInstances"))
            {
                string error;
                // A partial failure still throws. The message may join several per-instance
                // errors, and some instances may already have been deleted.
                proxy.Proxy.UninstallFeatureInstances(out error);
                if (error != null)
                {
                    throw new Exception(error);
                }
            }
        }

        /// <summary>
        /// Uninstall all feature classes.
        /// </summary>
        /// <exception cref="Exception" />
        public static void UninstallFeatureClasses()
        {
            using (var proxy = new MethodProxy("UninstallFeatureClasses"))
            {
                string error;
                proxy.Proxy.UninstallFeatureClasses(out error);
                if (error != null)
                {
                    throw new Exception(error);
                }
            }
        }

        /// <summary>
        /// Uninstalls specific feature class.
        /// </summary>
        /// <param name="classId">
        /// The class id to uninstall.
        /// </param>
        /// <exception cref="Exception" />
        public static void UninstallFeatureClass(Guid classId)
        {
            using (var proxy = new MethodProxy("UninstallFeatureClass"))
            {
                string error;
                proxy.Proxy.UninstallFeatureClass(classId, out error);
                if (error != null)
                {
                    throw new Exception(error);
                }
            }
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Count the installed feature instances.
        /// </summary>
        /// <param name="error">Returns non-null error string if there was an exception.</param>
        /// <returns>The number of instances still installed.</returns>
        private static int CountFeatureInstancesInternal(out string error)
        {
            // Whenever no exception occurs, error stays null. The public wrappers treat any
            // non-null error as failure, so the -1 return below is never seen by callers.
            error = null;
            try
            {
                var registry = DSRegistry.GetRegistry();
                var frameworkController = registry.FrameworkController;
                return frameworkController.FeatureInstances.Count;
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
                return -1;
            }
        }

        /// <summary>
        /// Counts the feature instances of class internal.
        /// </summary>
        /// <param name="classId">
        /// The class id.
        /// </param>
        /// <param name="error">
        /// The error.
        /// </param>
        /// <returns>
        /// The number of instances of a particular class still installed.
        /// </returns>
        private static int CountFeatureInstancesOfClassInternal(Guid classId, out string error)
        {
            error = null;
            try
            {
                var registry = DSRegistry.GetRegistry();
                var frameworkController = registry.FrameworkController;

                // This is the LINQ Count with a predicate. It walks every instance and checks it
                // against the class id.
                return frameworkController.FeatureInstances.Count(InstancesOfClass(classId));
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
                return -1;
            }
        }

        /// <summary>
        /// The instances of class.
        /// </summary>
        /// <param name="classId">
        /// The class id.
        /// </param>
        /// <returns>
        /// returns whether the instance matches specified class
        /// </returns>
        private static Func<IFeatureInstance, bool> InstancesOfClass(Guid classId)
        {
            // An instance matches when the Type of its feature class equals classId.
            return f => f.FeatureClass.Type.Equals(classId);
        }

        /// <summary>
        /// Count the installed feature classes.
        /// </summary>
        /// <param name="error">Returns non-null error string if there was an exception.</param>
        /// <returns>The number of classes still installed.</returns>
        private static int CountFeatureClassesInternal(out string error)
        {
            error = null;
            try
            {
                var registry = DSRegistry.GetRegistry();
                var frameworkController = registry.FrameworkController;
                return frameworkController.FeatureClasses.Count;
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
                return -1;
            }
        }

        /// <summary>
        /// Determine whether there are installed web application instances.
        /// </summary>
        /// <param name="error">Returns non-null error string if there was an exception.</param>
        /// <returns>The number of web application instances still installed.</returns>
        private static int WebFeatureInstancesCountInternal(out string error)
        {
            error = null;
            try
            {
                var registry = DSRegistry.GetRegistry();
                var frameworkController = registry.FrameworkController;
                return frameworkController.GetWebApplicationInstances().Count;
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
                // This returns 0 on failure, unlike the other counts, which return -1. The wrapper
                // throws whenever error is set, so callers never see this value.
                return 0;
            }
        }

        /// <summary>
        /// Obtains the windows services names from the installed features.
        /// </summary>
        /// <param name="error">
        /// The error.
        /// </param>
        /// <returns>List of windows services installed.</returns>
        private static List<string> WindowsServicesInstancesInternal(out string error)
        {
            error = null;
            try
            {
                var registry = DSRegistry.GetRegistry();
                var frameworkController = registry.FrameworkController;
                // Each service name comes from the instance's ReadOnlyData under
                // "WindowsServiceName". If any instance is missing that key, the whole list fails
                // and error is set.
                return frameworkController.GetWindowsServiceInstances().Select(WindowsServiceNames()).ToList();
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
                // On failure the list is empty, not null, but the wrapper throws whenever error is
                // set.
                return new List<string>();
            }
        }

        /// <summary>
        /// The windows service names.
        /// </summary>
        /// <returns>
        /// Returns windows service names.
        /// </returns>
        private static Func<IFeatureInstance, string> WindowsServiceNames()
        {
            return inst => inst.ReadOnlyData["WindowsServiceName"];
        }

        /// <summary>
        /// Uninstall all feature instances installed in the system.
        /// </summary>
        /// <param name="error">Returns non-null error string if there was an exception.</param>
        private static void UninstallFeatureInstancesInternal(out string error)
        {
            error = null;
            try
            {
                var registry = DSRegistry.GetRegistry();
                var frameworkController = registry.FrameworkController;

                // Only root instances are deleted here. The true argument passed to DeleteInstance
                // is expected to handle the instances under each root.
                var rootInstanceIds = frameworkController.FindRootInstances();
                foreach (var instanceId in rootInstanceIds)
                {
                    // Each root is tried on its own, so one failure does not stop the others from
                    // being deleted. The errors are joined into a single message.
                    try
                    {
                        frameworkController.DeleteInstance(instanceId, true);
                    }
                    catch (Exception ex)
                    {
                        error = AddErrorMessage(error, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                error = AddErrorMessage(error, ex);
            }
        }

        /// <summary>
        /// Uninstall all feature classes.
        /// </summary>
        /// <param name="error">Returns non-null error string if there was an exception.</param>
        public static void UninstallFeatureClassesInternal(out string error)
        {
            error = null;
            try
            {
                var registry = DSRegistry.GetRegistry();
                var frameworkController = registry.FrameworkController;

                // The list is copied into an array because it is walked twice: once to trace the
                // order and once to uninstall.
                var uninstallOrder = frameworkController.BuildFeatureClassUninstallList().ToArray();

                Trace.WriteLine("Class removal order is as follows:");
                foreach (var id in uninstallOrder)
                {
                    var featureClass = frameworkController.GetClass(id);
                    Trace.WriteLine(string.Format("{0} ({1})", featureClass.Name, id));
                }

                Trace.WriteLine("Class removal order ends.");

                // Classes are uninstalled in the order the controller returned. The first failure
                // stops the loop, and classes later in the list stay installed.
                foreach (var classId in uninstallOrder)
                {
                    frameworkController.UninstallFeatureClass(classId);   
                }
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
            }
        }

        /// <summary>
        /// Uninstalls specific feature class.
        /// </summary>
        /// <param name="classId">
        /// The class id to uninstall.
        /// </param>
        /// <param name="error">
        /// Returns non-null error string if there was an exception.
        /// </param>
        public static void UninstallFeatureClassInternal(Guid classId, out string error)
        {
            error = null;
            try
            {
                Trace.WriteLine(string.Format("Attempting to unistall class: {0}", classId));
                var registry = DSRegistry.GetRegistry();
                var frameworkController = registry.FrameworkController;

                frameworkController.UninstallFeatureClass(classId);
            }
            catch (Exception ex)
            {
                error = MakeErrorDescription(ex);
            }
        }
        #endregion

        /// <summary>
        /// Adds the new message to the existing error message.
        /// </summary>
        /// <param name="error">
        /// The error.
        /// </param>
        /// <param name="ex">
        /// The ex.
        /// </param>
        /// <returns>
        /// returns the messages formated
        /// </returns>
        [Localizable(false)]
        private static string AddErrorMessage(string error, Exception ex)
        {
            // A line break is added only when there is already an error, so one error has no
            // leading blank line. Two errors become "A\r\nB".
            return (error == null ? string.Empty : error + "\r\n") + MakeErrorDescription(ex);
        }

        /// <summary>
        /// Makes the error description.
        /// </summary>
        /// <param name="ex">
        /// The ex.
        /// </param>
        /// <returns>
        /// returns the exception combined message
        /// </returns>
        private static string MakeErrorDescription(Exception ex)
        {
            // If the message is empty, the full ToString is used instead, so the text always says
            // something beyond the type name.
            return string.Format(Resources.ExceptionDescriptionFormat, ex.GetType().AssemblyQualifiedName, string.IsNullOrEmpty(ex.Message) ? ex.ToString() : ex.Message, ex.StackTrace);
        }

        /// <summary>
        /// Provides a definition of the interface class between the consumer and the delegated core services.
        /// </summary>
        private class MarshalledProxy : MarshalByRefObject
        {
            /// <summary>
            /// This object lives in the child domain. Every call goes through remoting, so
            /// arguments and results must be serializable or be MarshalByRefObject.
            /// </summary>
            public int CountFeatureInstances(out string error)
            {
                return CountFeatureInstancesInternal(out error);
            }

            public int CountFeatureInstancesOfClass(Guid classId, out string error)
            {
                return CountFeatureInstancesOfClassInternal(classId, out error);
            }

            public List<string> WindowsServicesInstances(out string error)
            {
                return WindowsServicesInstancesInternal(out error);
            }

            public int WebFeatureInstancesCount(out string error)
            {
                return WebFeatureInstancesCountInternal(out error);
            }

            public int CountFeatureClasses(out string error)
            {
                return CountFeatureClassesInternal(out error);
            }

            public void UninstallFeatureInstances(out string errorMessage)
            {
                UninstallFeatureInstancesInternal(out errorMessage);
            }

            public void UninstallFeatureClasses(out string errorMessage)
            {
                UninstallFeatureClassesInternal(out errorMessage);
            }

            public void UninstallFeatureClass(Guid classId, out string errorMessage)
            {
                UninstallFeatureClassInternal(classId, out errorMessage);
            }
        }

        /// <summary>
        /// Owns one temporary app domain and the proxy created in it. Dispose unloads the domain,
        /// and any later call through Proxy fails.
        /// </summary>
        private class MethodProxy : IDisposable
        {
            private AppDomain ApplicationDomain
            {
                get;
                set;
            }

            internal MarshalledProxy Proxy
            {
                get;
                private set;
            }

            internal MethodProxy([Localizable(false)] string appDomainName)
            {
                Assembly currentAssembly = Assembly.GetExecutingAssembly();

                string currentAssemblyLocation = currentAssembly.Location;
                // A custom base directory and evidence are used only when the assembly comes from
                // disk and not from the GAC. Otherwise the child domain gets default settings.
                AppDomain newAppDomain = (currentAssembly.GlobalAssemblyCache == true
                    || string.IsNullOrEmpty(currentAssemblyLocation)) == false ?

                    AppDomain.CreateDomain(appDomainName, new Evidence(AppDomain.CurrentDomain.Evidence), new AppDomainSetup { ApplicationBase = new FileInfo(currentAssemblyLocation).DirectoryName, ConfigurationFile = string.Empty })
                    :
                    AppDomain.CreateDomain(appDomainName);

                // This handler only writes a trace line and does not stop the process from ending
                // on an unhandled exception.
                newAppDomain.UnhandledException += AppDomainUnhandledException;

                this.ApplicationDomain = newAppDomain;
                // Both domains must be able to load the assembly by its full name. The type is
                // private, so it is looked up by its full name and not referenced directly.
                this.Proxy = (MarshalledProxy)newAppDomain.CreateInstanceAndUnwrap(Assembly.GetExecutingAssembly().FullName, typeof(MarshalledProxy).FullName);
            }

            public void Dispose()
            {
                if (this.ApplicationDomain != null)
                {
                    // Unloading the domain releases the assemblies loaded while the controller was
                    // running. Setting the field to null makes a second Dispose do nothing.
                    AppDomain.Unload(this.ApplicationDomain);
                    this.ApplicationDomain = null;
                }
            }

            private static void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
            {
                Trace.WriteLine("An app domain threw an exception: " + e);
            }
        }
    }
}
