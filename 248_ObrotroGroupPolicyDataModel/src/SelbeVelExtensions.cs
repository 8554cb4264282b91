/*
 * Extension helpers for the ScriptingLib document model. They get or create groups, metadata
 * strings, settings and parameters, order groups, read the phase and external names from metadata,
 * and apply a reversible hex encoding to group names. Helpers that take a ComDisposer register the
 * objects they fetch with it. EnsureGroup on a document and EnsureSetting release their
 * collections themselves, and the group or setting they return is not registered.
 */
namespace Obrotro.GroupPolicy.DataModel
{
    using System.Globalization;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using Obrotro.GroupPolicy.Filters;
    using Obrotro.GroupPolicy.Utilities;
    using ScriptingLib;

    internal static class SelbeVelExtensions
    {
        public static IGPFGroup EnsureGroup(this IGPFDocument doc, string name)
        {
            var groups = doc.Groups;
            try
            {
                // Top-level groups use depth 0.
                var encoded = EncodeName(name, 0);
                // Get-or-create: an existing group with this encoded name is reused.
                return groups[encoded] ?? doc.CreateGroup(encoded);
            }
            finally
            {
                // Only the collection is released here; the returned group is left to the caller.
                ComDisposer.Release(groups);
            }
        }

        public static IGPFGroup EnsureGroup(this IGPFGroup parent, ComDisposer com, string name, int depth)
        {
            var encoded = EncodeName(name, depth);
            var groups = com.Add(parent.Groups);
            // Both the collection and the group are registered with com.
            return com.Add(groups[encoded] ?? parent.CreateGroup(encoded));
        }

        /// <summary>
        /// Gets or creates the entry by name and then overwrites its text, so a new entry starts
        /// empty. The group and setting overloads below work the same way.
        /// </summary>
        public static void EnsureMetaData(this IGPFDocument doc, ComDisposer com, string name, string value)
        {
            var metaDatas = com.Add(doc.MetaData);
            var metaData = com.Add(metaDatas[name] ?? doc.CreateMetaDataString(name, string.Empty));
            metaData.Text = value;
        }

        public static void EnsureMetaData(this IGPFGroup group, ComDisposer com, string name, string value)
        {
            var metaDatas = com.Add(group.MetaData);
            var metaData = com.Add(metaDatas[name] ?? group.CreateMetaDataString(name, string.Empty));
            metaData.Text = value;
        }

        public static void EnsureMetaData(this IGPFSetting setting, ComDisposer com, string name, string value)
        {
            var metaDatas = com.Add(setting.MetaData);
            var metaData = com.Add(metaDatas[name] ?? setting.CreateMetaDataString(name, string.Empty));
            metaData.Text = value;
        }

        public static IGPFSetting EnsureSetting(this IGPFGroup group, string name, IGPFObjectType type)
        {
            // The settings collection is released when the block ends. The returned setting is not
            // registered and is left to the caller.
            using (var com = new ComDisposer())
            {
                var settings = com.Add(group.Settings);
                return settings[name] ?? group.CreateSetting(name, type);
            }
        }

        public static IGPFParameter EnsureParameter(this IGPFInput input, ComDisposer com, string name)
        {
            var paramCollection = com.Add(input.Parameters);
            return com.Add(paramCollection[name] ?? input.CreateParameter(name));
        }

        public static void EnsureGroupPriority(this IGPFDocument doc, ComDisposer com, IGPFGroup group, int priority)
        {
            var groupCollection = com.Add(doc.Groups);
            // Uses the positional indexer. The group is inserted only when the entry already at
            // that position has a different name, so saving in place leaves the order unchanged.
            var existing = com.Add(groupCollection[priority]);
            if (existing.Name != group.Name)
            {
                groupCollection.Insert(priority, group);
            }
        }

        public static Phase GetPhase(this IGPFGroup group)
        {
            using (var com = new ComDisposer())
            {
                foreach (var md in com.Unwrap<IGPFMetaDataString>(group.MetaData))
                {
                    // The first Phase entry wins, and Enum.Parse throws on text that names no
                    // Phase member.
                    if (md.Name.Equals("Phase", System.StringComparison.OrdinalIgnoreCase))
                    {
                        return (Phase)System.Enum.Parse(typeof(Phase), md.Text);
                    }
                }
            }

            // Without a Phase entry, the result is the zero value of Phase.
            return 0;
        }

        public static string ExternalName(this IGPFObjectType objectType)
        {
            using (var com = new ComDisposer())
            {
                foreach (var md in com.Unwrap<IGPFMetaDataString>(objectType.MetaData))
                {
                    if (md.Name.Equals("ExternalName", System.StringComparison.OrdinalIgnoreCase))
                    {
                        return md.Text;
                    }
                }
            }

            // Falls back to the type's own name.
            return objectType.Name;
        }

        public static string FullInternalName(this IGPFObjectType objectType)
        {
            return objectType.Namespace + '.' + objectType.Name;
        }

        public static string FullExternalName(this IGPFObjectType objectType)
        {
            return objectType.Namespace + '.' + objectType.ExternalName();
        }

        public static string GetBaseEncodedName(this IGPFGroup group)
        {
            var name = group.Name;
            // Takes the text after the last underscore. A name with no underscore is returned
            // whole, because LastIndexOf gives -1. For ctxgroup_01_4142 the result is 4142.
            return name.Substring(name.LastIndexOf('_') + 1);
        }

        public static string DecodeName(this IGPFGroup parent)
        {
            return DecodeName(parent.GetBaseEncodedName());
        }

        internal static string DecodeName(string encoded)
        {
            return Encoding.UTF8.GetString(FromHex(encoded));
        }

        internal static string EncodeName(string name, int depth)
        {
            // Example: name AB at depth 1 gives bytes 0x41 0x42 and the name ctxgroup_01_4142. Hex
            // digits contain no underscore, so GetBaseEncodedName recovers the hex part whatever
            // characters the name holds.
            return string.Format(CultureInfo.InvariantCulture, "ctxgroup_{0:D2}_{1}", depth, ToHex(Encoding.UTF8.GetBytes(name)));
        }

        private static string ToHex(byte[] bytes)
        {
            // Writes two lowercase hex digits per byte.
            return string.Join(string.Empty, bytes.Select(b => b.ToString("x2", CultureInfo.InvariantCulture)).ToArray());
        }

        private static byte[] FromHex(string s)
        {
            // Expects an even number of hex digits. With an odd length the last Substring throws,
            // and a non-hex pair makes byte.Parse throw.
            byte[] bytes = new byte[s.Length / 2];
            for (int i = 0, ii = 0; i < s.Length; i += 2, ii++)
            {
                bytes[ii] = byte.Parse(s.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return bytes;
        }
    }
}
