// Stand-in for a farm's XML service (stubs/FarmXmlService): answers the NFuse and machine control
// requests that the WING XML client sends, from the users, resources and sessions of a FarmData.
// Only the requests and fields that the client reads are answered; any other request gets a
// ResponseError.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace FarmXmlService
{
    /// <summary>
    /// Answer takes the first child of the request's root as the message, picks one handler by the
    /// root and message names while holding a lock on this instance, and wraps the handler's
    /// element in a root of the same protocol name. Most handlers first find the caller through
    /// UserOf, which matches name, domain and password, or an SAM id when TrustRequests is set and
    /// no password is sent. Address stores each ticket tag it issues in ticketTags under the user's
    /// name, so LaunchRef and Ticket succeed only after an address request by the same user.
    /// </summary>
    public class FarmRequests
    {
        private static readonly string[] Capabilities =
        {
            "separate-credentials-validation", "launch-reference", "multi-image-icons", "full-icon-hash"
        };

        private readonly FarmData farm;
        private readonly Dictionary<string, string> ticketTags = new Dictionary<string, string>();
        private readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

        public FarmRequests(FarmData farm)
        {
            this.farm = farm;
        }

        /// <summary>
        /// The names of the machines powered off so far, in order.
        /// </summary>
        public List<string> PoweredOff = new List<string>();

        public XDocument Answer(XDocument request)
        {
            XElement root = request.Root;
            XElement message = root.Elements().FirstOrDefault();
            string protocol = root.Name.LocalName;
            string name = message == null ? "" : message.Name.LocalName;
            XElement answer;
            lock (this)
            {
                if (protocol == "NFuseProtocol" && name == "RequestCapabilities")
                {
                    answer = new XElement("ResponseCapabilities", Capabilities.Select(c => new XElement("CapabilityId", c)));
                }
                else if (protocol == "NFuseProtocol" && name == "RequestValidateCredentials")
                {
                    answer = ValidateCredentials(message);
                }
                else if (protocol == "NFuseProtocol" && name == "RequestAppData")
                {
                    answer = AppData(message);
                }
                else if (protocol == "NFuseProtocol" && name == "RequestAddress")
                {
                    answer = Address(message);
                }
                else if (protocol == "NFuseProtocol" && name == "RequestLaunchRef")
                {
                    answer = LaunchRef(message);
                }
                else if (protocol == "NFuseProtocol" && name == "RequestTicket")
                {
                    answer = Ticket(message);
                }
                else if (protocol == "NFuseProtocol" && name == "RequestReconnectSessionData")
                {
                    answer = ReconnectSessionData(message);
                }
                else if (protocol == "NFuseProtocol" && name == "RequestDisconnectUserSessions")
                {
                    answer = DisconnectUserSessions(message);
                }
                else if (protocol == "NFuseProtocol" && name == "RequestLogoffUserSessions")
                {
                    answer = LogoffUserSessions(message);
                }
                else if (protocol == "MachineControlProtocol" && name == "RequestPowerOffMachine")
                {
                    answer = PowerOff(message);
                }
                else
                {
                    answer = new XElement("ResponseError", new XElement("ErrorId", "bad-request"));
                }
            }
            return new XDocument(new XElement(protocol, new XAttribute("version", "5.5"), answer));
        }

        private XElement ValidateCredentials(XElement request)
        {
            var response = new XElement("ResponseValidateCredentials");
            if (UserOf(request) == null)
            {
                return Error(response, "failed-credentials");
            }
            response.Add(new XElement("ShowPasswordExpiryWarning", "false"), new XElement("DaysUntilPasswordExpiry", 0));
            return response;
        }

        /// <summary>
        /// A user's list names the resources he may see; a list asked for by name (the details and
        /// icons requests, which carry no credentials) names those resources, whoever they are for.
        /// </summary>
        private XElement AppData(XElement request)
        {
            var response = new XElement("ResponseAppData");
            var names = request.Elements("AppName").Select(e => e.Value).ToList();
            IEnumerable<FarmResource> resources;
            if (names.Count > 0)
            {
                resources = names.Select(farm.FindResource).Where(r => r != null);
            }
            else
            {
                FarmUser user = UserOf(request);
                if (user == null)
                {
                    return Error(response, "failed-credentials");
                }
                resources = farm.Resources.Where(r => r.Users.Contains(user.Name));
            }
            var details = new HashSet<string>(request.Elements("DesiredDetails").Select(e => e.Value));
            var icons = request.Elements("DesiredIconData").ToList();
            var set = new XElement("AppDataSet");
            int sequence = 0;
            foreach (FarmResource resource in resources)
            {
                set.Add(AppElement(resource, ++sequence, details, icons));
            }
            response.Add(set);
            return response;
        }

        private XElement AppElement(FarmResource resource, int sequence, HashSet<string> details, List<XElement> icons)
        {
            var app = new XElement("AppData", new XElement("InName", resource.Name), new XElement("FName", resource.Title));
            if (details.Overlaps(new[] { "defaults", "file-type", "full-icon-hash", "desktop-info" }))
            {
                var detail = new XElement("Details");
                if (details.Contains("defaults") && resource.ContentAddress != null)
                {
                    detail.Add(new XElement("ContentSettings",
                        new XAttribute("appisdisabled", "false"),
                        new XElement("ContentAddress", resource.ContentAddress),
                        new XElement("Folder", resource.Folder),
                        new XElement("Description", resource.Description)));
                }
                else if (details.Contains("defaults"))
                {
                    detail.Add(new XElement("Settings",
                        new XAttribute("appisdisabled", "false"),
                        new XAttribute("appisdesktop", resource.IsDesktop ? "true" : "false"),
                        new XElement("Folder", resource.Folder),
                        new XElement("Description", resource.Description)));
                }
                if (details.Contains("file-type") && resource.Extensions.Length > 0)
                {
                    detail.Add(new XElement("FileType", new XAttribute("name", resource.Name + " files"), new XAttribute("isdefault", "true"), new XAttribute("overwrite", "false"),
                        resource.Extensions.Select(e => new XElement("FileExtension", e))));
                }
                if (details.Contains("full-icon-hash"))
                {
                    detail.Add(new XElement("FullIconHash", IconHash(resource)));
                }
                if (details.Contains("desktop-info") && resource.IsDesktop)
                {
                    detail.Add(new XElement("DesktopInfo", new XElement("DesktopAssignmentType", "assigned"), new XElement("DesktopHostName", resource.Machine)));
                }
                app.Add(detail);
            }
            foreach (XElement icon in icons)
            {
                int size;
                if ((string)icon.Attribute("format") == "raw" && (string)icon.Attribute("bpp") == "32" && int.TryParse((string)icon.Attribute("size"), out size))
                {
                    app.Add(new XElement("IconData", new XAttribute("size", size), new XAttribute("bpp", 32), new XAttribute("format", "raw"),
                        Convert.ToBase64String(IconPixels(resource, size))));
                }
            }
            app.Add(new XElement("SeqNo", sequence), new XElement("ServerType", "win32"), new XElement("ClientType", resource.ContentAddress != null ? "content" : "ica30"));
            if (details.Contains("permissions") && resource.Machine != null)
            {
                // The user of a desktop with its own machine may power that machine off.
                app.Add(new XElement("Permissions", new XElement("PermissionId", "machine-poweroff")));
            }
            return app;
        }

        /// <summary>
        /// A square of the resource's colour: rows top to bottom, each pixel blue, green, red,
        /// alpha.
        /// </summary>
        private static byte[] IconPixels(FarmResource resource, int size)
        {
            int rgb = Convert.ToInt32(resource.IconColour.TrimStart('#'), 16);
            var pixels = new byte[size * size * 4];
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i] = (byte)rgb;
                pixels[i + 1] = (byte)(rgb >> 8);
                pixels[i + 2] = (byte)(rgb >> 16);
                pixels[i + 3] = 0xFF;
            }
            return pixels;
        }

        private static string IconHash(FarmResource resource)
        {
            using (var sha = SHA1.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(resource.Name + resource.IconColour))).Replace("-", "");
            }
        }

        private XElement Address(XElement request)
        {
            var response = new XElement("ResponseAddress");
            FarmUser user = UserOf(request);
            XElement name = request.Element("Name");
            XElement sessionName = name == null ? null : name.Element("SessionName");
            FarmSession session = user == null || sessionName == null ? null : FindSession(user, sessionName);
            FarmResource resource = name == null ? null : farm.FindResource(sessionName != null ? (string)sessionName.Element("InName") : (string)name.Element("AppName"));
            if (user == null)
            {
                return Error(response, "failed-credentials");
            }
            if (resource == null || !resource.Users.Contains(user.Name) || (sessionName != null && session == null))
            {
                return Error(response, "not-found");
            }
            XElement serverAddress = request.Element("ServerAddress");
            string addressType = serverAddress == null ? null : (string)serverAddress.Attribute("addresstype");
            string tag = NewToken();
            ticketTags[tag] = user.Name;
            // A session is reconnected on the server that runs it.
            string server = session != null && session.Server != null ? session.Server : resource.Server;
            response.Add(new XElement("ServerAddress", new XAttribute("addresstype", addressType ?? "dot-port"), FormatAddress(server, addressType)),
                          new XElement("ServerType", "win32"),
                          new XElement("ConnectionType", "tcp"),
                          new XElement("ClientType", "ica30"),
                          new XElement("TicketTag", tag));
            return response;
        }

        /// <summary>
        /// The user's sessions in the states that the request asks for ("disconnected", "active";
        /// "active-preserve" is asked as "active"), each named by its application, host and id.
        /// </summary>
        private XElement ReconnectSessionData(XElement request)
        {
            var response = new XElement("ResponseReconnectSessionData");
            FarmUser user = UserOf(request);
            if (user == null)
            {
                return Error(response, "failed-credentials");
            }
            var states = new HashSet<string>(request.Elements("SessionType").Select(e => e.Value == "active-preserve" ? "active" : e.Value));
            var set = new XElement("AppDataSet");
            foreach (FarmSession session in farm.Sessions.Where(s => IsUsers(s, user) && states.Contains(s.State)))
            {
                set.Add(new XElement("AppData", new XAttribute("type", "session"),
                    new XElement("InName", session.Application),
                    new XElement("ServerType", "win32"),
                    new XElement("ClientType", "ica30"),
                    new XElement("HostId", new XAttribute("type", "name"), session.Host),
                    new XElement("SessionId", session.Id)));
            }
            response.Add(set);
            return response;
        }

        /// <summary>
        /// Disconnects the user's active sessions: they stay on their hosts, to be reconnected.
        /// </summary>
        private XElement DisconnectUserSessions(XElement request)
        {
            var response = new XElement("ResponseDisconnectUserSessions");
            FarmUser user = UserOf(request);
            if (user == null)
            {
                return Error(response, "failed-credentials");
            }
            foreach (FarmSession session in farm.Sessions.Where(s => IsUsers(s, user) && s.State == "active"))
            {
                session.State = "disconnected";
            }
            return response;
        }

        /// <summary>
        /// A log-off ends the user's sessions, active and disconnected.
        /// </summary>
        private XElement LogoffUserSessions(XElement request)
        {
            var response = new XElement("ResponseLogoffUserSessions");
            FarmUser user = UserOf(request);
            if (user == null)
            {
                return Error(response, "failed-credentials");
            }
            farm.Sessions.RemoveAll(s => IsUsers(s, user));
            return response;
        }

        /// <summary>
        /// Whether the session is the user's (user names compare without case).
        /// </summary>
        private static bool IsUsers(FarmSession session, FarmUser user)
        {
            return string.Equals(session.User, user.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The user's session that a request's session name (application, host and id) names, or
        /// null.
        /// </summary>
        private FarmSession FindSession(FarmUser user, XElement sessionName)
        {
            return farm.Sessions.FirstOrDefault(s => IsUsers(s, user)
                                                     && s.Application == (string)sessionName.Element("InName")
                                                     && s.Host == (string)sessionName.Element("HostId")
                                                     && s.Id == (string)sessionName.Element("SessionId"));
        }

        /// <summary>
        /// The server's "host:port" as the address type asks: with the port for "...-port" types,
        /// the host alone otherwise.
        /// </summary>
        private static string FormatAddress(string server, string addressType)
        {
            return addressType != null && addressType.EndsWith("-port") ? server : server.Split(':')[0];
        }

        private XElement LaunchRef(XElement request)
        {
            var response = new XElement("ResponseLaunchRef");
            string tag = (string)request.Element("TicketTag");
            // A launch reference is asked with the user's name but no password: the ticket tag of
            // the address that the user's credentials got stands for them.
            if (!HoldsTicketTag(NamedUserOf(request), tag))
            {
                return Error(response, "failed-credentials");
            }
            response.Add(new XElement("LaunchRef", NewToken()));
            return response;
        }

        private XElement Ticket(XElement request)
        {
            var response = new XElement("ResponseTicket");
            string tag = (string)request.Element("TicketTag");
            if (!HoldsTicketTag(UserOf(request), tag))
            {
                return Error(response, "failed-credentials");
            }
            // A logon ticket is 30 characters.
            response.Add(new XElement("Ticket", NewToken().Substring(0, 30)));
            return response;
        }

        private XElement PowerOff(XElement request)
        {
            var response = new XElement("ResponsePowerOffMachine");
            FarmUser user = UserOf(request);
            if (user == null)
            {
                return Error(response, "access-denied");
            }
            string machine = (string)request.Element("MachineName");
            FarmResource desktop = farm.Resources.FirstOrDefault(r => r.IsDesktop && r.Users.Contains(user.Name)
                                                                      && (string.Equals(r.Machine, machine, StringComparison.OrdinalIgnoreCase) || string.Equals(r.Name, machine, StringComparison.OrdinalIgnoreCase)));
            if (desktop == null)
            {
                return Error(response, "no-machine");
            }
            PoweredOff.Add(desktop.Machine);
            return response;
        }

        /// <summary>
        /// Whether the ticket tag is one that an address request of the user got.
        /// </summary>
        private bool HoldsTicketTag(FarmUser user, string tag)
        {
            string owner;
            return user != null && tag != null && ticketTags.TryGetValue(tag, out owner) && owner == user.Name;
        }

        private static XElement Error(XElement response, string errorId)
        {
            if (errorId != null)
            {
                response.Add(new XElement("ErrorId", errorId));
            }
            return response;
        }

        /// <summary>
        /// The farm user whose name, domain and password the request's credentials give, or null.
        /// Passwords come as clear text or "ctx1": XOR with 0xA5 in the "A to P" letters. A farm that
        /// trusts the requests sent to its XML service (trustRequests="true") also takes, without a
        /// password, the user that the caller vouches for by the SAM id of its credentials
        /// ("DOMAIN\name", sent with the user's SIDs for pass-through logons).
        /// </summary>
        private FarmUser UserOf(XElement request)
        {
            XElement credentials = request.Element("Credentials");
            if (credentials != null && credentials.Element("Password") == null && farm.TrustRequests)
            {
                return VouchedUserOf(credentials);
            }
            if (credentials == null || credentials.Element("UserName") == null || credentials.Element("Password") == null)
            {
                return null;
            }
            XElement password = credentials.Element("Password");
            string clear = (string)password.Attribute("encoding") == "ctx1" ? Unscramble(password.Value) : password.Value;
            FarmUser user = farm.FindUser(credentials.Element("UserName").Value, (string)credentials.Element("Domain"));
            return user != null && user.Password == clear ? user : null;
        }

        private FarmUser NamedUserOf(XElement request)
        {
            XElement credentials = request.Element("Credentials");
            if (credentials != null && credentials.Element("UserName") == null && farm.TrustRequests)
            {
                return VouchedUserOf(credentials);
            }
            return credentials == null || credentials.Element("UserName") == null
                ? null
                : farm.FindUser(credentials.Element("UserName").Value, (string)credentials.Element("Domain"));
        }

        /// <summary>
        /// The user that the SAM id of the credentials ("DOMAIN\name") names, or null.
        /// </summary>
        private FarmUser VouchedUserOf(XElement credentials)
        {
            XElement sam = credentials.Elements("ID").FirstOrDefault(id => (string)id.Attribute("type") == "SAM");
            string[] account = sam != null ? sam.Value.Split('\\') : new string[0];
            return account.Length == 2 ? farm.FindUser(account[1], account[0]) : null;
        }

        private static string Unscramble(string letters)
        {
            var bytes = new byte[letters.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)((((letters[2 * i] - 'A') << 4) | (letters[2 * i + 1] - 'A')) ^ 0xA5);
            }
            return Encoding.UTF8.GetString(bytes);
        }

        private string NewToken()
        {
            var bytes = new byte[16];
            random.GetBytes(bytes);
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}
