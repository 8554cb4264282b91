// Stand-in: the local machine registry on a machine that has none. A key is a folder and a value is
// a file holding its text, under the folder that WINDOWS_REGISTRY_ROOT names (by default
// WindowsRegistry in the user's local application data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WindowsRegistry
{
    public static class LocalMachineStore
    {
        public const string RootVariable = "WINDOWS_REGISTRY_ROOT";

        public static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable(RootVariable);
                return string.IsNullOrEmpty(root)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WindowsRegistry")
                    : root;
            }
        }

        /// <summary>
        /// The value's text, or null when the key or the value does not exist.
        /// </summary>
        public static string GetValue(string keyPath, string name)
        {
            string file = ValuePath(keyPath, name);
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        public static void SetValue(string keyPath, string name, string value)
        {
            Directory.CreateDirectory(KeyPath(keyPath));
            File.WriteAllText(ValuePath(keyPath, name), value);
        }

        /// <summary>
        /// The names of the key's values; empty when the key does not exist.
        /// </summary>
        public static IList<string> GetValueNames(string keyPath)
        {
            string key = KeyPath(keyPath);
            return Directory.Exists(key) ? Directory.GetFiles(key).Select(Path.GetFileName).ToList() : new List<string>();
        }

        private static string KeyPath(string keyPath)
        {
            return Path.Combine(new[] { Root }.Concat(keyPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        private static string ValuePath(string keyPath, string name)
        {
            return Path.Combine(KeyPath(keyPath), name);
        }
    }
}
