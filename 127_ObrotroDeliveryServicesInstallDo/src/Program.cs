/*
 * Installs the .NET 3.5 feature by having Windows2K8RoleInstaller install the NET-Framework-Core
 * role, after checking the Windows version and that ServerManagerCmd exists. The outcome is
 * reported only through the process exit code: 0 once the install call returns, and 1 if the
 * checks fail or any exception is thrown.
 */
using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.Install.Utils;

namespace Obrotro.DeliveryServices.Install.DotNetOn2008R2
{
    static class Program
    {
        const string DotNetRoleName = "NET-Framework-Core";

        static void Main(string[] args)
        {
            try
            {
                if (!Is2008R2AndServerManagerPresent())
                {
                    ReportError();
                    return;
                }

                InstallDotNet();
            } 
            catch (Exception e)
            {
                Trace.WriteLine("An error occured trying to install .NET 3.5:");
                Trace.WriteLine(e.Message);
                ReportError();
            }
        }

        static void InstallDotNet()
        {
            Windows2K8RoleInstaller.InstallServerRoles(new[] { DotNetRoleName });
            ReportSuccess();
        }

        static bool Is2008R2AndServerManagerPresent()
        {
            return WindowsVersionDetection.IsWindowsServer2008R2() && Windows2K8RoleInstaller.IsServerManagerPresent();
        }

        static void ReportSuccess()
        {
            // Reached only when InstallServerRoles returned without throwing.
            Environment.ExitCode = 0;
        }

        static void ReportError()
        {
            Environment.ExitCode = 1;
        }
    }
}
