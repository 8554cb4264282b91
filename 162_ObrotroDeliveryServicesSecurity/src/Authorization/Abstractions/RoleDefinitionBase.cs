/*
 * Describes one role for authorization: a name, a Windows group stored as a SID string, and
 * certificate thumbprints as byte arrays. The setters convert their inputs: a group name is
 * translated to its SID, a SID string is parsed and checked against an existing account, and
 * thumbprint strings are converted to hashes. Lookup failures are rethrown as the Windows group
 * exceptions, carrying the name or SID that failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Obrotro.DeliveryServices.Security.Authorization.Exceptions;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;
using Obrotro.DeliveryServices.Security.Certificates.Configuration;
using Obrotro.DeliveryServices.Security.Properties;

namespace Obrotro.DeliveryServices.Security.Authorization.Abstractions
{
    public class RoleDefinitionBase : IRoleDefinition
    {
        #region IRoleDefinition Members

        public string Name { get; set; }
        public string WindowsGroupSid { get; set; }
        public IList<byte[]> CertificateThumbprints { get; set; }

        /// <summary>
        /// Converts the specified group name to its Windows SID. The result is saved in
        /// the 'Windows SID' field.
        /// </summary>
        /// <param name="groupName"></param>
        public void SetWindowsGroupName(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("groupName");
            }
            // map the group name to the corresponding SID
            NTAccount account = new NTAccount(groupName);
            SecurityIdentifier securityIdentifier;
            try
            {
                // Translation asks Windows to resolve the account, so the result depends on the
                // accounts the machine can see. An unmapped name and other system errors both
                // surface as MissingWindowsGroupException with the group name.
                securityIdentifier = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));
            }
            catch (IdentityNotMappedException e)
            {
                throw new MissingWindowsGroupException(String.Format(Resources.MissingGroupFormat, groupName), groupName, e);
            }
            catch (SystemException e)
            {
                throw new MissingWindowsGroupException(String.Format(Resources.MissingGroupFormat, groupName), groupName, e);
            }
            // Stored in the standard S-1-... string form, which AuthorizationManagerBase compares
            // with possession claims ignoring case.
            WindowsGroupSid = securityIdentifier.ToString();
        }

        public void SetWindowsGroupSid(string sidString)
        {
            if (string.IsNullOrEmpty(sidString))
            {
                throw new ArgumentNullException("sidString");
            }
            
            SecurityIdentifier securityIdentifier;
            try
            {
                // Only the syntax is checked here, and a malformed string becomes
                // MissingWindowsGroupSidException.
                securityIdentifier = new SecurityIdentifier(sidString);
            }
            catch (ArgumentException e)
            {
                throw new MissingWindowsGroupSidException(
                    String.Format(Resources.InvalidGroupSidFormat, sidString), sidString, e);
            }

            // A well-formed SID must also map to an account, so a SID that resolves to no account
            // is rejected before WindowsGroupSid changes.
            VerifySecurityIdentifier(securityIdentifier);
            WindowsGroupSid = securityIdentifier.ToString();
        }

        #region private-methods

        private static void VerifySecurityIdentifier(SecurityIdentifier sid)
        {
            try
            {
                // The translated account is discarded. The call matters only for whether it
                // throws.
                NTAccount account = (NTAccount)sid.Translate(typeof(NTAccount));
            }
            catch (IdentityNotMappedException e)
            {
                string message = String.Format(Resources.UnknownGroupSidFormat, sid);
                throw new MissingWindowsGroupSidException(message, sid.ToString(), e);
            }
            catch (SystemException e)
            {
                string message = String.Format(Resources.UnknownGroupSidFormat, sid);
                // Other system errors surface here as MissingWindowsGroupException, with the SID
                // stored as its group value.
                throw new MissingWindowsGroupException(message, sid.ToString(), e);
            }
        }

        public void SetThumbprintStrings(IList<string> thumbprints)
        {
            // Each string is converted with Util.ThumbprintToHash and the whole list is replaced.
            // A null list throws from Select.
            var resultList = thumbprints.Select(Util.ThumbprintToHash).ToList();
            CertificateThumbprints = resultList;
        }
        #endregion


        #endregion
    }
}
