/*
 * Stores application launch settings as named entries in a sorted dictionary rather than in
 * separate fields. Each property reads and writes one fixed key through getParameter and
 * setParameter. The constructor seeds every key, so no property read ever hits a missing key.
 * Subclasses can add their own entries through the protected dictionary and can intercept every
 * property write by overriding setParameter. ToString lists all entries in key order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using com.obrotro.wing.types;

namespace com.obrotro.wing {
    public abstract class CommonAppLaunchInfo {
        public string InternalName {
            // The setter rejects null and empty values, but the seeded value is null, so the
            // getter returns null until a name is assigned.
            get { return (String)getParameter(key_internalName); }
            set { 
                if (String.IsNullOrEmpty(value)) {
                    throw new ArgumentException("Internal name must be non-null and non-empty");
                }
                setParameter(key_internalName, value); 
            }
        }
        public bool? HasClientHostedApps
        {
            // These nullable flags are seeded as null and keep that value until set, so callers
            // must handle three states.
            get { bool? k = (bool?)getParameter(key_hasClientHostedApps); return k; }
            set { setParameter(key_hasClientHostedApps, value); }
        }
        public bool? UseRTWIMode
        {
            get { bool? k = (bool?)getParameter(key_useRTWIMode); return k; }
            set { setParameter(key_useRTWIMode, value); }
        }
        public bool? UseConnectionBar
        {
            get { bool? k = (bool?)getParameter(key_useConnectionBar); return k; }
            set { setParameter(key_useConnectionBar, value); }
        }
        public string FriendlyName
        {
            get { return (String)getParameter(key_friendlyName); }
            set { setParameter(key_friendlyName, value); }
        }
        public string Id
        {
            get { return (String)getParameter(key_id); }
            set { setParameter(key_id, value); }
        }
        public string PublisherName {
            get { return (String)getParameter(key_publisherName); }
            // A null value is stored as "", so PublisherName, seeded as "", never returns null.
            set { setParameter(key_publisherName, value ?? ""); }
        }
        public string NameOfSource
        {
            get { return (String)getParameter(key_nameOfSource); }
            set { 
                // Null is rejected, but an empty string is accepted and is also the seeded value.
                if (value == null) {
                    throw new ArgumentException("Farm Name must be non-null");
                }
                setParameter(key_nameOfSource, value); 
            }
        }
        public string CommandLine {
            get { return (String)getParameter(key_commandLine); }
            set { setParameter(key_commandLine, value); }
        }
        public bool ShowDesktopViewer {
            // This is an unboxing cast, so the stored value must be a boxed bool. The constructor
            // seeds false; a non-bool stored under this key through setParameter would make the
            // getter throw.
            get { bool k = (bool)getParameter(key_showDesktopViewer); return k; }
            set { setParameter(key_showDesktopViewer, value); }
        }

        private static readonly string key_internalName = "InternalName";
        private static readonly string key_friendlyName = "FriendlyName";
        private static readonly string key_publisherName = "PublisherName";
        private static readonly string key_nameOfSource = "NameOfSource";
        private static readonly string key_commandLine = "CommandLine";
        private static readonly string key_showDesktopViewer = "ShowDesktopViewer";
        private static readonly string key_id = "Id";
        private static readonly string key_hasClientHostedApps = "HasClientHostedApps";
        private static readonly string key_useRTWIMode = "UseRTWIMode";
        private static readonly string key_useConnectionBar = "UseConnectionBar";

        /// <summary>
        /// Entries are kept sorted by key, which fixes the order ToString prints them in.
        /// </summary>
        protected SortedDictionary<string, object> parameters = new SortedDictionary<String, object>();

        /// <summary>
        /// Every key is seeded here because getParameter uses the dictionary indexer, which throws
        /// KeyNotFoundException for a key that was never set.
        /// </summary>
        protected CommonAppLaunchInfo() {
            parameters[key_internalName] = null;
            parameters[key_friendlyName] = null;
            parameters[key_publisherName] = "";
            parameters[key_nameOfSource] = "";
            parameters[key_commandLine] = null;
            parameters[key_showDesktopViewer] = false;
            parameters[key_id] = null;
            parameters[key_hasClientHostedApps] = null;
            parameters[key_useRTWIMode] = null;
            parameters[key_useConnectionBar] = null;
        }

        /// <summary>
        /// Every property setter goes through this virtual method, so an override sees each write
        /// before or instead of storing it.
        /// </summary>
        protected internal virtual void setParameter(string key, object value) {
            parameters[key] = value;
        }
        protected Object getParameter(string key) {
            return parameters[key];
        }

        public override string ToString() {
            var sb = new StringBuilder("CommonAppLaunchInfo:\n");
            foreach (var k in parameters) {
                sb.Append(k.Key);
                sb.Append(": ");
                // Null values print as "(null)"; an empty string prints nothing after the colon.
                sb.Append(k.Value ?? "(null)");
                sb.Append("\n");
            }
            return sb.ToString();
        }
    }
}
