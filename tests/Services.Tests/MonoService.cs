using System;
using System.Diagnostics;
using System.IO;

namespace Services.Tests
{
    /// <summary>
    /// Stops a service that mono-service runs, by the process id in its lock file.
    /// </summary>
    internal static class MonoService
    {
        public static void Stop(string lockFile)
        {
            int pid;
            if (File.Exists(lockFile) && int.TryParse(File.ReadAllText(lockFile).Trim(), out pid))
            {
                try
                {
                    // mono-service stops the service (OnStop) on SIGTERM.
                    var process = Process.GetProcessById(pid);
                    Process.Start("kill", pid.ToString()).WaitForExit();
                    if (!process.WaitForExit(10000))
                    {
                        process.Kill();
                    }
                }
                catch (ArgumentException)
                {
                    // Already ended.
                }
            }
        }
    }
}
