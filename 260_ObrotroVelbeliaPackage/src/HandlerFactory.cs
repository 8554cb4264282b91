/*
 * Maps each package object to the handler that will install or skip it. The constructor registers
 * one creator per package type, and types are matched by assignability, so implementers and
 * subclasses of a registered type resolve to its entry. Basic packages are further split by PType
 * into exe, MSI or test handlers. A package with no matching entry, or a basic package of another
 * PType, raises ArgumentException.
 */
using System;
using System.Collections.Generic;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    public class HandlerFactory : IHandlerFactory
    {
        /// <summary>
        /// Keys are tested with IsAssignableFrom rather than looked up directly, so the runtime
        /// type of a package only needs to implement or derive from a key.
        /// </summary>
        private Dictionary<Type, Func<IPackage, IPackageHandler>> _mapping =
            new Dictionary<Type, Func<IPackage, IPackageHandler>>();
        
        public HandlerFactory(IPackageProvider provider)
        {
            // DeployablePrerequisite implements IBasicPackage, so it lands here, and the PType it
            // forwards from its wrapped package selects the handler.
            _mapping.Add(typeof(IBasicPackage), p => CreateBasicHandler((IBasicPackage)p));
            // The group handler receives this factory along with the group.
            _mapping.Add(typeof(IPackageGroup), p => new PackageGroupHandler((IPackageGroup)p, this));
            // The role handler also receives the package provider that was passed to this
            // constructor.
            _mapping.Add(typeof(RolePrerequisite), 
                p => new RolePrerequisiteHandler((RolePrerequisite)p, provider));
            _mapping.Add(typeof(InfoPrerequisite),
                p => new InfoPrerequisiteHandler((InfoPrerequisite)p));
        }
        #region IHandlerFactory Members

        /// <summary>
        /// Two failure points throw the same ArgumentException: no registered key fits the runtime
        /// type, or the creator returned null, as CreateBasicHandler does for an unhandled PType.
        /// </summary>
        public IPackageHandler CreateHandler(IPackage pk)
        {
            Type type = pk.GetType();
            Func<IPackage, IPackageHandler> creator = GetCreator(type);
            if (creator == null)
            {
                ThrowUnknownType(pk);
            }

            IPackageHandler handler = creator(pk);
            if (handler == null)
            {
                ThrowUnknownType(pk);
            }

            return handler;
        }
        #endregion

        private Func<IPackage, IPackageHandler> GetCreator(Type type)
        {
            foreach (var pair in _mapping)
            {
                Type iface = pair.Key;
                // For example, with a DeployablePrerequisite,
                // typeof(IBasicPackage).IsAssignableFrom(type) is true, so the basic-package
                // creator is returned.
                if (iface.IsAssignableFrom(type))
                {
                    return pair.Value;
                }
            }
            return null;
        }

        private static IPackageHandler CreateBasicHandler(IBasicPackage basicPk)
        {
            switch (basicPk.PType)
            {
                case PackageType.Exe:
                    return new ExePackageHandler(basicPk);
                case PackageType.Msi:
                    return new MsiPackageHandler(basicPk);
                case PackageType.Test:
                    return new TestPackageHandler(basicPk);
                default:
                    // A null result here makes CreateHandler throw ArgumentException.
                    return null;
            }
        }

        private static void ThrowUnknownType(IPackage pk)
        {
            throw new ArgumentException("Don't know how to handle a package of type " + pk.GetType().Name);
        }
    }
}
