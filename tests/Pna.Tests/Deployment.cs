using System;
using System.IO;
using AuthProtocols.Tests;
using FarmXmlService;
using WebApplication.Tests;

namespace Pna.Tests
{
    /// <summary>
    /// The store's sites as the README lays them out on loopback: the authentication service with
    /// its protocols and the credential wallet (AuthProtocols.Tests' fixture: the farm's user
    /// EXAMPLE\alice), the stand-in farm (for both of the store's farms), and the store (104's web
    /// folder), which signs in its users at the authentication service, reads their passwords from
    /// the wallet and names both in its discovery document. The front end that a client uses comes
    /// in a subclass.
    /// </summary>
    public class Deployment : IDisposable
    {
        public Deployment()
        {
            try
            {
                Auth = new AuthenticationService();
                Farm = new FarmServer(WebServer.FreePort(), FarmData.Load(Path.Combine(WebServer.RepositoryRoot, "stubs", "FarmXmlService", "farm.xml")));
                Store = new Site(new[] { "104" }, new[] { "196", "104", "174" }, null, (config, url) => Site.Store(config, url, Farm.Port)
                    .Replace("http://127.0.0.1:8080", Auth.Server.BaseUrl).Replace("127.0.0.1:9006", "127.0.0.1:" + Auth.Wallet.Port));
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public AuthenticationService Auth { get; private set; }

        internal FarmServer Farm { get; private set; }

        internal Site Store { get; private set; }

        public virtual void Dispose()
        {
            Store?.Dispose();
            Farm?.Dispose();
            Auth?.Dispose();
        }
    }
}
