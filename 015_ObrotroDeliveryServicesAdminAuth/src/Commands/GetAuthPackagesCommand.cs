/*
 * Runs Get-DSAuthenticationPackages and turns its output into Package objects, using
 * AuthenticationPackage for entries flagged as authentication packages. SetResult converts every
 * returned object with ToAuthPackage and sorts the list so that plain packages come first and
 * authentication packages follow by display order. The public static ToAuthPackage is also used by
 * the Get-DSAuthPackagesUpdate cmdlet. Display names are resolved through a localizer type named
 * by the package, falling back to the protocol choice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public class GetAuthPackagesCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText
        {
            get { return "Get-DSAuthenticationPackages"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // With no results Packages becomes an empty list, so after SetResult it is never null.
            if(!PowerShellObjectUtils.HasResult(results))
            {
                Packages = new List<Package>();
                return;
            }
            var packages = results.Select(ToAuthPackage).ToList();
            // List.Sort is not stable, so packages that compare equal, such as two plain packages,
            // may change their relative order.
            packages.Sort(ComparePackages);
            Packages = packages;
        }

        /// <summary>
        /// Comparison function to sort to sort packages. We want all packages without auth protocol on top, and on auth protocols sort by the 
        /// display index
        /// </summary>
        private static int ComparePackages(Package x, Package y)
        {
            // Nulls sort before any package and compare equal to each other.
            if (x == null)
            {
                return y == null ? 0 : -1;
            }
            if (y == null)
            {
                return 1;
            }

            var isAuthPackageX = x is AuthenticationPackage;
            var isAuthPackageY = y is AuthenticationPackage;

            if (!isAuthPackageX && !isAuthPackageY)
            {
                return 0;
            }
            if (isAuthPackageX && !isAuthPackageY)
            {
                return 1;
            }
            if (!isAuthPackageX && isAuthPackageY)
            {
                return -1;
            }
            // When both are authentication packages, the difference of their display orders
            // decides; for example, 2 and 5 give -3, so the package with index 2 comes first.
            return (x as AuthenticationPackage).DisplayOrder - (y as AuthenticationPackage).DisplayOrder;
        }

        public static Package ToAuthPackage(PSObject psPackageObject)
        {
            // The IsAuthPackage flag decides whether the authentication-only members are read at
            // all; for plain packages they are never read.
            var isAuthPackage = PowerShellObjectUtils.GetBoolMemberValue(psPackageObject, "IsAuthPackage");

            Package psPackage;

            if (isAuthPackage)
            {
                // The protocol choice doubles as the fallback display name.
                var protocolChoice = PowerShellObjectUtils.GetMemberValue(psPackageObject, "ProtocolChoice").ToString();
                var protocolName = GetDisplayName(PowerShellObjectUtils.GetMemberValue(psPackageObject, "DisplayNameKey").ToString(),
                                                  PowerShellObjectUtils.GetMemberValue(psPackageObject, "Localizer").ToString(),
                                                  protocolChoice);

                psPackage = new AuthenticationPackage
                {
                    ProtocolDisplayName = protocolName,
                    IsSelected = PowerShellObjectUtils.GetBoolMemberValue(psPackageObject, "SelectedByDefault"),
                    Display = PowerShellObjectUtils.GetBoolMemberValue(psPackageObject, "DisplayInConsole"),
                    ProtocolChoice = protocolChoice,
                    DisplayOrder = int.Parse(PowerShellObjectUtils.GetMemberValue(psPackageObject, "DisplayIndex").ToString())
                };
            }
            else
            {
                psPackage = new Package();
            }

            // Common members are read with ToString, so a null value for any of them throws
            // NullReferenceException, whereas ParentFeatureId goes through GetStringMemberValue
            // instead.
            psPackage.FeatureClassId = PowerShellObjectUtils.GetMemberValue(psPackageObject, "Identifier").ToString();
            psPackage.Name = PowerShellObjectUtils.GetMemberValue(psPackageObject, "Name").ToString();
            psPackage.Location = PowerShellObjectUtils.GetMemberValue(psPackageObject, "Location").ToString();
            psPackage.Version = PowerShellObjectUtils.GetMemberValue(psPackageObject, "Version").ToString();
            psPackage.IsClassInstalled = PowerShellObjectUtils.GetBoolMemberValue(psPackageObject, "IsClassInstalled");
            psPackage.ParentFeatureClassId = PowerShellObjectUtils.GetStringMemberValue(psPackageObject, "ParentFeatureId");
            psPackage.DirectDependencies =
                GetDependencies(PowerShellObjectUtils.GetMemberValue(psPackageObject, "DirectDependencies").ToString());
            psPackage.IndirectDependencies =
                GetDependencies(PowerShellObjectUtils.GetMemberValue(psPackageObject, "IndirectDependencies").ToString());

            return psPackage;
        }

        /// <summary>
        /// Returns defaultDisplayName when the key or the type name is empty, when Type.GetType
        /// cannot resolve the type name, or when the created instance is not an
        /// IAuthenticationLocalizer. Otherwise it returns the localizer's resource for the key in
        /// the current UI culture. Activator.CreateInstance needs a public parameterless
        /// constructor on the type.
        /// </summary>
        private static String GetDisplayName(string key, string localizerType, string defaultDisplayName)
        {
            if (String.IsNullOrEmpty(key) || String.IsNullOrEmpty(localizerType))
            {
                return defaultDisplayName;
            }

            var local = Type.GetType(localizerType);
            if (local == null)
                return defaultDisplayName;

            var localizer = Activator.CreateInstance(local) as IAuthenticationLocalizer;

            if (localizer == null)
                return defaultDisplayName;

            return localizer.GetResource(key, CultureInfo.CurrentUICulture);
        }

        private static IList<string> GetDependencies(string packed)
        {
            var list = new List<string>();
            if (!string.IsNullOrEmpty(packed))
            {
                // Splits on commas with no trimming or removal of empty entries: "a,b" gives two
                // items, "a,,b" gives three with an empty middle one, and an empty or null string
                // gives an empty list.
                list.AddRange(packed.Split(','));
            }
            return list;
        }

        /// <summary>
        /// Null until SetResult runs.
        /// </summary>
        public IList<Package> Packages { get; private set; }
    }
}
