using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using WebApplication.Tests;

namespace AuthProtocols.Tests
{
    /// <summary>
    /// The parts' own build output, copied to a temporary folder to run from, and the users file of
    /// the Windows domain stand-in that the logon stand-ins read (WINDOWS_DOMAIN_USERS).
    /// </summary>
    internal static class Parts
    {
        public const string Users = "EXAMPLE\\alice:Secret1\nEXAMPLE\\bob:Secret2:disabled\n";

        public static string Copy(string part)
        {
            var bin = WebServer.Bin(part);
            var folder = Path.Combine(Path.GetTempPath(), "authprotocols-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(bin).Where(f => !f.EndsWith(".log", StringComparison.Ordinal)))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }

            File.WriteAllText(Path.Combine(folder, "users"), Users);
            return folder;
        }

        /// <summary>
        /// Points each 127.0.0.1 address of the file at the port that the map gives its old port.
        /// </summary>
        public static void SetPorts(string file, Func<int, int> port)
        {
            var text = File.ReadAllText(file);
            text = Regex.Replace(text, @"127\.0\.0\.1:(\d+)", match => "127.0.0.1:" + port(int.Parse(match.Groups[1].Value)));
            File.WriteAllText(file, text);
        }

        public static string Run(string folder, string exe, string arguments)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, exe) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = folder
            };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public static void Delete(string folder)
        {
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
