// Stand-in for the Windows PowerShell hosting API: runs its commands, piped first to last, in the
// runspace's PowerShell 7 process, through that process's own PowerShell class, so that commands,
// scopes and errors behave there as they do in a host's runspace. Each output object comes back
// as JSON and becomes a PSObject (objects within it too; a signature as a Signature, a certificate
// as an X509Certificate2 of its public part); the errors that do not end the run go to Error as
// error records; an error that ends it is thrown as the exception PowerShell ended it with.
// Parameter values go over as PowerShell values (a certificate as its public part); an object that
// is neither a value, a list nor a dictionary goes as an object with its public properties.
// Write-Progress calls of script commands reach the host's user interface.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Script.Serialization;

namespace System.Management.Automation.Runspaces
{
    public class Pipeline : IDisposable
    {
        /// <summary>
        /// Parameter values nested deeper than this become $null, and ConvertTo-Json cuts output at
        /// this depth, unlike the real Pipeline, which hands objects over whole in process.
        /// </summary>
        private const int ObjectDepth = 4;
        private readonly Runspace runspace;

        internal Pipeline(Runspace runspace)
            : this(runspace, new CommandCollection())
        {
        }

        internal Pipeline(Runspace runspace, CommandCollection commands)
        {
            this.runspace = runspace;
            Commands = commands;
            Error = new PipelineReader<object>();
        }

        public CommandCollection Commands { get; private set; }

        public PipelineReader<object> Error { get; private set; }

        /// <summary>
        /// Each call runs the commands again, whereas the real Pipeline refuses a second Invoke.
        /// </summary>
        public Collection<PSObject> Invoke()
        {
            var output = new Collection<PSObject>();
            RuntimeException failure = null;
            foreach (string line in new List<string>(runspace.Run(BuildScript())))
            {
                failure = ReadLine(line, output) ?? failure;
            }
            if (failure != null)
            {
                throw failure;
            }
            return output;
        }

        /// <summary>
        /// Does nothing in this stub; the real Pipeline releases its resources here.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Takes in one line that the script wrote; gives the exception that ended the run, if the
        /// line tells of one.
        /// </summary>
        private RuntimeException ReadLine(string line, Collection<PSObject> output)
        {
            string kind = line.Length < 2 ? string.Empty : line.Substring(0, 2);
            string text = line.Substring(kind.Length);
            switch (kind)
            {
                case "!O":
                    // A line that the host wrote (Write-Host) can hold a marker too; an output line has its type.
                    string[] parts = text.Split(new[] { '|' }, 2);
                    if (parts.Length == 2)
                    {
                        object value = ToValue(Json().DeserializeObject(parts[1]));
                        output.Add(value == null ? null : ToPSObject(parts[0], value));
                    }
                    break;
                case "!P":
                    ReportProgress(text);
                    break;
                case "!E":
                    Error.Add(ToRuntimeException(text).ErrorRecord);
                    break;
                case "!T":
                    return ToRuntimeException(text);
            }
            return null;
        }

        private void ReportProgress(string text)
        {
            string[] parts = text.Split(new[] { '|' }, 2);
            // The activity id and source id are always 0 here, and the status text is lost,
            // because the Write-Progress that BuildScript defines writes only the percent and the
            // activity; PowerShell passes on the command's own values.
            var record = new ProgressRecord(0, parts.Length > 1 ? parts[1] : string.Empty, string.Empty);
            int percent;
            record.PercentComplete = int.TryParse(parts[0], out percent) ? percent : -1;
            if (runspace.Host != null && runspace.Host.UI != null)
            {
                runspace.Host.UI.WriteProgress(0, record);
            }
        }

        private static PSObject ToPSObject(string typeName, object value)
        {
            var properties = value as IDictionary<string, object>;
            if (typeName == typeof(Signature).FullName && properties != null)
            {
                return new PSObject(new Signature(
                    (SignatureStatus)Enum.Parse(typeof(SignatureStatus), Convert.ToString(properties["Status"])),
                    Convert.ToString(properties["StatusMessage"])));
            }
            if (typeName == typeof(X509Certificate2).FullName && value is string)
            {
                return new PSObject(new X509Certificate2(Convert.FromBase64String((string)value)));
            }
            return value as PSObject ?? new PSObject(value);
        }

