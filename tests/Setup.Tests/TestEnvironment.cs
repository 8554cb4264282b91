using System;
using System.Diagnostics;
using System.IO;

namespace Setup.Tests
{
    /// <summary>
    /// What the stand-ins keep for this test process: Mono's registry in a folder of its own (set
    /// before the process first opens the registry), the msiexec stand-in on the PATH.
    /// </summary>
    internal static class TestEnvironment
    {
        static TestEnvironment()
        {
            Registry = NewFolder();
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Registry);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(RepositoryRoot, "stubs", "msiexec") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        public static string Registry { get; private set; }

        public static string BinDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static string RepositoryRoot
        {
            get
            {
                var folder = new DirectoryInfo(BinDirectory);
                while (!Directory.Exists(Path.Combine(folder.FullName, "128_ObrotroDeliveryServicesInstallSe")))
                {
                    folder = folder.Parent;
                }
                return folder.FullName;
            }
        }

        /// <summary>
        /// The server setup's program folder, built with the same configuration as this test.
        /// </summary>
        public static string ProgramFolder
        {
            get
            {
                var testOutput = new DirectoryInfo(BinDirectory.TrimEnd(Path.DirectorySeparatorChar));
                return Path.Combine(RepositoryRoot, "128_ObrotroDeliveryServicesInstallSe", "bin", testOutput.Parent.Name, testOutput.Name);
            }
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "setup-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A copy of the server setup media in the folder.
        /// </summary>
        public static string CopyMedia(string folder)
        {
            string source = Path.Combine(RepositoryRoot, "128_ObrotroDeliveryServicesInstallSe", "media");
            string target = Path.Combine(folder, "media");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return target;
        }

        /// <summary>
        /// Runs the server setup as the README does; its installer records go to the folder given.
        /// </summary>
        public static int RunSetup(string windowsInstallerRoot, params string[] args)
        {
            var start = new ProcessStartInfo("mono", "Obrotro.Velbelia.exe \"" + string.Join("\" \"", args) + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = ProgramFolder,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Registry;
            start.EnvironmentVariables["WINDOWS_INSTALLER_ROOT"] = windowsInstallerRoot;
            using (var process = Process.Start(start))
            {
                process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                }
                return process.ExitCode;
            }
        }
    }
}
