using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Package;
using Obrotro.Velbelia.XenApp.Interfaces;

namespace Obrotro.Velbelia.Registration
{
    /// <summary>
    /// Responsible for registering packages with Obrotro Roles.
    /// </summary>
    [ExtensionInfo(ExtensionType.Common)]
    public class RegistrationExtension : VelbeliaExtension, IRegistrar
    {
        /// <summary>
        /// The root of the Obrotro Roles key in the Windows Registry.
        /// </summary>
        private const string Root = @"HKEY_LOCAL_MACHINE\Software\Obrotro\Roles";

        /// <summary>
        /// The registry value name for the DVD location of Obrotro products (e.g. \Setup.exe).
        /// </summary>
        private const string DvdLocationValue = "SourceLocation";

        /// <summary>
        /// The RegistrationWriter is responsible for actually interacting with the Windows Registry.
        /// </summary>
        private RegistrationWriter _writer = new RegistrationWriter();

        /// <summary>
        /// The IPackageProvider extension.
        /// </summary>
        private IPackageProvider _packageExt;

        /// <summary>
        /// The IRegistry service.
        /// </summary>
        private IRegistry _registry;

        /// <summary>
        /// Initializes the extension.
        /// </summary>
        public override void Initialize()
        {
            ServiceLocator.RegisterService<IRegistrar>(this);
        }

        /// <summary>
        /// Listens for the velbelia_shutdown, register_package and unregister_package events.
        /// </summary>
        /// <param name="eventName">The name of the event (e.g. velbelia_shutdown).</param>
        /// <param name="eventArgs">The arguments of the event (e.g. Package instance for register_package).</param>
        public override void HandleEvent(string eventName, Dictionary<string, object> eventArgs)
        {
            // Shutdown, error and cancel all lead to the same work, and it runs only when the
            // Roles key already exists, so this code never creates the key for a product that did
            // not write it.
            switch (eventName)
            {
                case "velbelia_shutdown":
                case "velbelia_error":
                case "user_canceled":
                    if (Registry.KeyExists(Root))
                    {
                        RegisterInstalledRoles();
                    }
                    break;
                case "register_package":
                case "unregister_package":
                    string id;
                    IPackage package;

                    // Both the argument and the package lookup must succeed. The event is then
                    // routed by name, and one warning covers a missing, mistyped or unknown ID.
                    if (GetEventArgument<string>(eventArgs, "PackageId", out id) && GetPackageById(id, out package))
                    {
                        if (eventName == "register_package")
                        {
                            Register(package);
                        }
                        else
                        {
                            Unregister(package);
                        }
                    }
                    else
                    {
                        WriteLog(LogCategory.Warn, "Skipping {0} event. Required arguments are missing or invalid.", eventName);
                    }
                    break;
                // This event carries the package object itself under "Item", not an ID, so no
                // provider lookup is needed. If the argument is missing or has the wrong type, the
                // event is dropped without a log entry here.
                case "package_uninstalled":
                    IPackage item;

                    if (GetEventArgument<IPackage>(eventArgs, "Item", out item))
                    {
                        Unregister(item);
                    }
                    break;
            }
        }

        /// <summary>
        /// Gets the event argument from the name-object map.
        /// </summary>
        /// <typeparam name="T">The expected argument type.</typeparam>
        /// <param name="args">The collection of event arguments from which to obtain a value.</param>
        /// <param name="name">The name of the argument from which to obtain a value.</param>
        /// <param name="value">The value of the argument.</param>
        /// <returns>True if the argument was successfully obtained; otherwise false.</returns>
        private static bool GetEventArgument<T>(Dictionary<string, object> args, string name, out T value)
        {
            // The out value is set before any return, so callers always receive default(T) on
            // failure.
            value = default(T);
            
            if (args.ContainsKey(name) == false)
            {
                return false;
            }

            try
            {
                // A direct cast is used, so a stored value of the wrong type raises
                // InvalidCastException, which is caught below. A stored null passes when T is a
                // reference type, and the method still returns true.
                value = (T)args[name];

                return true;
            }
            catch (InvalidCastException)
            {
                WriteLog(LogCategory.Warn, "Failed to extract event argument '{0}' because it is the wrong type.", name);
            }

            return false;
        }

