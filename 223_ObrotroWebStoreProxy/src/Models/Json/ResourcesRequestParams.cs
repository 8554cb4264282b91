/*
 * Data contract for the JSON parameters of a resources request: a format string and the list of
 * detail sets to include.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.Web.StoreProxy.Models.Json
{
    [DataContract]
    public class ResourcesRequestParams
    {
        [DataMember(Name = "format")]
        public string Format { get; set; }
        [DataMember(Name = "resourceDetails")]
        public List<ResourceDetails> ResourceDetails { get; set; }
    }

    /// <summary>
    /// With no explicit values, Core is 0 and AppShortcuts is 1; reordering the members changes any
    /// numeric form.
    /// </summary>
    public enum ResourceDetails
    {
        Core,
        AppShortcuts
    }
}
