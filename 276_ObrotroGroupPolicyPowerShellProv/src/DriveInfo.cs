using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.PowerShellProvider.PathWalking;
using Obrotro.GroupPolicy.Utilities;

namespace Obrotro.GroupPolicy.PowerShellProvider
{
    /// <summary>
    /// Encapsulates state about a GroupPolicyObject drive.
    /// </summary>
    /// <remarks>
    /// This drive doesn't just wrap a GPO - it can contain a Domain, a Site or a LocalMachine policy.
    /// </remarks>
    public class DriveInfo : PSDriveInfo
    {
        private readonly RuntimeDefinedParameterDictionary _diParams;

        /// <summary>
        /// Constructs a new DriveInfo.
        /// </summary>
        public DriveInfo(PSDriveInfo drive, RuntimeDefinedParameterDictionary diParams)
            : this(drive, GpoDescriptors.GetSupportedVersions(diParams), GpoDescriptors.CreateModel(diParams))
        {
            // The parameters are kept only so that Refresh can reload the descriptors. The
            // internal test constructor leaves them null.
            _diParams = diParams;
        }

        /// <summary>
        /// Constructs a new DriveInfo given a supported version and full model.
        /// This is internal and exists for unit tests.
        /// </summary>
        internal DriveInfo(PSDriveInfo drive, VersionToken supportedVersions, IEnumerable<IScope> scopes)
            : base(new PSDriveInfo(drive.Name, drive.Provider, CreateRoot(drive.Name, drive.Root), drive.Description, drive.Credential))
        {
            // AutoWriteBack starts out true, so changes are written back after each operation
            // unless a caller turns it off.
            this.SupportedVersions = supportedVersions;
            this.AutoWriteBack = true;
            this.Model = scopes;
        }

        /// <summary>
        /// Indicates if the drive should automatically write back every time an operation is performed that could require a write
        /// </summary>
        public bool AutoWriteBack { get; set; }

        /// <summary>
        /// Indicates if a save is needed on the provider (an error occurred, something was newed up, etc.)
        /// </summary>
        public bool SaveNeeded { get; internal set; }

        /// <summary>
        /// Writes state back to disk
        /// </summary>
        public void Save()
        {
            // All filter sets/scopes/etc. that were loaded or new'd will be saved
            foreach (IScope root in this.Model)
            {
                // Every root scope is saved, including roots that were not changed.
                root.Save();
            }

            // This is cleared only after every root saves. If a Save throws, the flag stays set.
            this.SaveNeeded = false;
        }

        /// <summary>
        /// Refreshes the drive from disk
        /// </summary>
        public void Refresh()
        {
            if (_diParams != null)
            {
                // The descriptors are refreshed before the scopes so that the scopes reload
                // against current GPO data.
                GpoDescriptors.Refresh(_diParams);
            }
            foreach (IScope root in this.Model)
            {
                // Refresh discards unsaved changes, which is why SaveNeeded is cleared afterwards.
                root.Refresh(true);
            }

            this.SaveNeeded = false;
        }

        /// <summary>
        /// The underlying model
        /// </summary>
        internal IEnumerable<IScope> Model { get; private set; }

        /// <summary>
        /// The versions supported by this drive. This is the intersection of all GPO versions listed on the command line.
        /// </summary>
        internal VersionToken SupportedVersions { get; private set; }

        /// <summary>
        /// Resolves a path
        /// </summary>
        internal void ResolvePath(string path, ModelVisitor visitor)
        {
            // The visitor takes on the drive's version filter and write-back setting before it
            // walks the model.
            visitor.SupportedVersions = this.SupportedVersions;
            visitor.AutoWriteBack = this.AutoWriteBack;
            // Empty segments are dropped, so doubled or trailing separators do no harm.
            string[] split = SplitPath(path);
            // The first segment is the drive root (for example "Pol:"). For "Pol:\Scope\Set", the
            // queue holds "Scope" and "Set".
            Model.ResolvePath(this.Name + ":" + Path.DirectorySeparatorChar, new Queue<string>(split.Skip(1)), visitor);
        }

        /// <summary>
        /// Checks to see if a path is valid
        /// </summary>
        internal bool IsValidPath(string path)
        {
            string[] split = SplitPath(path);
            // The path is split the same way as in ResolvePath, so the two methods agree on which
            // segment comes first.
            return this.Model.IsValidPath(this.SupportedVersions, new Queue<string>(split.Skip(1)));
        }

        internal void Dispose()
        {
            // Once Model is null, any later call that enumerates it throws.
            this.Model = null;
        }

        /// <summary>
        /// Path separators used to split drive paths
        /// </summary>
        internal static readonly char[] PathSeparators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

        /// <summary>
        /// Splits a path using the path separators defined in this class
        /// </summary>
        internal static string[] SplitPath(string path)
        {
            return path.Split(PathSeparators, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Creates the drive root, prefixed with the drive name and volume separator
        /// </summary>
        private static string CreateRoot(string name, string userRoot)
        {
            // Everything up to the last colon is discarded. For example, "X:Foo" becomes "Foo" and
            // "Foo" stays "Foo".
            string rtn = userRoot.Split(':').Last();
            // The name check ignores case. Because the text after the last colon is taken, this
            // branch only skips the prefix when the name is empty, so for example "Pol" with "Foo"
            // gives "Pol:Foo".
            if (!rtn.StartsWith(name + ':', System.StringComparison.OrdinalIgnoreCase))
            {
                rtn = name + ':' + rtn;
            }
            return rtn;
        }
    }
}
