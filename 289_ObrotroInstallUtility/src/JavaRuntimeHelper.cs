using System;
using Obrotro.Velbelia.Common;
using Microsoft.Win32;

namespace Obrotro.Install.Utility
{
    /// <summary>
    /// Reports whether a given JRE version is installed through the JREDetected and
    /// IncorrectJREDetected properties.
    /// </summary>
    public class JavaRuntimeHelper
    {
        // This method checks the registry to see if the specific JRE version is installed on the machine.
        // If the Java Runtime version number we checked doesn't match the one found, it could mean that
        // we are finding a different version of the JRE than the one we require, and we need to bring
        // the user's attention to that fact.
        public static void IsJREInstalled(IVelbeliaEngine engine, string version)
        {
            bool returnValue = false;
            RegistryKey jreKey;

            // Determine if the OS is 64bit, because the installation periodically defaults to 32bit but the
            // registry reads the correct value, so we want to ensure that we are reading information from the
            // correct registry structure
            OSDetection.GetIsWoW64(engine);

            // It returns 64bitOSDetected = Yes if it's 64bit, and 64bitOSDetected = No if it's 32bit
            string is64bitOS = "";
            // The 64bitOSDetected property is set by GetIsWoW64 just above, so this lookup
            // succeeds whenever that call has run.
            if (engine.PropertyStore.TryGetValue("64bitOSDetected", out is64bitOS))
            {
                // If the OS is 64bit, we need to update the registry key we check to determine on the JRE is installed
                if (is64bitOS == "Yes")
                {
                    // This changes the static field, so the WoW6432Node path stays in effect for
                    // every later call in the same process.
                    JavaRuntimeKeyName = @"Software\WoW6432Node\JavaSoft\Java Runtime Environment";
                }
            }

            try
            {
                jreKey = Registry.LocalMachine.OpenSubKey(JavaRuntimeKeyName, RegistryKeyPermissionCheck.ReadSubTree);
                if (jreKey != null)
                {
                    string[] subkeys = jreKey.GetSubKeyNames();
                    foreach (string subkey in subkeys)
                    {
                        // An exact, case-sensitive match against the subkey name, so "1.8" does
                        // not match "1.8.0_201".
                        if (subkey == version)
                        {
                            returnValue = true;
                            break;
                        }
                    }

                    // Print the wizard message indicating we found the correct JRE version
                    if (returnValue)
                    {
                        // A match leaves IncorrectJREDetected untouched, so a value set earlier in
                        // the session is not cleared here.
                        engine.PropertyStore["JREDetected"] = "Yes";
                    }
                    // Print the wizard message indicating that this machine has a JRE, but the version
                    // is different from the one we checked
                    else if (subkeys.Length > 0)
                    {
                        // When the key exists but has no subkeys, neither property is set and
                        // earlier values stay as they were.
                        engine.PropertyStore["JREDetected"] = "No";
                        engine.PropertyStore["IncorrectJREDetected"] = "Yes";
                    }
                }
                else
                {
                    // If we didn't find a JavaRuntime folder in the registry, we didn't find a JRE on this machine, so we need
                    // to print the wizard message that indicates this to the user
                    engine.PropertyStore["JREDetected"] = "No";
                }
            }
            catch (System.Security.SecurityException e)
            {
                // Only a security exception is handled; the property is then left unset and other
                // exceptions go to the caller.
                string error = "Encountered a security exception while attempting to read the registry to check for the JRE:"
                   + Environment.NewLine + Environment.NewLine
                   + e.Message;

                VelbeliaLog.Instance.Write(LogCategory.Error, error);
            }
        }
        
        private static string JavaRuntimeKeyName = @"Software\JavaSoft\Java Runtime Environment";
    }
}
