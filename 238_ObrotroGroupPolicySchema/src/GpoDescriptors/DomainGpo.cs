namespace Obrotro.GroupPolicy.Schema.GpoDescriptors
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Management.Automation;
    using System.Text;

    using Obrotro.GroupPolicy.Schema.Resources;

#if CODE_ANALYSIS
    using System.Diagnostics.CodeAnalysis;
#endif

    public class DomainGpo : IDescriptor
    {
        public static RuntimeDefinedParameterDictionary CreateParameters()
        {
            var parameters = new RuntimeDefinedParameterDictionary();

            parameters.Add(
                "DomainGpo",
                new RuntimeDefinedParameter(
                    "DomainGpo",
                    typeof(string),
                    new Collection<Attribute>
                        {
                            new ParameterAttribute
                                {
                                    ParameterSetName = "Domain",
                                    Mandatory = true,
                                    Position = 0
                                },
                            new AliasAttribute("domain")
                        }));
            parameters.Add(
                "DomainController",
                new RuntimeDefinedParameter(
                    "DomainController",
                    typeof(string),
                    new Collection<Attribute>
                        {
                            new ParameterAttribute
                                {
                                    ParameterSetName = "Domain",
                                    Mandatory = false,
                                    Position = 1
                                }
                        }));

            return parameters;
        }

        private readonly RuntimeDefinedParameterDictionary _parameters;

        public DomainGpo(RuntimeDefinedParameterDictionary parameters)
        {
            _parameters = parameters;
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public string SupportedVersions()
        {
            return "P=*;S=AD";
        }

        public object GetUserType()
        {
            return GpoType.DomainGpo;
        }

        public object GetMachineType()
        {
            return GpoType.DomainGpo;
        }

        public object GetUserGpo()
        {
            return GetDomainPath();
        }

        public object GetMachineGpo()
        {
            return GetDomainPath();
        }

        private string GetDomainPath()
        {
            var displayName = (string)_parameters["DomainGpo"].Value;
            if (displayName.StartsWith("LDAP://", StringComparison.CurrentCultureIgnoreCase))
            {
                return displayName;
            }

            var domain = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
            if (string.IsNullOrEmpty(domain))
            {
                throw new InvalidOperationException();
            }
            var dc = _parameters["DomainController"].IsSet ? (string)_parameters["DomainController"].Value : null;

            var gpoDn = "LDAP://";
            if (!string.IsNullOrEmpty(dc))
            {
                gpoDn += dc + "/";
            }
            gpoDn += "DC=" + domain.Split('.').Aggregate((a, b) => a + ",DC=" + b);

            var gpo = new System.DirectoryServices.DirectorySearcher(new System.DirectoryServices.DirectoryEntry(gpoDn))
                          {
                              // ReSharper disable once LocalizableElement
                              Filter =
                                  string.Format("(&(displayName={0})(objectcategory=groupPolicyContainer))", EscapeLdapFilterValue(displayName))
                          }.FindAll();
            try
            {
                if (gpo.Count == 0)
                {
                    throw new InvalidOperationException(Strings.ErrorGpoNotFound(displayName));
                }
                if (gpo.Count > 1)
                {
                    throw new InvalidOperationException(Strings.ErrorGpoAmbiguousMatch(displayName));
                }
                return gpo[0].Path;
            }
            finally
            {
                gpo.Dispose();
            }
        }

        private static string EscapeLdapFilterValue(string value)
        {
            var builder = new StringBuilder();
            foreach (var c in value)
            {
                switch (c)
                {
                    case '\\':
                        builder.Append(@"\5c");
                        break;
                    case '*':
                        builder.Append(@"\2a");
                        break;
                    case '(':
                        builder.Append(@"\28");
                        break;
                    case ')':
                        builder.Append(@"\29");
                        break;
                    case '\0':
                        builder.Append(@"\00");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }
            return builder.ToString();
        }
    }
}
