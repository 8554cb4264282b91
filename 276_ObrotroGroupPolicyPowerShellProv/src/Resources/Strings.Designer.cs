namespace Obrotro.GroupPolicy.PowerShellProvider.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3463.22465")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Strings {

        private static global::System.Resources.ResourceManager _resourceManager;

        private static global::System.Globalization.CultureInfo _culture;

        private Strings() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(_resourceManager, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.GroupPolicy.PowerShellProvider.Resources.Strings", typeof(Strings).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return _culture;
            }
            set {
                _culture = value;
            }
        }

        /// <summary>
        /// Replacement for string.Format that uses the culture specified by Culture rather than the current culture.
        /// </summary>
        public static string Format(string format, params object[] args) {
            return string.Format(_culture, format, args);
        }

        /// <summary>
        ///   Looks up a localized string similar to The setting {0} is not installed on this computer. Copy it anyway?.
        /// </summary>
        public static string CopyUninstalledSetting(string name) {
            return Format(Raw.CopyUninstalledSetting, name);
        }

        /// <summary>
        ///   Looks up a localized string similar to Enumeration {0}.
        /// </summary>
        public static string Enumeration(string typeName) {
            return Format(Raw.Enumeration, typeName);
        }

        /// <summary>
        ///   Looks up a localized string similar to The property {0} cannot be cleared..
        /// </summary>
        public static string ErrorClearPropertyInvalid(string property) {
            return Format(Raw.ErrorClearPropertyInvalid, property);
        }

        /// <summary>
        ///   Looks up a localized string similar to The property {0} does not exist..
        /// </summary>
        public static string ErrorClearPropertyUnknown(string property) {
            return Format(Raw.ErrorClearPropertyUnknown, property);
        }

        /// <summary>
        ///   Looks up a localized string similar to The destination {0} already exists..
        /// </summary>
        public static string ErrorCopyDestinationExists(string destination) {
            return Format(Raw.ErrorCopyDestinationExists, destination);
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} cannot be copied to {1}..
        /// </summary>
        public static string ErrorCopyInvalidDestination(string source, string destination) {
            return Format(Raw.ErrorCopyInvalidDestination, source, destination);
        }

        /// <summary>
        ///   Looks up a localized string similar to A filter of type {0} cannot be copied there..
        /// </summary>
        public static string ErrorCopyInvalidFilterType(string filterType) {
            return Format(Raw.ErrorCopyInvalidFilterType, filterType);
        }

        /// <summary>
        ///   Looks up a localized string similar to Policies of {0} cannot be copied to {1}..
        /// </summary>
        public static string ErrorCopyInvalidPhase(string source, string destination) {
            return Format(Raw.ErrorCopyInvalidPhase, source, destination);
        }

        /// <summary>
        ///   Looks up a localized string similar to The drive {0} does not exist..
        /// </summary>
        public static string ErrorDriveNotFound(string drive) {
            return Format(Raw.ErrorDriveNotFound, drive);
        }

        /// <summary>
        ///   Looks up a localized string similar to The file for template {0} already exists. Use -Force to overwrite it..
        /// </summary>
        public static string ErrorFileExists(string name) {
            return Format(Raw.ErrorFileExists, name);
        }

        /// <summary>
        ///   Looks up a localized string similar to An item named {0} already exists..
        /// </summary>
        public static string ErrorItemExists(string name) {
            return Format(Raw.ErrorItemExists, name);
        }

        /// <summary>
        ///   Looks up a localized string similar to The name of a new item cannot contain wildcard characters..
        /// </summary>
        public static string ErrorNewItemInvalidName {
            get {
                return Raw.ErrorNewItemInvalidName;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The value is not valid for this filter..
        /// </summary>
        public static string ErrorNewItemInvalidValueFilter {
            get {
                return Raw.ErrorNewItemInvalidValueFilter;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A new policy takes no value..
        /// </summary>
        public static string ErrorNewItemInvalidValueFilterSet {
            get {
                return Raw.ErrorNewItemInvalidValueFilterSet;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Specify the type of filter with -ItemType..
        /// </summary>
        public static string ErrorNewItemItemTypeNotSet {
            get {
                return Raw.ErrorNewItemItemTypeNotSet;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown filter type. The filter types are: {0}.
        /// </summary>
        public static string ErrorNewItemUnknownFilterType(string filterTypes) {
            return Format(Raw.ErrorNewItemUnknownFilterType, filterTypes);
        }

        /// <summary>
        ///   Looks up a localized string similar to The property {0} does not exist at {1}..
        /// </summary>
        public static string ErrorPropertyNotFound(string property, string path) {
            return Format(Raw.ErrorPropertyNotFound, property, path);
        }

        /// <summary>
        ///   Looks up a localized string similar to The property {0} is read-only..
        /// </summary>
        public static string ErrorPropertyReadOnly(string property) {
            return Format(Raw.ErrorPropertyReadOnly, property);
        }

        /// <summary>
        ///   Looks up a localized string similar to The Unfiltered policy cannot be removed..
        /// </summary>
        public static string ErrorRemoveItemUnfiltered {
            get {
                return Raw.ErrorRemoveItemUnfiltered;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The Unfiltered policy cannot be renamed..
        /// </summary>
        public static string ErrorRenameItemUnfiltered {
            get {
                return Raw.ErrorRenameItemUnfiltered;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The template {0} does not exist..
        /// </summary>
        public static string ErrorTemplateNotFound(string name) {
            return Format(Raw.ErrorTemplateNotFound, name);
        }

        /// <summary>
        ///   Looks up a localized string similar to Template {0} to {1}.
        /// </summary>
        public static string ExportTarget(string name, string path) {
            return Format(Raw.ExportTarget, name, path);
        }

        /// <summary>
        ///   Looks up a localized string similar to Export template.
        /// </summary>
        public static string ExportTemplate {
            get {
                return Raw.ExportTemplate;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import template.
        /// </summary>
        public static string ImportTemplate {
            get {
                return Raw.ImportTemplate;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Saving the policies..
        /// </summary>
        public static string VerboseSaving {
            get {
                return Raw.VerboseSaving;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The policies were saved in {0} ms..
        /// </summary>
        public static string VerboseSavingFinished(long milliseconds) {
            return Format(Raw.VerboseSavingFinished, milliseconds);
        }

        /// <summary>
        ///   The resource strings as they are stored, without formatting.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3463.22465")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public class Raw {

            private Raw() {
            }

            public static string CopyUninstalledSetting {
                get {
                    return ResourceManager.GetString("CopyUninstalledSetting", _culture);
                }
            }

            public static string Enumeration {
                get {
                    return ResourceManager.GetString("Enumeration", _culture);
                }
            }

            public static string ErrorClearPropertyInvalid {
                get {
                    return ResourceManager.GetString("ErrorClearPropertyInvalid", _culture);
                }
            }

            public static string ErrorClearPropertyUnknown {
                get {
                    return ResourceManager.GetString("ErrorClearPropertyUnknown", _culture);
                }
            }

            public static string ErrorCopyDestinationExists {
                get {
                    return ResourceManager.GetString("ErrorCopyDestinationExists", _culture);
                }
            }

            public static string ErrorCopyInvalidDestination {
                get {
                    return ResourceManager.GetString("ErrorCopyInvalidDestination", _culture);
                }
            }

            public static string ErrorCopyInvalidFilterType {
                get {
                    return ResourceManager.GetString("ErrorCopyInvalidFilterType", _culture);
                }
            }

            public static string ErrorCopyInvalidPhase {
                get {
                    return ResourceManager.GetString("ErrorCopyInvalidPhase", _culture);
                }
            }

            public static string ErrorDriveNotFound {
                get {
                    return ResourceManager.GetString("ErrorDriveNotFound", _culture);
                }
            }

            public static string ErrorFileExists {
                get {
                    return ResourceManager.GetString("ErrorFileExists", _culture);
                }
            }

            public static string ErrorItemExists {
                get {
                    return ResourceManager.GetString("ErrorItemExists", _culture);
                }
            }

            public static string ErrorNewItemInvalidName {
                get {
                    return ResourceManager.GetString("ErrorNewItemInvalidName", _culture);
                }
            }

            public static string ErrorNewItemInvalidValueFilter {
                get {
                    return ResourceManager.GetString("ErrorNewItemInvalidValueFilter", _culture);
                }
            }

            public static string ErrorNewItemInvalidValueFilterSet {
                get {
                    return ResourceManager.GetString("ErrorNewItemInvalidValueFilterSet", _culture);
                }
            }

            public static string ErrorNewItemItemTypeNotSet {
                get {
                    return ResourceManager.GetString("ErrorNewItemItemTypeNotSet", _culture);
                }
            }

            public static string ErrorNewItemUnknownFilterType {
                get {
                    return ResourceManager.GetString("ErrorNewItemUnknownFilterType", _culture);
                }
            }

            public static string ErrorPropertyNotFound {
                get {
                    return ResourceManager.GetString("ErrorPropertyNotFound", _culture);
                }
            }

            public static string ErrorPropertyReadOnly {
                get {
                    return ResourceManager.GetString("ErrorPropertyReadOnly", _culture);
                }
            }

            public static string ErrorRemoveItemUnfiltered {
                get {
                    return ResourceManager.GetString("ErrorRemoveItemUnfiltered", _culture);
                }
            }

            public static string ErrorRenameItemUnfiltered {
                get {
                    return ResourceManager.GetString("ErrorRenameItemUnfiltered", _culture);
                }
            }

            public static string ErrorTemplateNotFound {
                get {
                    return ResourceManager.GetString("ErrorTemplateNotFound", _culture);
                }
            }

            public static string ExportTarget {
                get {
                    return ResourceManager.GetString("ExportTarget", _culture);
                }
            }

            public static string ExportTemplate {
                get {
                    return ResourceManager.GetString("ExportTemplate", _culture);
                }
            }

            public static string ImportTemplate {
                get {
                    return ResourceManager.GetString("ImportTemplate", _culture);
                }
            }

            public static string VerboseSaving {
                get {
                    return ResourceManager.GetString("VerboseSaving", _culture);
                }
            }

            public static string VerboseSavingFinished {
                get {
                    return ResourceManager.GetString("VerboseSavingFinished", _culture);
                }
            }
        }
    }
}
