using System;
using Obrotro.Velbelia.Common;
using Microsoft.Win32;
using System.Management;

namespace Obrotro.Install.Utility
{
    public class TSSettings
    {
        private const string ResultProperty = "RemoteDesktop.Enabled";
        private const string TerminalServerKey = @"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control\Terminal Server";
        private const string DenyTSConnectionValue = "fDenyTSConnections";

        /// <summary>
        /// This method enables remote desktop and user authentication on the local machine.
        /// It enables Terminal Services connections, and then it enables NLA (Network Level 
        /// Authentication).
        /// </summary>
        /// <param name="engine"></param>
        public static void EnableSecureRemoteDesktop(IVelbeliaEngine engine)
        {
            // The result is "0" until one of the paths below succeeds, so a false return or an
            // exception reports disabled.
            engine.PropertyStore[ResultProperty] = "0";
            try
            {
                //First Check to see if Remote Desktop is already enabled.
                if( (TSSettings.RemoteDesktopAlreadyEnabled() || TSSettings.EnableRemoteDesktop()) &&
                    TSSettings.EnableUserAuthentication() )
                {
                    // "1" is reported only when Network Level Authentication is also required.
                    engine.PropertyStore[ResultProperty] = "1";
                }                
            }
            catch (Exception e)
            {
                //Set the result back to false so that installer will not crash.
                engine.PropertyStore[ResultProperty] = "0";

                // The exception is logged and the action reports "0" instead of failing the
                // install.
                VelbeliaLog.Instance.Write(LogCategory.Error, "TSSettings: Failed to enable Remote Desktop connections. {0}", e.ToString());
            }
        }

        private static bool RemoteDesktopAlreadyEnabled()
        {
            bool result = false;
            try
            {
                // This subkey value of 0 means that Incoming Terminal Services connections are allowed
                int denyConnectionValue = (int)Registry.GetValue(TerminalServerKey, DenyTSConnectionValue, 1);
                result = denyConnectionValue == 0;
            }
            catch(Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Uses the WMI class to allow Terminal Services connections.
        /// </summary>
        /// <returns>True if the operation sucessfully completes, otherwise False</returns>
        private static bool EnableRemoteDesktop()
        {
            // With no instances, the method returns false without calling anything.
            bool result = false;

            // The TerminalServices namespace exists only where the Remote Desktop WMI provider is
            // installed; connection errors go to the caller.
            ManagementScope scope = new ManagementScope(@"\root\cimv2\TerminalServices");
            ManagementPath path = new ManagementPath("Win32_TerminalServiceSetting");
            ManagementClass wmiClass = new ManagementClass(scope, path, null);

            // Each machine only has one instance of the data (singleton)
            foreach (ManagementObject mo in wmiClass.GetInstances())
            {
                ManagementBaseObject inParams = mo.GetMethodParameters("SetAllowTSConnections");
                inParams["AllowTSConnections"] = 1;

                // Invoke the method on the ManagementObject
                ManagementBaseObject outParams = mo.InvokeMethod("SetAllowTSConnections", inParams, null);

                // Check to see if the method invocation was successful
                UInt32 ret = (UInt32)outParams.Properties["ReturnValue"].Value;
                if (ret == 0)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the WMI class to enable NLA: Network Level Authentication (User Authentication)
        /// </summary>
        /// <returns>True if the operation sucessfully completes, otherwise False</returns>
        private static bool EnableUserAuthentication()
        {
            // This runs only once Terminal Services connections are allowed, because of the
            // short-circuit && in the caller.
            bool result = false;

            ManagementScope scope = new ManagementScope(@"\root\cimv2\TerminalServices");
            ManagementPath path = new ManagementPath("Win32_TSGeneralSetting");
            ManagementClass wmiClass = new ManagementClass(scope, path, null);

            // Each machine only has one instance of the data (singleton)
            foreach (ManagementObject mo in wmiClass.GetInstances())
            {
                ManagementBaseObject inParams = mo.GetMethodParameters("SetUserAuthenticationRequired");
                inParams["UserAuthenticationRequired"] = 1;

                // Invoke the method on the ManagementObject
                ManagementBaseObject outParams = mo.InvokeMethod("SetUserAuthenticationRequired", inParams, null);

                // Check to see if the method invocation was successful
                UInt32 ret = (UInt32)outParams.Properties["ReturnValue"].Value;
                if (ret == 0)
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
