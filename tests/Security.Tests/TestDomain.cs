using System;
using System.IO;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using WindowsDomain;

namespace Security.Tests
{
    /// <summary>
    /// The Windows domain stand-in as the explicit core's authenticator "windowsDomain" (the name
    /// the explicitBL sections give), registered once in the process's service locator and fed
    /// from a users file beside the tests.
    /// </summary>
    internal static class TestDomain
    {
        private static readonly string UsersFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "explicit-users.txt");

        static TestDomain()
        {
            WindsorServiceLocatorInitializer.Locator.Container.Register(
                Component.For<IExplicitAuthenticator>().Named("windowsDomain").Instance(new WindowsDomainAuthenticator(UsersFile)));
            WindsorServiceLocatorInitializer.Initialize();
        }

        public static void WriteUsers(params string[] accounts)
        {
            File.WriteAllLines(UsersFile, accounts);
        }
    }
}
