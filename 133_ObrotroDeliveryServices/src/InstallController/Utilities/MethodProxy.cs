/*
 * Creates a separate application domain with a cross-domain proxy inside it, so that FeatureUtils
 * removes feature instances and classes in that domain rather than in the caller's. When the
 * executing assembly is not in the GAC and has a file location, the new domain's application base
 * is that assembly's folder and its evidence is built from the current domain's evidence.
 * Otherwise the domain is created with default settings. Dispose unloads the domain, and calls
 * through Proxy fail after that.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Policy;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.InstallController.Utilities;

namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    internal class MethodProxy : IDisposable
    {
        internal AppDomain ApplicationDomain { get; set; }
        internal MarshalledProxy Proxy { get; set; }

        internal MethodProxy(string appDomainName)
        {
            AppDomain evaluationAppDomain;
            var executingAssembly = Assembly.GetExecutingAssembly();
            var assemblyLocation = executingAssembly.Location;
            if (!executingAssembly.GlobalAssemblyCache && !string.IsNullOrEmpty(assemblyLocation))
            {
                FileInfo executingAssemblyFileInfo = new FileInfo(assemblyLocation);
                AppDomainSetup setup = new AppDomainSetup()
                {
                    ApplicationBase = executingAssemblyFileInfo.DirectoryName,
                    ConfigurationFile = "",
                };
                var evidence = AppDomain.CurrentDomain.Evidence;
                var packageEvaluationAppDomainEvidence = new Evidence(evidence);
                evaluationAppDomain = AppDomain.CreateDomain(appDomainName, packageEvaluationAppDomainEvidence, setup);
            }
            else
            {
                evaluationAppDomain = AppDomain.CreateDomain(appDomainName);
            }
            evaluationAppDomain.UnhandledException += AppDomainUnhandledException;
            ApplicationDomain = evaluationAppDomain;
            // MarshalledProxy derives from MarshalByRefObject, so the caller holds only a
            // reference to an object living in the new domain, and each call on Proxy runs there.
            Proxy = (MarshalledProxy)evaluationAppDomain.CreateInstanceAndUnwrap(Assembly.GetExecutingAssembly().FullName, typeof(MarshalledProxy).FullName);            
        }

        public void Dispose()
        {
            if (ApplicationDomain != null)
            {
                AppDomain.Unload(ApplicationDomain);
                ApplicationDomain = null;
            }
        }

        static void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }

        internal class MarshalledProxy : MarshalByRefObject
        {
            public void RemoveConfiguredInstances()
            {
                FeatureUtils.RemoveConfiguredInstances();
            }

            public void RemoveFeatureClasses()
            {
                FeatureUtils.RemoveFeatureClasses();
            }
        }
    }
}
