/*
 * Records facts about the running OS and the user's culture as strings in the engine's property
 * store, one call per fact, with no state shared between the methods. The 64-bit flag written here
 * is read back by the JRE check to choose its registry path.
 */
using Obrotro.Velbelia.Common;
using System;
using System.Globalization;

namespace Obrotro.Install.Utility
{
    public class OSDetection
    {
        public static void GetIsWoW64(IVelbeliaEngine engine)
        {
            // This tests the bitness of the operating system, so a 32-bit process on a 64-bit
            // OS gets "Yes".
            if(Environment.Is64BitOperatingSystem)
            {
                // 64bit OS
                engine.PropertyStore["64bitOSDetected"] = "Yes";
            }
            else
            {
                engine.PropertyStore["64bitOSDetected"] = "No";
            }
        }

        public static void GetOSVersion(IVelbeliaEngine engine)
        {
            engine.PropertyStore["OSVersion"] = Environment.OSVersion.Version.ToString();
            // Each version part gets its own key, so version 10.0.19041.0 yields "10", "0",
            // "19041" and "0".
            engine.PropertyStore["OSVersion.Major"] = Environment.OSVersion.Version.Major.ToString();
            engine.PropertyStore["OSVersion.Minor"] = Environment.OSVersion.Version.Minor.ToString();
            engine.PropertyStore["OSVersion.Build"] = Environment.OSVersion.Version.Build.ToString();
            engine.PropertyStore["OSVersion.Revision"] = Environment.OSVersion.Version.Revision.ToString();
        }

        public static void GetCurrentCulture(IVelbeliaEngine engine)
        {
            engine.PropertyStore["CurrentCulture"] = CultureInfo.CurrentCulture.Name;
        }
    }

}
