/*
 * Converts the objects returned by the protocol commands into AuthenticationProtocol models and
 * orders them. Parse reads named members of each PSObject and resolves a display name through an
 * optional localizer type. It then turns the dependency array into id strings and sorts the list
 * with CompareProtocols.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public static class ProtocolsParser
    {
        /// <summary>
        /// Sorts ascending by DisplayOrder, with nulls first. Two nulls compare equal, and a null
        /// comes before any protocol. For protocols with DisplayOrder 3 and 1, the result is 3 - 1
        /// = 2, so the second one sorts first.
        /// </summary>
        public static int CompareProtocols(AuthenticationProtocol x, AuthenticationProtocol y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0;
                else
                    return -1;
            }

            if (y == null)
            {
                return 1;
            }

            return x.DisplayOrder - y.DisplayOrder;
        }

        /// <summary>
        /// Parses the PowerShell objects into authentication protocols sorted by display order.
        /// </summary>
        /// <param name="protocolPowerShellObjects">The result of the Get-DSProtocolsDeployed command</param>
        /// <returns>List of AuthenticationProtocol</returns>
        public static List<AuthenticationProtocol> Parse(IEnumerable<object> protocolPowerShellObjects)
        {
            if (protocolPowerShellObjects == null)
            {
                // A null input yields null rather than an empty list.
                return null;
            }

            var retVal = new List<AuthenticationProtocol>();

            // OfType skips any element that is not a PSObject. Each member is read by name, and a
            // null value or a wrong type throws, from ToString, a cast or int.Parse, which ends
            // the whole parse. Enabled must arrive wrapped in a PSObject, so its BaseObject is
            // unwrapped before the cast; DisplayInConsole is cast directly. The Choice value
            // serves both as ProtocolChoice and as the fallback display name.
            retVal.AddRange(protocolPowerShellObjects
                .OfType<PSObject>()
                .Select(psProtocol => new AuthenticationProtocol
                {
                    DisplayName = GetDisplayName(psProtocol.GetMemberValue("NameKey").ToString(), 
                        psProtocol.GetMemberValue("Localizer").ToString(), 
                        psProtocol.GetMemberValue("Choice").ToString()),
                    Display = (bool)psProtocol.GetMemberValue("DisplayInConsole"),
                    Enabled = (bool)((PSObject)psProtocol.GetMemberValue("Enabled")).BaseObject,
                    Dependencies = GetDependencies((object[])psProtocol.GetMemberValue("Dependencies")),
                    FeatureClassId = psProtocol.GetMemberValue("FeatureClass").ToString(),
                    FeatureInstanceId = psProtocol.GetMemberValue("InstanceId").ToString(),
                    ProtocolChoice = psProtocol.GetMemberValue("Choice").ToString(),
                    DisplayOrder = int.Parse(psProtocol.GetMemberValue("DisplayOrder").ToString()),
                }));

            // List.Sort is not stable, so protocols with equal DisplayOrder can come out in any
            // relative order.
            retVal.Sort(CompareProtocols);

            return retVal;
        }

        /// <summary>
        /// Returns the choice text when the key or localizer type is empty, when the type name does
        /// not resolve, or when the created object is not an IAuthenticationLocalizer. Type.GetType
        /// needs an assembly-qualified name for types outside the calling assembly and mscorlib.
        /// CreateInstance throws if the type has no public parameterless constructor.
        /// </summary>
        static string GetDisplayName(string key, string localizerType, string defaultDisplayName)
        {
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(localizerType))
            {
                return defaultDisplayName;
            }
                        
            Type type = Type.GetType(localizerType);
            if (type == null)
            {
                return defaultDisplayName;
            }

            IAuthenticationLocalizer localizerInstance = Activator.CreateInstance(type) as IAuthenticationLocalizer;
            if (localizerInstance == null)
            {
                return defaultDisplayName;
            }

            // A new localizer is created for each protocol, and the current thread's UI culture
            // selects the language of the returned text.
            return localizerInstance.GetResource(key, CultureInfo.CurrentUICulture);
        }

        static IList<string> GetDependencies(IEnumerable<object> dependenciesPsObject)
        {
            // A null array throws, and every element must be a FeatureDependency or Cast throws
            // InvalidCastException. The ids keep their input order.
            return dependenciesPsObject.Cast<FeatureDependency>().Select(dep => dep.DependentId.ToString()).ToList();
        }
    }
}
