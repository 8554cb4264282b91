/*
 * Checks service location through a Windsor-backed locator. One test builds a locator from inline
 * XML that registers Greeter for IGreeter and installs it as the common locator provider. The
 * other test registers a logger that collects events into a list, initialises the shared locator,
 * and asks for a service that was never registered.
 */
using System;
using System.Collections.Generic;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Foundation.Tests
{
    public interface IGreeter
    {
        string Greet();
    }

    public class Greeter : IGreeter
    {
        public string Greet() { return "hello"; }
    }

    public class ServiceLocationTests
    {
        [Fact]
        public void ComponentConfiguredForWindsorIsResolvedThroughServiceLocation()
        {
            var locator = new WindsorServiceLocator(
                "<configuration><components><component id=\"greeter\" service=\"Foundation.Tests.IGreeter, Foundation.Tests\" type=\"Foundation.Tests.Greeter, Foundation.Tests\"/></components></configuration>");
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(() => locator);

            Assert.Equal("hello", ServiceLocation.GetInstance<IGreeter>().Greet());
            // The component id from the XML resolves the component by name as well as by type.
            Assert.IsType<Greeter>(ServiceLocation.GetInstance(typeof(IGreeter), "greeter"));
        }

        [Fact]
        public void MissingServiceIsLoggedAndReportedAsServiceLocatorException()
        {
            var events = new List<LogEvent>();
            // The collecting logger is registered first, then Initialize runs. The failed lookup
            // is expected to throw ServiceLocatorException naming IDisposable and to produce
            // exactly one error event.
            WindsorServiceLocatorInitializer.Locator.Container.Register(
                Component.For<ILogger>().Instance(new LoggerImpl(new[] { new CollectingConsumer(events) }, TimeSpan.FromMinutes(1), 10)));
            WindsorServiceLocatorInitializer.Initialize();

            var error = Assert.Throws<ServiceLocatorException>(() => ServiceLocation.GetInstance<IDisposable>());
            Assert.Contains(typeof(IDisposable).FullName, error.Message);
            Assert.Equal(MessageType.Error, Assert.Single(events).Type);
        }

        /// <summary>
        /// Adds each received event to the list the test holds, so the test can count and inspect
        /// them.
        /// </summary>
        private class CollectingConsumer : ILogConsumer
        {
            private readonly List<LogEvent> events;
            public CollectingConsumer(List<LogEvent> events) { this.events = events; }
            public void LogMessageReceived(object sender, LogEvent ev) { events.Add(ev); }
        }
    }
}
