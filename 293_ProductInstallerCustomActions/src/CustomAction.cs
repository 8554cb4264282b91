namespace ProductInstallerCustomActions
{
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
    using Microsoft.Deployment.WindowsInstaller;
    using System;
    using Microsoft.Win32;
    using System.Security.AccessControl;
    using System.Security.Principal;

    /// <summary>The custom action.</summary>
    public class CustomAction
    {
        /// <summary>
        /// Keys are relative to HKLM; DeleteKeyIfEmpty requires at least one backslash not at
        /// position 0 and no trailing backslash.
        /// </summary>
        private const string ObrotroRoot = @"Software\Obrotro";
        private const string DeliveryServicesRoot = @"Software\Obrotro\DeliveryServices";
        private const string DeliveryServicesManagementRoot = @"Software\Obrotro\DeliveryServicesManagement";
        private const string DeliveryServicesFeatures = @"Software\Obrotro\DeliveryServices\Features";
        private const string DeliveryServicesFeatureInstances = @"Software\Obrotro\DeliveryServices\FeatureInstances";

        /// <summary>
        /// This custom action is to remove any unused Registry keys.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <returns>The @{RESULT}.Success.</returns>
        [CustomAction]
        public static ActionResult RemoveRegistryKeysIfEmpty(Session session)
        {
            try
            {
                // Clean up the feature and instance registry keys from uninstalled features ...
                DeleteKeyIfEmpty(session, DeliveryServicesFeatureInstances, false);
                // Children are removed before parents, because a parent still holding these
                // subkeys would count as non-empty and be kept.
                DeleteKeyIfEmpty(session, DeliveryServicesFeatures, false);

                // ... remove the Obrotro\DeliveryServicesManagement key...
                DeleteKeyIfEmpty(session, DeliveryServicesManagementRoot, true);

                // ... now remove the Obrotro\DeliveryServices key..
                DeleteKeyIfEmpty(session, DeliveryServicesRoot, true);

                // ... and finally the Obrotro key if it is empty
                DeleteKeyIfEmpty(session, ObrotroRoot, false);
            }
            catch (Exception e)
            {
                string logMessage = @"RemoveRegistryKeysIfEmpty failed due to exception: " + e;
                session.Log(logMessage);
            }

            // Always Success; a cleanup failure is only logged and never blocks uninstall.
            return ActionResult.Success;
        }

        /// <summary>
        /// Custom action to set the permissions on registry keys.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <returns>The @{RESULT}.Success.</returns>
        [CustomAction]
        public static ActionResult SetRegistryKeyPermissions(Session session)
        {
            try
            {
                // A missing key is logged and skipped, so the second key is still processed.
                SetPermissions(session, DeliveryServicesRoot);
                SetPermissions(session, DeliveryServicesManagementRoot);
            }
            catch (Exception e)
            {
                string logMessage = @"SetRegistryKeyPermissions failed due to exception: " + e;
                session.Log(logMessage);
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Custom action to set the permissions on registry keys.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="key">
        /// HKLM key to update.
        /// </param>
        private static void SetPermissions(Session session, string key)
        {
            // Opened writable because SetAccessControl below needs write access to the key's
            // security descriptor.
            var registryKey = Registry.LocalMachine.OpenSubKey(key, true);

            // Only if the product / hotfix is installed / uninstalled to set the security on it
            if (registryKey == null)
            {
                session.Log(@"The HKLM key """ + key + @""" could not be found.");
                return;
            }

            try
            {
                var security = registryKey.GetAccessControl();

                // ... remove any existing ACL entries ...
                var rules = security.GetAccessRules(true, true, typeof(SecurityIdentifier));
                foreach (RegistryAccessRule currentRule in rules)
                {
                    security.RemoveAccessRule(currentRule);
                }

                // ... and add Local System as Full ...
                security.AddAccessRule(new RegistryAccessRule(
                    new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                    RegistryRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));

                // ... add the Local Administrators group as Full ...
                security.AddAccessRule(new RegistryAccessRule(
                    new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                    RegistryRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));

                // ... and add the Local Users group as Read only ...
                security.AddAccessRule(new RegistryAccessRule(
                    new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                    RegistryRights.ExecuteKey,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));

                // ... then make sure no ACLs defined at a parent key can override the permissions set above
                security.SetAccessRuleProtection(true, false);

                // Nothing changes on the key until this call; any exception before it leaves the
                // original ACL in place.
                registryKey.SetAccessControl(security);
            }
            finally
            {
                if (registryKey != null)
                {
                    registryKey.Close();
                }
            }
        }

        /// <summary>The remove certificates.</summary>
        /// <param name="session">The session.</param>
        /// <returns>The <see cref="ActionResult"/>.</returns>
        [CustomAction]
        public static ActionResult RemoveCertificates(Session session)
        {
            try
            {
                session.Log("Attempting to delete all Delivery Services Certificates...");

                var certificateStoreBase = new CertificateStoreBase();
                // Removes every certificate the Delivery Services store manages, not only ones
                // added by this install.
                certificateStoreBase.RemoveAllCertificates();

                session.Log("...Delivery Services Certificates Removed");
            }
            catch (Exception e)
            {
                string logMessage = @"RemoveCertificates failed due to exception: " + e;
                session.Log(logMessage);
            }

            return ActionResult.Success;
        }

    /// <summary>
    /// Custom action helper methods (These are internal to this class)
    /// </summary>
    /// <param name="session">The session.</param>
    /// <param name="key">
    /// HKLM key to check.
    /// </param>
    /// <param name="ignoreValues">
    /// True to look at child key count, false for child and value count.
    /// </param>
        private static void DeleteKeyIfEmpty(Session session, string key, bool ignoreValues)
        {
            session.Log(@"DeleteKeyIfEmpty called for key """ + key + @"""");

            // Rejects keys such as "Software\Obrotro\" whose leaf name would be empty.
            if (key.EndsWith(@"\"))
            {
                throw new ArgumentOutOfRangeException("key");
            }

            int slash = key.LastIndexOf(@"\");
            // A key with no separator, or with one at index 0, has no parent key to delete from.
            if (slash < 1)
            {
                throw new ArgumentOutOfRangeException("key");
            }

            {
                RegistryKey regKey = null;
                try
                {
                    // Opened read-only for the emptiness check; the delete below reopens the
                    // parent key with write access.
                    regKey = Registry.LocalMachine.OpenSubKey(key);

                    // Does this even exist?
                    if (regKey == null)
                    {
                        session.Log(@"The HKLM key """ + key + @""" could not be found.");
                        return;
                    }

                    // Holds subkeys plus values, or subkeys only when ignoreValues is true.
                    int childCount = regKey.GetSubKeyNames().Length;
                    if (!ignoreValues)
                    {
                        childCount += regKey.GetValueNames().Length;
                    }

                    // Does it have any child keys?
                    if (childCount > 0)
                    {
                        var sb = new System.Text.StringBuilder();

                        // Build a log message to help with debugging 
                        sb.Append(@"Key """ + key + @""" has values and / or sub keys:" + "\r\n");
                        var childKeys = regKey.GetSubKeyNames();
                        foreach (string childKey in childKeys)
                        {
                            sb.Append(@"SubKey: """ + childKey + @"""" + "\r\n");
                        }

                        var childValues = regKey.GetValueNames();
                        foreach (string childValue in childValues)
                        {
                            sb.Append(@"Value: """ + childValue + @"""" + "\r\n");
                        }

                        session.Log(sb.ToString());
                        return;
                    }

                    session.Log(@"Key """ + key + @""" has no values or sub keys.");
                }
                finally
                {
                    if (regKey != null)
                    {
                        regKey.Close();
                    }
                }
            }

            {
                RegistryKey regKey = null;
                try
                {
                    // At this point we are dealing with an empty registry key. 
                    string parentKey = key.Substring(0, slash);
                    string leafKey = key.Substring(slash + 1);

                    // Get parent key and delete empty child key
                    regKey = Registry.LocalMachine.OpenSubKey(parentKey, true);
                    // If the parent is missing, nothing is deleted and no message is logged.
                    if (regKey != null)
                    {
                        session.Log(@"Deleting HKLM child key """ + leafKey + @""" from parent key """ + parentKey + @"""");
                        // DeleteSubKey throws if a subkey appeared after the check; the calling
                        // action catches this and skips the remaining keys.
                        regKey.DeleteSubKey(leafKey);
                    }
                }
                finally
                {
                    if (regKey != null)
                    {
                        regKey.Close();
                    }
                }
            }
        }
    }
}
