/*
 * Defines the data contracts for the JSON resource listing: an envelope with the user name, a
 * subscription flag, categories and resources, and one entry per resource whose DataMember names
 * fix the JSON keys. Members marked EmitDefaultValue = false are left out when they are false or
 * null, so a missing key has to be read as the default. Three comparers sort entries by Name or by
 * Position using string.CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Obrotro.Web.StoreProxy.Models.Json
{

    //
    //  These classes represent the object model describing the JSON
    //  representation of the resources returned from the proxy. 
    //

    [DataContract]
    public class EnumerationData
    {
        [DataMember(Name = "subscriptionsEnabled")]
        public bool SubscriptionsEnabled;
        [DataMember(Name = "username")]
        public string Username  ;
        [DataMember(Name = "resources")]
        public List<ResourceData> Resources = new List<ResourceData>();
        [DataMember(Name = "categories")]
        public List<string> Categories = new List<string>();
    }

    [DataContract]
    public class ResourceData
    {
        [DataMember(Name = "id")]
        public string Id;
        [DataMember(Name = "name")]
        public string Name;
        [DataMember(Name = "description")]  
        public string Description;
        /// <summary>
        /// A resource that is not recommended has no "recommended" key at all in the JSON, rather
        /// than false.
        /// </summary>
        [DataMember(Name = "recommended", EmitDefaultValue = false)]
        public bool Recommended;
        [DataMember(Name = "path")]
        public string Path;
        [DataMember(Name = "disabled", EmitDefaultValue = false)]
        public bool Disabled;
        [DataMember(Name = "iconurl")]
        public string IconUrl;
        [DataMember(Name = "launchurl")]
        public string LaunchUrl;
        /// <summary>
        /// Left out when null, so only resources that have a power-off address emit this key.
        /// </summary>
        [DataMember(Name = "poweroffurl", EmitDefaultValue = false)]
        public string PowerOffUrl;
        [DataMember(Name = "content", EmitDefaultValue = false)]
        public string ContentLocation;
        [DataMember(Name = "isdesktop", EmitDefaultValue = false)]
        public bool IsDesktop;
        [DataMember(Name = "subscriptionurl")]
        public string SubscriptionUrl;
        [DataMember(Name = "clienttypes")]
        public string[] ClientTypes;
        [DataMember(Name = "subscriptionstatus")]
        public string SubscriptionStatus;
        /// <summary>
        /// Position is a string, so positional ordering is textual, not numeric; see
        /// InternalResourceDataPositionComparer.
        /// </summary>
        [DataMember(Name = "position", EmitDefaultValue = false)]
        public string Position;
        [DataMember(Name = "playlists", EmitDefaultValue = false)]
        public string[] Playlists;
        [DataMember(Name = "requiresworkflow", EmitDefaultValue = false)]
        public bool RequiresWorkFlow;
        [DataMember(Name = "requiresvpn", EmitDefaultValue = false)]
        public bool RequiresVpn;

        [DataMember(Name = "prelaunchurl", EmitDefaultValue = false)]
        public string PreLaunchUrl;

        [DataMember(Name = "desktopassignmenttype", EmitDefaultValue = false)]
        public string DesktopAssignmentType;
        [DataMember(Name = "desktophostname", EmitDefaultValue = false)]
        public string DesktopHostName;
        [DataMember(Name = "assigndesktopurl", EmitDefaultValue = false)]
        public string AssignDesktopUrl;

        /// <summary>
        /// The shortcut URLs are omitted when null, so resources without shortcut data emit neither
        /// key.
        /// </summary>
        [DataMember(Name = "shortcuturl", EmitDefaultValue = false)]
        public string ShortcutUrl;
        [DataMember(Name = "shortcutvalidationurl", EmitDefaultValue = false)]
        public string ShortcutValidationUrl;
    }

    public class ResourceDataComparer : IComparer<ResourceData>
    {
        /// <summary>
        /// Uses string.CompareTo, which compares with the current culture. x.Name must be non-null,
        /// while a null y.Name sorts before any name.
        /// </summary>
        public int Compare(ResourceData x, ResourceData y)
        {
            return x.Name.CompareTo(y.Name);
        }
    }

    public class InternalResourceDataComparer : IComparer<InternalResourceData>
    {
        public int Compare(InternalResourceData x, InternalResourceData y)
        {
            // Orders by the wrapped JSON Name. Each argument needs a non-null JsonResourceData,
            // and x needs a non-null Name.
            return x.JsonResourceData.Name.CompareTo(y.JsonResourceData.Name);
        }
    }
    
    public class InternalResourceDataPositionComparer : IComparer<InternalResourceData>
    {
        public int Compare(InternalResourceData x, InternalResourceData y)
        {
            // The comparison is textual, so "10" sorts before "9". Every item sorted with this
            // comparer needs a non-null Position.
            return x.JsonResourceData.Position.CompareTo(y.JsonResourceData.Position);
        }
    }
}
