// Stand-in for the data of a farm's XML service (stubs/FarmXmlService): the users, published
// resources and sessions that the stand-in answers from, read from a small XML file such as farm.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FarmXmlService
{
    public class FarmData
    {
        public string Name;
        public bool TrustRequests;
        public List<FarmUser> Users = new List<FarmUser>();
        public List<FarmResource> Resources = new List<FarmResource>();
        public List<FarmSession> Sessions = new List<FarmSession>();

        public static FarmData Load(string path)
        {
            XElement farm = XDocument.Load(path).Root;
            var data = new FarmData { Name = (string)farm.Attribute("name"), TrustRequests = (bool?)farm.Attribute("trustRequests") ?? false };
            foreach (XElement user in farm.Elements("User"))
            {
                data.Users.Add(new FarmUser { Name = (string)user.Attribute("name"), Domain = (string)user.Attribute("domain"), Password = (string)user.Attribute("password") });
            }
            foreach (XElement resource in farm.Elements().Where(e => e.Name == "Application" || e.Name == "Desktop" || e.Name == "Document"))
            {
                data.Resources.Add(new FarmResource
                {
                    Name = (string)resource.Attribute("name"),
                    Title = (string)resource.Attribute("title") ?? (string)resource.Attribute("name"),
                    Folder = (string)resource.Attribute("folder") ?? "",
                    Description = (string)resource.Attribute("description") ?? "",
                    IsDesktop = resource.Name == "Desktop",
                    ContentAddress = (string)resource.Attribute("address"),
                    Extensions = ((string)resource.Attribute("extensions") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
                    Server = (string)resource.Attribute("server"),
                    Machine = (string)resource.Attribute("machine"),
                    IconColour = (string)resource.Attribute("icon") ?? "#808080",
                    Users = new HashSet<string>(((string)resource.Attribute("users") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), StringComparer.OrdinalIgnoreCase)
                });
            }
            foreach (XElement session in farm.Elements("Session"))
            {
                data.Sessions.Add(new FarmSession
                {
                    User = (string)session.Attribute("user"),
                    Application = (string)session.Attribute("application"),
                    Host = (string)session.Attribute("host"),
                    Server = (string)session.Attribute("server"),
                    Id = (string)session.Attribute("id"),
                    State = (string)session.Attribute("state") ?? "disconnected"
                });
            }
            return data;
        }

        /// <summary>
        /// The user with that name (and domain, when one is given), or null.
        /// </summary>
        public FarmUser FindUser(string name, string domain)
        {
            return Users.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase)
                                             && (string.IsNullOrEmpty(domain) || string.Equals(u.Domain, domain, StringComparison.OrdinalIgnoreCase)));
        }

        public FarmResource FindResource(string name)
        {
            return Resources.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
