/*
 * Runs code library install and uninstall actions through a MarshalledProxy that lives in a
 * temporary app domain when the runtime supports one, and in the current domain otherwise. The
 * constructor creates the domain and then the proxy inside it, and callers invoke the proxy's
 * methods across the domain boundary. Dispose unloads the domain, releasing what was loaded there;
 * when no domain was created, Dispose does nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Policy;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.Framework.Feature
{
    /// <summary>
    /// Owns one temporary app domain in which a feature's code libraries are installed or
    /// uninstalled, so the assemblies loaded for it are unloaded with the domain on Dispose.
    /// </summary>
    internal class MethodProxy : IDisposable
    {
        internal MethodProxy([Localizable(false)] string appDomainName)
        {
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            string currentAssemblyLocation = currentAssembly.Location;
            try
            {
                // Basing the new domain in this assembly's folder, with an empty configuration
                // file setting, lets it resolve this assembly from disk; a GAC assembly, or one
                // without a location, gets a domain with default setup.
                ApplicationDomain = !currentAssembly.GlobalAssemblyCache && !string.IsNullOrEmpty(currentAssemblyLocation)
                    ? AppDomain.CreateDomain(appDomainName, new Evidence(AppDomain.CurrentDomain.Evidence),
                        new AppDomainSetup { ApplicationBase = new FileInfo(currentAssemblyLocation).DirectoryName, ConfigurationFile = string.Empty })
                    : AppDomain.CreateDomain(appDomainName);
            }
            catch (PlatformNotSupportedException)
            {
                // A runtime without app domains (PowerShell 7) runs the proxy in this domain.
                Trace.WriteLine("[MethodProxy] No app domains on this runtime; " + appDomainName + " runs in the current one");
                // Only Proxy is set and ApplicationDomain stays null, so Dispose skips the unload.
                Proxy = new MarshalledProxy();
                return;
            }
            // Only a handle to the proxy reaches this domain; calls through it run in the new
            // domain, where the assemblies get loaded.
            Proxy = (MarshalledProxy)ApplicationDomain.CreateInstanceAndUnwrap(currentAssembly.FullName, typeof(MarshalledProxy).FullName);
        }

        private AppDomain ApplicationDomain { get; set; }

        internal MarshalledProxy Proxy { get; private set; }

        public void Dispose()
        {
            if (ApplicationDomain != null)
            {
                AppDomain.Unload(ApplicationDomain);
                // Clearing the field makes a second Dispose do nothing.
                ApplicationDomain = null;
            }
        }

        /// <summary>
        /// Lives in the temporary domain; each method takes the files of one manifest list, which is
        /// null when the manifest has no such list.
        /// </summary>
        internal class MarshalledProxy : MarshalByRefObject
        {
            public void AddAssemblyGACReference(List<string> files)
            {
                ForEach(files, CodeLibraryUtilities.AddAssemblyToCache);
            }

            public void InstallAssembly(List<string> files)
            {
                ForEach(files, CodeLibraryUtilities.InstallAssembly);
            }

            public void RegisterAssembly(List<string> files)
            {
                ForEach(files, CodeLibraryUtilities.RegisterAssembly);
            }

            public void UninstallAssembly(List<string> files)
            {
                ForEach(files, CodeLibraryUtilities.UninstallAssembly);
            }

            public void UnregisterAssembly(List<string> files)
            {
                ForEach(files, CodeLibraryUtilities.UnregisterAssembly);
            }

            public void DeleteAssemblyAndGACReference(List<string> files)
            {
                ForEach(files, CodeLibraryUtilities.RemoveAssemblyFromCache);
            }

            private static void ForEach(List<string> files, Action<string> action)
            {
                if (files == null)
                {
                    return;
                }

                foreach (string file in files)
                {
                    // Each file is traced with the action's method name before the action runs, so
                    // a failure is logged right after the file that caused it; an exception from
                    // the action leaves the remaining files undone.
                    Trace.WriteLine("[MethodProxy] " + action.Method.Name + " " + file);
                    action(file);
                }
            }
        }
    }
}
