/*
 * Helpers shared by the service steps: one checks whether a service exists, the other runs sc.exe
 * with the given arguments, writes the command and its output to the trace, and turns a nonzero
 * exit code into an exception carrying that output.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    /// <summary>
    /// Runs the service control manager's command line (sc.exe) for the service steps.
    /// </summary>
    internal static class ServiceControlManager
    {
        public static bool IsInstalled(string serviceName)
        {
            // A null controller means no such service; a found one is disposed on return.
            using (ServiceController service = serviceName.GetService())
            {
                return service != null;
            }
        }

        public static void Run(params string[] arguments)
        {
            var start = new ProcessStartInfo("sc.exe", string.Join(" ", arguments.Select(Quote)))
                        {
                            UseShellExecute = false,
                            CreateNoWindow = true,
                            RedirectStandardOutput = true
                        };
            using (var process = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so a full pipe cannot block sc.exe
                // while this waits for it.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Trace.WriteLine(string.Format("[ServiceControlManager] sc.exe {0}: {1}", start.Arguments, output));
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(string.Format("sc.exe {0} failed with exit code {1}: {2}", start.Arguments, process.ExitCode, output));
                }
            }
        }

        private static string Quote(string argument)
        {
            // Option names ending in "=" are never quoted, others only when they contain a space:
            // "start=" stays as it is, My Service becomes "My Service".
            return argument.EndsWith("=") || !argument.Contains(" ") ? argument : "\"" + argument + "\"";
        }
    }
}
