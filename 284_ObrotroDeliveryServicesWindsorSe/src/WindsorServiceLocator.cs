/*
 * Adapts a Castle Windsor container to the Common Service Locator IServiceLocator interface, so
 * every lookup becomes a Resolve or ResolveAll call on one container. The two public constructors
 * each wrap an XML source in an XmlInterpreter. One reads the "container" config section, the
 * other takes a caller-supplied XML string. Both pass the interpreter to the private constructor,
 * which builds the container once, and the Container property exposes it for direct use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Castle.Core.Resource;
using Castle.Windsor;
using Castle.Windsor.Configuration;
using Castle.Windsor.Configuration.Interpreters;
using Microsoft.Practices.ServiceLocation;

namespace Obrotro.DeliveryServices.WindsorServiceLocator
{
    public class WindsorServiceLocator : IServiceLocator
    {
        public static readonly string WindsorConfigurationSection = "container";
        private readonly WindsorContainer container;

        public WindsorServiceLocator()
            : this(new XmlInterpreter(GetDefaultConfigResource()))
        {
        }

        /// <summary>
        /// If creating the ConfigResource throws, the exception is traced and an empty
        /// &lt;container/&gt; document is used instead, so the parameterless constructor still
        /// produces a container with no configured components rather than failing.
        /// </summary>
        private static IResource GetDefaultConfigResource()
        {
            try
            {
                return new ConfigResource(WindsorConfigurationSection);
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[WindsorServiceLocator::GetDefaultConfigResource] Exception when reading config: {ex}");
                return new StaticContentResource("<container/>");
            }
        }

        public WindsorServiceLocator(string configurationContent)
            : this(new XmlInterpreter(new StaticContentResource(configurationContent)))
        {
        }

        private WindsorServiceLocator(IConfigurationInterpreter configurationInterpreter)
        {
            container = new WindsorContainer(configurationInterpreter);
        }

        public WindsorContainer Container { get { return container; } }

        /// <summary>
        /// The IServiceProvider entry point delegates to GetInstance, so both interfaces resolve in
        /// the same way.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return GetInstance(serviceType);
        }

        public object GetInstance(Type serviceType)
        {
            return container.Resolve(serviceType);
        }

        public object GetInstance(Type serviceType, string key)
        {
            return container.Resolve(key, serviceType);
        }

        public IEnumerable<object> GetAllInstances(Type serviceType)
        {
            var instances = container.ResolveAll(serviceType);
            // The non-generic ResolveAll returns an Array, which is cast to object[] so it can be
            // returned as IEnumerable<object>.
            return (object[])instances;
        }

        public TService GetInstance<TService>()
        {
            return container.Resolve<TService>();
        }

        public TService GetInstance<TService>(string key)
        {
            return container.Resolve<TService>(key);
        }

        public IEnumerable<TService> GetAllInstances<TService>()
        {
            return container.ResolveAll<TService>();
        }
    }
}
