/*
 * A static front for one Unity container, which the application hands in through SetContainer and
 * then uses for registrations and lookups. Every registration is traced to the log before it is
 * passed on. The lifetime-manager overloads cast the manager to ITypeLifetimeManager. Every
 * resolve and build-up method first checks for a container and throws
 * DeliveryServicesAdminException when none is set; the register methods do no such check.
 */
using System;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.Properties;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    public static class IoC
    {
        /// <summary>
        /// Shared by all callers; SetContainer replaces it, and every later call uses the new one.
        /// </summary>
        private static IUnityContainer container;

        public static void SetContainer(IUnityContainer unityContainer)
        {
            // Must run before any register or resolve call; passing null returns the class to its
            // unset state.
            container = unityContainer;
        }

        public static void RegisterType<T>()
        {
            Logger.TraceInfo("[IoC.RegisterType] Type {0}", typeof (T).FullName);
            container.RegisterType<T>();
        }

        public static void RegisterType<T>(LifetimeManager lifetimeManager)
        {
            Logger.TraceInfo("[IoC.RegisterType] Controlled {0}", typeof(T).FullName);
            // The cast throws InvalidCastException if the given manager does not implement
            // ITypeLifetimeManager.
            container.RegisterType<T>((ITypeLifetimeManager)lifetimeManager);
        }

        public static void RegisterType<T>(String name)
        {
            Logger.TraceInfo("[IoC.RegisterType] {0} named {1}", typeof(T).FullName, name);
            container.RegisterType<T>(name);
        }

        public static void RegisterType<T>(String name, LifetimeManager lifetimeManager)
        {
            Logger.TraceInfo("[IoC.RegisterType] Controlled {0} named {1}", typeof(T).FullName, name);
            container.RegisterType<T>(name, (ITypeLifetimeManager)lifetimeManager);
        }

        public static void RegisterType<TFrom, TTo>()
            where TTo : TFrom
        {
            Logger.TraceInfo("[IoC.RegisterType] {0} mapped to {1}", typeof(TFrom).FullName, typeof(TTo).FullName);
            container.RegisterType<TFrom, TTo>();
        }

        public static void RegisterType<TFrom, TTo>(String name)
            where TTo : TFrom
        {
            Logger.TraceInfo("[IoC.RegisterType] {0} mapped to {1} named {2}", typeof(TFrom).FullName, typeof(TTo).FullName, name);
            container.RegisterType<TFrom, TTo>(name);
        }

        public static void RegisterType<TFrom, TTo>(LifetimeManager lifetimeManager)
            where TTo : TFrom
        {
            Logger.TraceInfo("[IoC.RegisterType] Controlled {0} mapped to {1}", typeof(TFrom).FullName, typeof(TTo).FullName);
            container.RegisterType<TFrom, TTo>((ITypeLifetimeManager)lifetimeManager);
        }

        public static void RegisterType<TFrom, TTo>(String name, LifetimeManager lifetimeManager)
            where TTo : TFrom
        {
            Logger.TraceInfo("[IoC.RegisterType] Controlled {0} mapped to {1} named {2}", typeof(TFrom).FullName, typeof(TTo).FullName, name);
            container.RegisterType<TFrom, TTo>(name, (ITypeLifetimeManager)lifetimeManager);
        }

        public static void RegisterInstance<T>(T instance)
        {
            Logger.TraceInfo("[IoC.RegisterInstance] {0}", typeof(T).FullName);
            container.RegisterInstance(instance);
        }

        public static T Resolve<T>()
        {
            CheckContainerIsNotNullForReleaseBuild();
            return container != null ? container.Resolve<T>() : default(T);
        }

        public static T Resolve<T>(String name)
        {
            CheckContainerIsNotNullForReleaseBuild();
            return container != null ? container.Resolve<T>(name) : default(T);
        }

        public static T ResolveOrDefault<T>(T defaultValue = default(T))
        {
            CheckContainerIsNotNullForReleaseBuild();
            // Checks IsRegistered first, so an unregistered type yields defaultValue instead of
            // being resolved by the container.
            return container != null && container.IsRegistered<T>() ? container.Resolve<T>() : defaultValue;
        }

        public static T ResolveOrDefault<T>(String name, T defaultValue = default(T))
        {
            CheckContainerIsNotNullForReleaseBuild();
            // The lookup is by name, so the registration must carry the same name for the
            // container to be used.
            return container != null && container.IsRegistered<T>(name) ? container.Resolve<T>(name) : defaultValue;
        }

        public static T BuildUp<T>(T existing, params ResolverOverride[] resolverOverrides)
        {
            CheckContainerIsNotNullForReleaseBuild();
            return container != null ? container.BuildUp(existing) : default(T);
        }

        /// <summary>
        /// The check has no build condition and so runs in every configuration.
        /// </summary>
        private static void CheckContainerIsNotNullForReleaseBuild()
        {
            if (container == null)
            {
                throw new DeliveryServicesAdminException(Resources.IoC_Resolve_Inversion_of_Control_not_initialized);
            }
        }
    }
}
