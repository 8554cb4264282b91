// Stand-in for the Windows PowerShell hosting API: runs its commands, piped first to last, in the
// runspace's PowerShell 7 process. Each output object comes back as JSON and becomes a PSObject; error
// records go to Error, except a command that is not found or a parameter that does not bind, which
// end the pipeline with that exception, as Windows PowerShell does. Write-Progress calls of script
// commands reach the host's user interface.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Web.Script.Serialization;

namespace System.Management.Automation.Runspaces
{
    public class Pipeline : IDisposable
    {
        private readonly Runspace runspace;

        internal Pipeline(Runspace runspace)
        {
            this.runspace = runspace;
            Commands = new CommandCollection();
            Error = new PipelineReader<object>();
        }

        public CommandCollection Commands { get; private set; }

        public PipelineReader<object> Error { get; private set; }

        public Collection<PSObject> Invoke()
        {
            var output = new Collection<PSObject>();
            var lines = new List<string>(runspace.Run(BuildScript()));
            foreach (string line in lines)
            {
                ReadLine(line, output);
            }
            return output;
        }

        public void Dispose()
        {
        }

        private void ReadLine(string line, Collection<PSObject> output)
        {
            if (line.StartsWith("!O", StringComparison.Ordinal))
            {
                output.Add(new PSObject(new JavaScriptSerializer().DeserializeObject(line.Substring(2))));
            }
            else if (line.StartsWith("!P", StringComparison.Ordinal))
            {
                string[] parts = line.Substring(2).Split(new[] { '|' }, 2);
                var record = new ProgressRecord(0, parts.Length > 1 ? parts[1] : string.Empty, string.Empty);
                int percent;
                record.PercentComplete = int.TryParse(parts[0], out percent) ? percent : -1;
                if (runspace.Host != null && runspace.Host.UI != null)
                {
                    runspace.Host.UI.WriteProgress(0, record);
                }
            }
            else if (line.StartsWith("!E", StringComparison.Ordinal))
            {
                string[] parts = line.Substring(2).Split(new[] { '|' }, 2);
                string message = parts.Length > 1 ? parts[1] : string.Empty;
                switch (parts[0])
                {
                    case "CommandNotFoundException":
                        throw new CommandNotFoundException(message);
                    case "ParameterBindingException":
                        throw new ParameterBindingException(message);
                    default:
                        Error.Add(message);
                        break;
                }
            }
        }

        private string BuildScript()
        {
            var script = new StringBuilder();
            script.AppendLine("function global:Write-Progress { param([string]$Activity, [string]$Status, [int]$PercentComplete = -1) [Console]::Out.WriteLine('!P' + $PercentComplete + '|' + $Activity) }");
            script.Append("& { ");
            for (int i = 0; i < Commands.Count; i++)
            {
                if (i > 0)
                {
                    script.Append(" | ");
                }
                script.Append(Commands[i].CommandText);
                foreach (var parameter in Commands[i].Parameters)
                {
                    script.Append(" -").Append(parameter.Key).Append(':').Append(Literal(parameter.Value));
                }
            }
            script.AppendLine(" } 2>&1 | ForEach-Object {");
            script.AppendLine("  if ($_ -is [System.Management.Automation.ErrorRecord]) { [Console]::Out.WriteLine('!E' + $_.Exception.GetType().Name + '|' + ($_.ToString() -replace '[\\r\\n]+', ' ')) }");
            script.AppendLine("  else { [Console]::Out.WriteLine('!O' + (ConvertTo-Json -InputObject $_ -Compress -Depth 2)) }");
            script.AppendLine("}");
            return script.ToString();
        }

        private static string Literal(object value)
        {
            if (value == null)
            {
                return "$null";
            }
            if (value is bool)
            {
                return (bool)value ? "$true" : "$false";
            }
            if (value is int || value is long || value is double)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (!(value is string) && value is IEnumerable)
            {
                var items = new List<string>();
                foreach (object item in (IEnumerable)value)
                {
                    items.Add(Literal(item));
                }
                return "@(" + string.Join(",", items.ToArray()) + ")";
            }
            return "'" + value.ToString().Replace("'", "''") + "'";
        }
    }
}
