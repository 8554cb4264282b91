/*
 * Finds the computer's domain name and stores it in the engine's property store under
 * ComputerDomainName. GetDomainName first asks Active Directory for the computer's domain. Only
 * when that throws AuthenticationException does it fall back to a WMI query of
 * Win32_ComputerSystem. Handled failures are logged and leave the stored value empty, so a machine
 * outside a domain, or one whose domain controller cannot be reached, ends with an empty string.
 */
using System;
using System.DirectoryServices.ActiveDirectory;
using System.Management;
using System.Security.Authentication;
using Obrotro.Velbelia.Common;

namespace Obrotro.Install.Utility
{
    public class DomainHelper
    {
        private const string DomainNameProperty = "ComputerDomainName";
        private const string LoggingName = "Obrotro.Install.Utility.DomainHelper";

        public static void GetDomainName(IVelbeliaEngine engine)
        {
            // Starts empty so that any handled failure below still leads to an empty name being
            // stored rather than no write at all.
            string domainName = string.Empty;
            try
            {
                domainName = GetDomainNameDS();
            }
            catch (ActiveDirectoryServerDownException dex)
            {
                //Will return empty domain if ActiveDirectory Server is down
                VelbeliaLog.Instance.Write(LogCategory.Trace, "[{0}] Message: {1} {2}", new object[] { LoggingName, "Active directory could not be contacted.", dex.Message });
            }
            catch (ActiveDirectoryObjectNotFoundException dex1)
            {
                //Not a member of a domain
                VelbeliaLog.Instance.Write(LogCategory.Trace, "[{0}] {1} Message: {2}", new object[] { LoggingName, "The computer was not part of a domain.", dex1.Message });
            }
            catch (AuthenticationException dex2)
            {
                //User was not logged in as a domain account and the Computer.GetDomain()
                //function throws an AuthenticationException.  So revert to doing a WMI 
                //lookup
                VelbeliaLog.Instance.Write(LogCategory.Trace, "[{0}] {1} Message: {2}.", new Object[] { LoggingName, "User not logged in as domain member, trying WMI lookup.", dex2.Message });
                // An exception other than ManagementException raised in this block is not caught
                // by the later catch clauses, so it leaves the method before the property is
                // written.
                try
                {
                    domainName = GetDomainNameWMI();
                }
                catch (ManagementException dex3)
                {
                    VelbeliaLog.Instance.Write(LogCategory.Warning, "[{0}] {1} Message: {2}. Stack Trace = {3}.", new Object[] { LoggingName, "WMI Failed Computer Domain Lookup.", dex3.Message, dex3.StackTrace });
                }
            }
            catch (Exception ex)
            {
                VelbeliaLog.Instance.Write(LogCategory.Error, "[{0}] {1} Message: {2}. Stack Trace = {3}.", new Object[] { LoggingName, "Unhandled Exception.", ex.Message, ex.StackTrace });
            }

            // Reached after each caught exception as well as on success, so handled failures still
            // store whatever name was found, or the empty default.
            engine.PropertyStore[DomainNameProperty] = domainName;
        }


        private static string GetDomainNameDS()
        {
            Domain domain = Domain.GetComputerDomain();
            return domain.Name;
        }

        public static string GetDomainNameWMI()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");
            ManagementObjectCollection szCollection = searcher.Get();
            foreach (ManagementObject szItem in szCollection)
            {
                // Only an instance flagged as joined to a domain yields a name, and the first such
                // instance wins; with none, an empty string is returned.
                if ((bool)szItem["PartOfDomain"])
                    return (string)szItem["Domain"];
            }

            return "";
        }
    }
}
