// Stand-in: Windows' regedit.exe as the installer calls it. "/e file key" writes the key and its
// subkeys to a registration file (REGEDIT5 text, UTF-16); "/s [/c] file" reads one back into the
// registry: keys are created, "[-key]" deletes a key and "name"=- a value. String and dword values
// are written as such, every other kind as hex(kind) bytes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace RegEdit
{
    /// <summary>
    /// Main sends exactly three arguments led by /e to Export and one file beside /s to Import,
    /// with /c ignored; anything else prints the usage, and that, a missing key or any caught
    /// exception returns 1.
    /// </summary>
    public static class Program
    {
        private const string Header = "Windows Registry Editor Version 5.00";

        public static int Main(string[] args)
        {
            string[] switches = { "/e", "/s", "/c" };
            string[] files = args.Where(arg => !switches.Contains(arg, StringComparer.OrdinalIgnoreCase)).ToArray();
            try
            {
                // Export needs both a file and a key here, whereas regedit given /e and a file
                // alone exports the whole registry.
                if (args.Length == 3 && args[0].Equals("/e", StringComparison.OrdinalIgnoreCase))
                {
                    return Export(args[1], args[2]);
                }
                if (files.Length == 1 && args.Any(arg => arg.Equals("/s", StringComparison.OrdinalIgnoreCase)))
                {
                    Import(files[0]);
                    return 0;
                }
                Console.Error.WriteLine("regedit stand-in: regedit /e file key | regedit /s [/c] file");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("regedit stand-in: " + e.Message);
            }
            return 1;
        }

        private static int Export(string file, string keyName)
        {
            string path = keyName.Replace('/', '\\');
            using (RegistryKey key = OpenKey(path, false))
            {
                if (key == null)
                {
                    Console.Error.WriteLine("regedit stand-in: no key " + path);
                    return 1;
                }
                var text = new StringBuilder(Header + "\r\n");
                ExportKey(key, path, text);
                File.WriteAllText(file, text.ToString(), Encoding.Unicode);
            }
            return 0;
        }

        private static void ExportKey(RegistryKey key, string path, StringBuilder text)
        {
            text.Append("\r\n[").Append(path).Append("]\r\n");
            foreach (string name in key.GetValueNames())
            {
                text.Append(name.Length == 0 ? "@" : Quote(name)).Append('=').Append(Format(key.GetValueKind(name), key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames))).Append("\r\n");
            }
            foreach (string subKeyName in key.GetSubKeyNames())
            {
                using (RegistryKey subKey = key.OpenSubKey(subKeyName))
                {
                    ExportKey(subKey, path + "\\" + subKeyName, text);
                }
            }
        }

        private static string Format(RegistryValueKind kind, object value)
        {
            byte[] bytes;
            switch (kind)
            {
                case RegistryValueKind.String:
                    return Quote((string)value);
                case RegistryValueKind.DWord:
                    return "dword:" + ((uint)(int)value).ToString("x8", CultureInfo.InvariantCulture);
                case RegistryValueKind.QWord:
                    bytes = BitConverter.GetBytes((long)value);
                    break;
                case RegistryValueKind.ExpandString:
                    bytes = Encoding.Unicode.GetBytes((string)value + "\0");
                    break;
                case RegistryValueKind.MultiString:
                    bytes = Encoding.Unicode.GetBytes(string.Concat(((string[])value).Select(item => item + "\0")) + "\0");
                    break;
                default:
                    bytes = (byte[])value;
                    kind = RegistryValueKind.Binary;
                    break;
            }
            string prefix = kind == RegistryValueKind.Binary ? "hex:" : string.Format(CultureInfo.InvariantCulture, "hex({0:x}):", (int)kind);
            // All the bytes go on one line, unlike regedit, which breaks long hex data over lines
            // ending in a backslash; Import joins such lines when it reads them.
            return prefix + string.Join(",", bytes.Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
        }

        private static void Import(string file)
        {
            RegistryKey key = null;
            string[] lines = File.ReadAllText(file).Replace("\\\r\n", string.Empty).Replace("\\\n", string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            // The first line left after blank and ; lines are dropped is skipped unread, whereas
            // regedit refuses a file whose first line is not a registry file header.
            foreach (string line in lines.Select(line => line.Trim()).Where(line => line.Length > 0 && !line.StartsWith(";", StringComparison.Ordinal)).Skip(1))
            {
                if (line.StartsWith("[", StringComparison.Ordinal))
                {
                    if (key != null)
                    {
                        key.Close();
                    }
                    string path = line.Substring(1, line.Length - 2);
                    key = null;
                    if (path.StartsWith("-", StringComparison.Ordinal))
                    {
                        DeleteKey(path.Substring(1));
                    }
                    else
                    {
                        key = OpenKey(path, true);
                    }
                }
                else if (key != null)
                {
                    int nameEnd = line.StartsWith("@", StringComparison.Ordinal) ? 1 : EndOfQuoted(line);
                    string name = nameEnd == 1 ? string.Empty : Unquote(line.Substring(0, nameEnd));
                    string data = line.Substring(nameEnd + 1);
                    if (data == "-")
                    {
                        key.DeleteValue(name, false);
                    }
                    else
                    {
                        SetValue(key, name, data);
                    }
                }
            }
            if (key != null)
            {
                key.Close();
            }
        }

        private static void SetValue(RegistryKey key, string name, string data)
        {
            if (data.StartsWith("\"", StringComparison.Ordinal))
            {
                key.SetValue(name, Unquote(data), RegistryValueKind.String);
                return;
            }
            if (data.StartsWith("dword:", StringComparison.OrdinalIgnoreCase))
            {
                key.SetValue(name, unchecked((int)uint.Parse(data.Substring(6), NumberStyles.HexNumber, CultureInfo.InvariantCulture)), RegistryValueKind.DWord);
                return;
            }
            int colon = data.IndexOf(':');
            var kind = RegistryValueKind.Binary;
            if (data.StartsWith("hex(", StringComparison.OrdinalIgnoreCase))
            {
                kind = (RegistryValueKind)int.Parse(data.Substring(4, data.IndexOf(')') - 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            byte[] bytes = data.Substring(colon + 1).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(item => byte.Parse(item.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToArray();
            switch (kind)
            {
                case RegistryValueKind.QWord:
                    key.SetValue(name, BitConverter.ToInt64(bytes, 0), kind);
                    break;
                case RegistryValueKind.ExpandString:
                    key.SetValue(name, Encoding.Unicode.GetString(bytes).TrimEnd('\0'), kind);
                    break;
                case RegistryValueKind.MultiString:
                    key.SetValue(name, Encoding.Unicode.GetString(bytes).TrimEnd('\0').Split('\0'), kind);
                    break;
                default:
                    key.SetValue(name, bytes, RegistryValueKind.Binary);
                    break;
            }
        }

        private static RegistryKey OpenKey(string path, bool create)
        {
            int separator = path.IndexOf('\\');
            RegistryKey root = Root(separator < 0 ? path : path.Substring(0, separator));
            string subKey = separator < 0 ? string.Empty : path.Substring(separator + 1);
            return create ? root.CreateSubKey(subKey) : root.OpenSubKey(subKey);
        }

        private static void DeleteKey(string path)
        {
            int separator = path.IndexOf('\\');
            Root(path.Substring(0, separator)).DeleteSubKeyTree(path.Substring(separator + 1), false);
        }

        private static RegistryKey Root(string name)
        {
            // Only these four root names are known, and any other name throws
            // KeyNotFoundException, which Main reports; regedit also knows HKEY_CURRENT_CONFIG.
            var roots = new Dictionary<string, RegistryKey>(StringComparer.OrdinalIgnoreCase)
            {
                { "HKEY_LOCAL_MACHINE", Registry.LocalMachine },
                { "HKEY_CURRENT_USER", Registry.CurrentUser },
                { "HKEY_USERS", Registry.Users },
                { "HKEY_CLASSES_ROOT", Registry.ClassesRoot }
            };
            return roots[name];
        }

        private static string Quote(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static int EndOfQuoted(string line)
        {
            for (int index = 1; index < line.Length; index++)
            {
                if (line[index] == '\\')
                {
                    index++;
                }
                else if (line[index] == '"')
                {
                    return index + 1;
                }
            }
            return line.Length;
        }

        private static string Unquote(string quoted)
        {
            var value = new StringBuilder();
            for (int index = 1; index < quoted.Length - 1; index++)
            {
                if (quoted[index] == '\\')
                {
                    index++;
                }
                value.Append(quoted[index]);
            }
            return value.ToString();
        }
    }
}
