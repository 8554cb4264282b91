/*
 * Resolves account or group names to security identifier strings through Windows account
 * translation with NTAccount. The batch method calls the single-name method once for each
 * non-empty name and keeps only the names that resolved. It traces and logs an error when none
 * resolve, and a warning naming the rest when only some do. Both methods return null instead of
 * throwing when nothing can be resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Groups
{
    public static class ActiveDirectoryGroupToSidsUtilities
    {
        private static readonly Obrotro.DeliveryServices.Diagnostics.Tracer Tracer = TraceHelper.Tracer;

        public static Dictionary<string, string> FindSidsForNamesUsingActiveDirectory(IEnumerable<string> names)
        {
            // A null input returns null without any logging, the same result as when no name
            // resolves.
            if (names == null)
                return null;

            var nameSids = new Dictionary<string, string>();
            string sid = null;

            foreach (string name in names)
            {
                if (string.IsNullOrEmpty(name))
                    continue;
                sid = FindSidForNameUsingActiveDirectory(name);

                if (sid != null)
                {
                    nameSids.Add(name, sid);
                }
            }

            // Example: for ["g1","g2"] where only g1 resolves, the result is {g1: sid1} and g2 is
            // reported in the warning below; if neither resolves, null is returned here.
            if (nameSids.Count == 0)
            {
                Tracer.WriteError("Unable to translate any group names to sids using ActiveDirectory");
                Models.ResourcesLogger.LogSidsNotFoundForGroupsUsingActiveDirectoryError(names.ToArray());
                return null;
            }

            if (nameSids.Count < names.Count())
            {
                // Except removes the resolved names, leaving the ones to report.
                var failedNames = names.Except(nameSids.Keys);
                Tracer.WriteWarning("Unable to translate some group names to sids: {0}", failedNames.ToList());
                Models.ResourcesLogger.LogSidsNotFoundForGroupsWarning(failedNames.ToArray());
            }

            return nameSids;
        }

        public static string FindSidForNameUsingActiveDirectory(string name)
        {
            try
            {
                var ntAccount = new NTAccount(name);
                // Translate throws when a name cannot be mapped; the catch below turns that, and
                // any other exception, into a traced warning and a null return.
                var securityIdentifier = (SecurityIdentifier)ntAccount.Translate(typeof(SecurityIdentifier));

                if (securityIdentifier != null)
                {
                    return securityIdentifier.ToString();
                }

                Tracer.WriteWarning("Unable to translate user/group name '{0}' to sid: reason unknown", name);
            }
            catch (Exception ex)
            {
                Tracer.WriteWarning("Unable to translate user/group name '{0}' to sid: {1}", name, ex);
            }

            return null;
        }
    }
}
