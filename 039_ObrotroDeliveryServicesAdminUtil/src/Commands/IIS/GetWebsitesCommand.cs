/*
 * Runs Get-DSWebSiteList and turns each returned PSObject into an IISSite that carries its
 * applications and bindings. SetResult builds a new WebSites list on every call, then CreateSite
 * reads Name and Id and fills Applications and Bindings from array members. Only PSObject entries
 * in those arrays are used. Bindings whose protocol is neither HTTP nor HTTPS are dropped. When
 * BaseUrl or Port cannot be parsed, the error is traced and the binding gets null or 0 instead of
 * an exception.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.IIS
{
    [Localizable(false)]
    public class GetWebsitesCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText { get { return "Get-DSWebSiteList"; } }

        public IList<IISSite> WebSites { get; protected set; }

        public void SetResult(Collection<PSObject> results)
        {
            // The list is created before the HasResult check, so after a run with no results
            // WebSites is an empty list, not null.
            WebSites = new List<IISSite>();
            if (!results.HasResult())
                return;

            foreach (var siteDetails in results)
                WebSites.Add(CreateSite(siteDetails));
        }

        private IISSite CreateSite(PSObject psObject)
        {
            // Convert.ToInt64 turns a null Id into 0 and throws on text that is not a number.
            var webSite = new IISSite
                              {
                                  Name = psObject.GetStringMemberValue("Name"),
                                  Id = Convert.ToInt64(psObject.GetMemberValue("Id"))
                              };
            
            var applicationsInBaseObject = psObject.GetMemberValue("Applications");
            webSite.Applications.AddRange(GetApplications(applicationsInBaseObject));

            var bindingsInBaseObject = psObject.GetMemberValue("Bindings");
            webSite.Bindings.AddRange(GetBindings(bindingsInBaseObject));

            return webSite;
        }

        #region Private methods

        private static IEnumerable<IISApplication> GetApplications(object applications)
        {
            var applicationList = new List<IISApplication>();
            // Only an object[] is accepted. A null member or a value of any other type gives an
            // empty list.
            var applicationPSObjects = applications as object[];
            if (applicationPSObjects != null)
                applicationList.AddRange(applicationPSObjects.OfType<PSObject>().Select(CreateIISApplication));

            return applicationList;
        }

        private static IISApplication CreateIISApplication(PSObject psObject)
        {
            var app = new IISApplication
                          {
                              VirtualPath = psObject.GetStringMemberValue("VirtualPath"),
                              Name = psObject.GetStringMemberValue("Name"),
                              AppPool = psObject.GetStringMemberValue("AppPool"),
                              Folder = psObject.GetStringMemberValue("Folder")
                          };

            return app;
        }

        private IEnumerable<IISBinding> GetBindings(object bindings)
        {
            var bindingList = new List<IISBinding>();

            var bindingsInBaseObject = bindings as object[];
            // CreateBinding returns null for unsupported protocols, and the Where filter removes
            // those. For example, bindings of HTTP, FTP and HTTPS give two entries.
            if (bindingsInBaseObject != null)
                bindingList.AddRange(bindingsInBaseObject.OfType<PSObject>().Select(CreateBinding).Where(binding => binding != null));

            return bindingList;
        }

        private IISBinding CreateBinding(PSObject psObject)
        {
            // The protocol is checked first, so an unsupported binding is rejected before its URL,
            // port and certificate are read.
            var protocol = GetProtocol(psObject);
            if (protocol == Protocol.Unsupported)
                return null;
            
            var binding = new IISBinding
                              {
                                  BaseUrl = GetBaseUrl(psObject),
                                  Host = psObject.GetStringMemberValue("Host"),
                                  Port = GetPort(psObject),
                                  Protocol = protocol,
                                  Certificate = GetBindingCertificate(psObject)
                              };
           
            return binding;
        }

        private static Certificate GetBindingCertificate(PSObject psObject)
        {
            var certificateInBaseObject = psObject.GetMemberValue("Certificate");
            // The as-cast gives null when the member is missing or is not an X509Certificate2, so
            // a binding without a certificate gets a null Certificate.
            var x509Certificate2 = certificateInBaseObject as X509Certificate2;
            return x509Certificate2 != null ? new Certificate(x509Certificate2) : null;
        }

        private static Uri GetBaseUrl(PSObject psObject)
        {
            var stringValue = psObject.GetStringMemberValue("BaseUrl");
            Uri requestUri;
            // UriKind.Absolute rejects relative text such as "/site". In that case the error is
            // traced and BaseUrl is left null.
            if (Uri.TryCreate(stringValue, UriKind.Absolute, out requestUri))
                return requestUri;

            Logger.TraceError("Error while parsing BaseUrl");
            return null;
        }

        private static int GetPort(PSObject psObject)
        {
            var stringPort = psObject.GetStringMemberValue("Port");
            int port;
            // "8080" gives 8080. Empty or non-numeric text such as "abc" gives 0 after a trace, so
            // 0 marks a port that could not be read.
            var result = int.TryParse(stringPort, out port);
            if (result)
                return port;

            Logger.TraceError("Error while parsing the port");
            return 0;
        }

        private static Protocol GetProtocol(PSObject psObject)
        {
            //Possible values are HTTP, HTTPS, ...
            var protocol = psObject.GetStringMemberValue("Protocol");

            // Upper-casing makes the match case-insensitive, so "https" maps to HTTPS.
            protocol = protocol.ToUpper();
            if (protocol.Equals("HTTP"))
                return Protocol.HTTP;
            if (protocol.Equals("HTTPS"))
                return Protocol.HTTPS;

            return Protocol.Unsupported;
        }

        #endregion
    }
}