        /// <summary>
        /// Turns what the JSON held into the values a PowerShell host sees: an object within another
        /// becomes a PSObject, a list an array.
        /// </summary>
        private static object ToValue(object json)
        {
            var properties = json as IDictionary<string, object>;
            if (properties != null && properties.ContainsKey("!Hashtable"))
            {
                var table = new Hashtable();
                foreach (var pair in properties.Where(pair => pair.Key != "!Hashtable"))
                {
                    table[pair.Key] = ToValue(pair.Value);
                }
                return table;
            }
            if (properties != null)
            {
                var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (var pair in properties)
                {
                    object value = ToValue(pair.Value);
                    values[pair.Key] = value is IDictionary<string, object> ? new PSObject(value) : value;
                }
                return values;
            }
            var items = json as object[];
            if (items != null)
            {
                var values = new object[items.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    object value = ToValue(items[i]);
                    values[i] = value is IDictionary<string, object> ? new PSObject(value) : value;
                }
                return values;
            }
            return json;
        }

        private static RuntimeException ToRuntimeException(string json)
        {
            var error = (IDictionary<string, object>)Json().DeserializeObject(json);
            string message = Convert.ToString(error["Message"]);
            RuntimeException exception;
            switch (Convert.ToString(error["Type"]))
            {
                // Only these three types are rebuilt; any other error becomes a plain
                // RuntimeException, where PowerShell throws the exception's own type.
                case "CommandNotFoundException":
                    exception = new CommandNotFoundException(message);
                    break;
                case "ParameterBindingException":
                    exception = new ParameterBindingException(message);
                    break;
                case "CmdletInvocationException":
                    exception = new CmdletInvocationException(message);
                    break;
                default:
                    exception = new RuntimeException(message);
                    break;
            }
            string position = error["Position"] as string;
            exception.ErrorRecord = new ErrorRecord(exception, string.IsNullOrEmpty(position) ? null : new InvocationInfo(position), message);
            return exception;
        }

        private static JavaScriptSerializer Json()
        {
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        }

