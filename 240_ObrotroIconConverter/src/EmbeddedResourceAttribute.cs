using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Obrotro.IconConverter {
    /// <summary>
    /// Names the embedded resource (its file name) that an enum value, such as an image id, stands
    /// for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class EmbeddedResourceAttribute : Attribute {
        public EmbeddedResourceAttribute(string resourceName) {
            ResourceName = resourceName;
        }

        public string ResourceName { get; private set; }

        /// <summary>
        /// The assembly that holds the resource: the one that declares the enum.
        /// </summary>
        public Assembly Assembly { get; internal set; }

        /// <summary>
        /// The bytes of the assembly's manifest resource whose name ends with ResourceName.
        /// </summary>
        public byte[] GetResourceData() {
            var name = Assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(ResourceName, StringComparison.OrdinalIgnoreCase));
            if (name == null) {
                throw new FileNotFoundException("The embedded resource " + ResourceName + " was not found in " + Assembly.FullName + ".");
            }
            using (var stream = Assembly.GetManifestResourceStream(name))
            using (var buffer = new MemoryStream()) {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }
}
