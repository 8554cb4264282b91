// Stand-in for the Windows PowerShell hosting API: a runspace is one PowerShell 7 process, which
// runs the runspace's pipelines one after another, so what one pipeline sets up (an imported
// module, a variable) stays for the next. pwsh is found through the PWSH variable, else in a
// .tools folder at or above the program's folder (where .ci/run installs it), else on the PATH;
// the Modules folder beside this assembly comes first in its module path.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management.Automation.Host;
using System.Text;

namespace System.Management.Automation.Runspaces
{
    public class Runspace : IDisposable
    {
        internal Runspace(PSHost host)
        {
            Host = host;
        }

        private const string EndOfOutput = "!END";
        private Process shell;

        internal PSHost Host { get; private set; }

        internal bool IsOpen
        {
            get { return shell != null; }
        }

        public void Open()
        {
            var start = new ProcessStartInfo(FindPowerShell(), "-NoLogo -NoProfile -NonInteractive -Command -")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = new UTF8Encoding(false),
                CreateNoWindow = true
            };
            string modules = Path.Combine(Path.GetDirectoryName(typeof(Runspace).Assembly.Location), "Modules");
            start.EnvironmentVariables["TERM"] = "dumb";
            start.EnvironmentVariables["PSModulePath"] = modules + Path.PathSeparator + Environment.GetEnvironmentVariable("PSModulePath");
            shell = Process.Start(start);
            // Windows PowerShell keeps a process-scope execution policy in this variable; PowerShell
            // on other systems has no execution policies and refuses to set one.
            shell.StandardInput.WriteLine("if (-not $IsWindows) { function global:Set-ExecutionPolicy { param([string]$ExecutionPolicy, [string]$Scope, [switch]$Force) $env:PSExecutionPolicyPreference = $ExecutionPolicy } }");
        }

        public void Close()
        {
            if (shell != null)
            {
                shell.StandardInput.WriteLine("exit");
                shell.StandardInput.Close();
                if (!shell.WaitForExit(10000))
                {
                    shell.Kill();
                }
                shell.Dispose();
                shell = null;
            }
        }

        /// <summary>
        /// Runs a script in the runspace's process and returns the lines it wrote.
        /// </summary>
        internal IEnumerable<string> Run(string script)
        {
            string encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(script));
            shell.StandardInput.WriteLine("try { . ([ScriptBlock]::Create([Text.Encoding]::UTF8.GetString([Convert]::FromBase64String('" + encoded + "')))) } finally { [Console]::Out.WriteLine('" + EndOfOutput + "') }");
            shell.StandardInput.Flush();
            string line;
            while ((line = shell.StandardOutput.ReadLine()) != null)
            {
                // pwsh may put terminal control sequences before what the script wrote.
                int marker = line.IndexOf('!');
                line = marker < 0 ? string.Empty : line.Substring(marker);
                if (line == EndOfOutput)
                {
                    break;
                }
                yield return line;
            }
        }

        public void Dispose()
        {
            Close();
        }

        public Pipeline CreatePipeline()
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("The runspace is not open.");
            }
            return new Pipeline(this);
        }

        internal static string FindPowerShell()
        {
            string configured = Environment.GetEnvironmentVariable("PWSH");
            if (!string.IsNullOrEmpty(configured))
            {
                return configured;
            }
            for (var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); folder != null; folder = folder.Parent)
            {
                string candidate = Path.Combine(Path.Combine(folder.FullName, ".tools"), "pwsh");
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            return "pwsh";
        }
    }
}