        /// <summary>
        /// Gets a package by its unique ID, if one exists.
        /// </summary>
        /// <param name="packageId">The unique ID of the package.</param>
        /// <param name="package">The package whose ID matches the given ID; otherwise null.</param>
        /// <returns>True if a package was successfully found; otherwise false.</returns>
        private bool GetPackageById(string packageId, out IPackage package)
        {
            package = null;

            // A missing provider is reported as "not found", so callers log the generic warning.
            if (PackageProvider != null)
            {
                package = PackageProvider.GetPackagesWhere(x => x.Id.Equals(packageId, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

                return package != null;
            }

            return false;
        }

        /// <summary>
        /// Registers the given package by writing the registration data to the correct place in the Windows Registry.
        /// </summary>
        /// <param name="package">The package to be registered.</param>
        private void Register(IPackage package)
        {
            // A package that sits under several registrable parents yields one path per parent
            // chain. The same data is therefore written under each of them.
            IEnumerable<string> paths = GetRegistrationPaths(package);
            string path = string.Empty;

            foreach (var relativePath in paths)
            {
                path = string.Concat(Root, @"\", relativePath);

                WriteLog(LogCategory.Info, "Registering component {0}.", package.Id);
                WritePackageData(path, package.ToDictionary());
            }
        }

        /// <summary>
        /// Unregisters the given package by removing the registration data from the Windows Registry.
        /// </summary>
        /// <param name="package">The package to be unregistered.</param>
        private void Unregister(IPackage package)
        {
            // Removal mirrors Register, so it depends on the same parent groups and IsRegistered
            // settings as when the package was written. If they have changed, the key that gets
            // removed may not be the one that was written.
            IEnumerable<string> paths = GetRegistrationPaths(package);
            string path = string.Empty;

            foreach (var relativePath in paths)
            {
                path = string.Concat(Root, @"\", relativePath);

                WriteLog(LogCategory.Info, "Unregistering component {0}.", package.Id);
                RemovePackageData(path);
            }
        }

        /// <summary>
        /// Gets the registration path for the given package.
        /// </summary>
        /// <param name="package">The package whose registration path is required.</param>
        /// <returns>The path to the given package in the Windows Registry (e.g. \Obrotro\Roles\MyRole).</returns>
        private IEnumerable<string> GetRegistrationPaths(IPackage package)
        {
            // This flag records whether at least one parent was registrable. Only then is the bare
            // ID left out, so a nested package is never also written at the top level.
            bool hasRegistrableParent = false;

            foreach (var parent in GetParents(package))
            {
                if (CanRegister(parent) == false)
                {
                    continue;
                }

                hasRegistrableParent = true;

                // The recursion climbs through parents. For role R, group G and package P, this
                // yields "R\G\P". A parent that is not registrable is skipped, so P is attached to
                // the nearest registrable ancestors instead.
                foreach (var parentPath in GetRegistrationPaths(parent))
                {
                    yield return parentPath + @"\" + package.Id;
                }
            }

            // A package with no registrable parent is registered directly under Root using its own
            // ID.
            if (hasRegistrableParent == false)
            {
                yield return package.Id;
            }
        }

        /// <summary>
        /// Gets the parent packages of the current package.
        /// </summary>
        /// <param name="package">The package whose parent is required.</param>
        /// <returns>The parent packages of the current package.</returns>
        private IEnumerable<IPackage> GetParents(IPackage package)
        {
            // This scans every package for groups whose SubPackages contain this one. The provider
            // is not null-checked here, so callers must have found it available.
            return PackageProvider.GetPackagesWhere(x =>
            {
                IPackageGroup group = x as IPackageGroup;

                return (group != null && group.SubPackages.Contains(package));
            });
        }

        /// <summary>
        /// Whether to register the given package or not.
        /// </summary>
        /// <param name="package">The package to be examined.</param>
        /// <returns>True if the package should be registered; otherwise false.</returns>
        private bool CanRegister(IPackage package)
        {
            // Role groups, editions and prerequisites never get a key of their own, and their
            // children are lifted past them.
            if ((package is IRoleGroup) || (package is IEdition) || (package is IPrerequisite))
            {
                return false;
            }

            // The ID is placed directly inside the XPath literal, so an ID that contains an
            // apostrophe makes the expression invalid.
            string xpath = "//*[@Id='" + package.Id + "']";
            XmlNode node = Engine.Configuration.SelectSingleNode(xpath);

            // A package that is absent from the configuration is treated as not registrable.
            if (node == null)
            {
                return false;
            }

            XPathNavigator nav = node.CreateNavigator();

            // When the IsRegistered attribute is absent, registration is the default. When it is
            // present, it must parse as an XML boolean, or ValueAsBoolean throws.
            if (nav.MoveToAttribute("IsRegistered", string.Empty) == false)
            {
                return true;
            }

            return nav.ValueAsBoolean;
        }

        /// <summary>
        /// Registers already installed roles with the Windows Registry (if they haven't already been registered).
        /// </summary>
        /// <remarks>
        /// This is in response to the XenApp installer installing the Application Publishing agent BEFORE 
        /// writing the product key with the SourceLocation registry value. It would be much better for
        /// Installer to be responsible for the whole discovery and registration process, but that would
        /// be really hard as it gets involved deep within the XenApp deck-building logic.
        /// </remarks>
        private void RegisterInstalledRoles()
        {
            if (PackageProvider == null)
            {
                WriteLog(LogCategory.Warn, "No PackageProvider is available. Skipping registration of all packages.");
                return;
            }

            // Only roles are used as starting points. Their sub-packages are reached through
            // RegisterInstalledComponent, whose paths follow the group tree directly and ignore
            // CanRegister.
            foreach (IRole role in PackageProvider.GetPackagesWhere(x => x is IRole))
            {
                RegisterInstalledComponent(Root, role);
            }
        }

        /// <summary>
        /// Registers the given package if it has already been installed.
        /// </summary>
        /// <param name="root">The root path at which the package is registered already (if at all).</param>
        /// <param name="package">The package to be registered if it has been installed already.</param>
        private void RegisterInstalledComponent(string root, IPackage package)
        {
            string path = root + @"\" + package.Id;

            // Only the installed state is written. A package in any other state is skipped, and so
            // are all of its sub-packages.
            if (package.InstallState == PackageState.Installed)
            {
                WriteLog(LogCategory.Info, "Registering component {0} at '{1}'.", package.Id, path);
                WritePackageData(path, package.ToDictionary());

                IPackageGroup group = package as IPackageGroup;

                if (group != null)
                {
                    foreach (IPackage subPackage in group.SubPackages)
                    {
                        RegisterInstalledComponent(path, subPackage);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the data to the Windows Registry.
        /// </summary>
        /// <param name="path">The path within the Obrotro\Roles registry key at which the data should be written.</param>
        /// <param name="data">The registration data which should be written to the registry.</param>
        private void WritePackageData(string path, Dictionary<string, string> data)
        {
            // Only security and access failures are logged and swallowed. Any other exception
            // still reaches the event handler.
            try
            {
                _writer.WriteData(path, data);
            }
            catch (System.Security.SecurityException)
            {
                WriteLog(LogCategory.Error, "Failed to register component at '{0}' due to a security exception.", path);
            }
            catch (System.UnauthorizedAccessException)
            {
                WriteLog(LogCategory.Error, "Failed to register component at '{0}': access was denied.", path);
            }
        }

        /// <summary>
        /// Removes the data from the Windows Registry.
        /// </summary>
        /// <param name="path">The path within the Obrotro\Roles registry key at which the data should be removed.</param>
        private void RemovePackageData(string path)
        {
            try
            {
                _writer.RemoveData(path);
            }
            catch (System.Security.SecurityException)
            {
                WriteLog(LogCategory.Error, "Failed to unregister component at '{0}' due to a security exception.", path);
            }
            catch (System.UnauthorizedAccessException)
            {
                WriteLog(LogCategory.Error, "Failed to unregister component at '{0}': access was denied.", path);
            }
        }

        /// <summary>
        /// Gets registration data for the given package.
        /// </summary>
        /// <param name="packageId">The unique ID of the package whose registration data is required.</param>
        /// <returns>The registration data of the given package.</returns>
        public Dictionary<string, string> GetPackageData(string packageId)
        {
            if (PackageProvider != null)
            {
                IEnumerable<IPackage> packages = PackageProvider.GetPackagesWhere(p => p.Id.Equals(packageId, StringComparison.InvariantCultureIgnoreCase));

                foreach (IPackage package in packages)
                {
                    foreach (var relativePath in GetRegistrationPaths(package))
                    {
                        // This repeats the value of Root as a literal, so both must be changed
                        // together.
                        string path = @"HKEY_LOCAL_MACHINE\Software\Obrotro\Roles\" + relativePath;

                        WriteLog(LogCategory.Verbose, "Getting package data for {0} at {1}.", package.Id, path);

                        // Only the first path of the first matching package is read. A package
                        // registered under several parents returns the data from one of them only.
                        return _writer.GetData(path);
                    }
                }
            }

            // An empty dictionary is returned when there is no provider, no matching package, or
            // no registration path.
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Writes a log message using the VelbeliaLog class.
        /// </summary>
        /// <param name="category">The category of the message.</param>
        /// <param name="message">The message to be written.</param>
        /// <param name="args">Optional parameters of the message.</param>
        private static void WriteLog(LogCategory category, string message, params object[] args)
        {
            // The prefix tags every line from this extension in the shared log.
            VelbeliaLog.Instance.Write(category, "[Registration] " + message, args);
        }

        /// <summary>
        /// Gets the PackageProvider service.
        /// </summary>
        private IPackageProvider PackageProvider
        {
            get
            {
                // The provider is looked up once it is first needed. A null result is not cached,
                // so the lookup is retried on each access until it succeeds.
                if (_packageExt == null)
                {
                    _packageExt = ServiceLocator.GetService<IPackageProvider>();
                }

                return _packageExt;
            }
        }

        /// <summary>
        /// Gets the Registry.
        /// </summary>
        private IRegistry Registry
        {
            get
            {
                if(_registry == null)
                {
                    _registry = ServiceLocator.GetService<IRegistry>();
                }

                return _registry;
            }
        }
    }
}