        private string BuildScript()
        {
            var script = new StringBuilder();
            script.AppendLine("function global:Write-Progress { param([string]$Activity, [string]$Status, [int]$PercentComplete = -1) [Console]::Out.WriteLine('!P' + $PercentComplete + '|' + $Activity) }");
            script.AppendLine("$__smaPowerShell = [PowerShell]::Create('CurrentRunspace')");
            foreach (Command command in Commands)
            {
                script.Append("$null = $__smaPowerShell.").Append(command.IsScript ? "AddScript(" : "AddCommand(").Append(Literal(command.CommandText)).AppendLine(")");
                foreach (var parameter in command.Parameters)
                {
                    script.Append("$null = $__smaPowerShell.AddParameter(").Append(Literal(parameter.Key)).Append(", (").Append(Literal(parameter.Value, ObjectDepth)).AppendLine("))");
                }
            }
            script.AppendLine("$__smaOutput = $null; $__smaFailure = $null");
            script.AppendLine("try { $__smaOutput = $__smaPowerShell.Invoke() } catch { $__smaFailure = if ($_.Exception.InnerException) { $_.Exception.InnerException } else { $_.Exception } }");
            script.AppendLine("& {");
            script.AppendLine("  param($powerShell, $output, $failure)");
            script.AppendLine("  function Write-Record($kind, $exception, $record) {");
            script.AppendLine("    $position = if ($record -and $record.InvocationInfo) { $record.InvocationInfo.PositionMessage } else { '' }");
            script.AppendLine("    $text = if ($record) { $record.ToString() } else { $exception.Message }");
            script.AppendLine("    [Console]::Out.WriteLine($kind + (ConvertTo-Json -Compress -InputObject @{ Type = $exception.GetType().Name; Message = $text; Position = $position }))");
            script.AppendLine("  }");
            script.AppendLine("  foreach ($item in $output) {");
            script.AppendLine("    $type = if ($null -eq $item) { '' } else { $item.GetType().FullName }");
            script.AppendLine("    if ($item -is [System.Security.Cryptography.X509Certificates.X509Certificate2]) { $item = [Convert]::ToBase64String($item.RawData) }");
            // A hashtable that a custom object holds stays a hashtable (JSON alone would make it an object).
            script.AppendLine("    if ($item -is [System.Management.Automation.PSCustomObject]) { $copy = [ordered]@{}; foreach ($p in $item.PSObject.Properties) { $value = $p.Value; if ($value -is [System.Collections.IDictionary]) { $table = [ordered]@{ '!Hashtable' = $true }; foreach ($k in $value.Keys) { $table[[string]$k] = $value[$k] }; $value = $table }; $copy[$p.Name] = $value }; $item = [pscustomobject]$copy }");
            // Enums come back as their names, and an item that ConvertTo-Json cannot handle comes
            // back as its ToString text, so the host gets strings where PowerShell would give it
            // the objects.
            script.AppendLine("    $json = try { ConvertTo-Json -InputObject $item -Compress -Depth " + ObjectDepth + " -EnumsAsStrings -WarningAction SilentlyContinue -ErrorAction Stop } catch { ConvertTo-Json -InputObject $item.ToString() -Compress }");
            script.AppendLine("    [Console]::Out.WriteLine('!O' + $type + '|' + $json)");
            script.AppendLine("  }");
            script.AppendLine("  foreach ($record in $powerShell.Streams.Error) { Write-Record '!E' $record.Exception $record }");
            script.AppendLine("  if ($failure) { Write-Record '!T' $failure $(if ($failure -is [System.Management.Automation.IContainsErrorRecord]) { $failure.ErrorRecord }) }");
            script.AppendLine("} $__smaPowerShell $__smaOutput $__smaFailure");
            script.AppendLine("$__smaPowerShell.Dispose(); Remove-Variable __smaPowerShell, __smaOutput, __smaFailure");
            return script.ToString();
        }

        private static string Literal(object value)
        {
            return Literal(value, ObjectDepth);
        }

        /// <summary>
        /// Writes a value as a PowerShell expression.
        /// </summary>
        private static string Literal(object value, int depth)
        {
            if (value == null || depth < 0)
            {
                return "$null";
            }
            if (value is bool)
            {
                return (bool)value ? "$true" : "$false";
            }
            if (value is PSObject)
            {
                return Literal(((PSObject)value).BaseObject, depth);
            }
            if (value.GetType().IsPrimitive && !(value is char) || value is decimal)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (value is DateTime)
            {
                return Quote(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
            }
            if (value is string || value is Enum || value.GetType().IsValueType || value is Uri || value is Type)
            {
                return Quote(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            if (value is X509Certificate2)
            {
                return "[System.Security.Cryptography.X509Certificates.X509Certificate2]::new([Convert]::FromBase64String('" + Convert.ToBase64String(((X509Certificate2)value).RawData) + "'))";
            }
            var items = new List<string>();
            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    items.Add(Literal(entry.Key, depth - 1) + " = " + Literal(entry.Value, depth - 1));
                }
                return "@{" + string.Join("; ", items.ToArray()) + "}";
            }
            if (value is IEnumerable)
            {
                foreach (object item in (IEnumerable)value)
                {
                    items.Add("(" + Literal(item, depth - 1) + ")");
                }
                return "@(" + string.Join(",", items.ToArray()) + ")";
            }
            foreach (PropertyInfo property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                {
                    items.Add(Quote(property.Name) + " = " + Literal(property.GetValue(value, null), depth - 1));
                }
            }
            return "[pscustomobject][ordered]@{" + string.Join("; ", items.ToArray()) + "}";
        }

        private static string Quote(string text)
        {
            return "'" + text.Replace("'", "''") + "'";
        }
    }
}
