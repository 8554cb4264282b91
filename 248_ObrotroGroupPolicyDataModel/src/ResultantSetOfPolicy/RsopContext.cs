namespace Obrotro.GroupPolicy.DataModel.ResultantSetOfPolicy
{
    using System.Diagnostics.CodeAnalysis;
    using System.Security.Principal;

    /// <summary>
    /// Represents a set of data points for a RSoP operation.
    /// </summary>
    public class RsopContext
    {
        /// <summary>
        /// Gets or sets the format of the output.
        /// </summary>
        public RsopFormat Format { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we have access to the domain.
        /// </summary>
        public bool CanAccessDomain { get; set; }

        /// <summary>
        /// Gets or sets the target domain controller name if CanAccessDomain is true.
        /// </summary>
        public string DomainControllerName { get; set; }
        
        /// <summary>
        /// Gets or sets the computer identity if appropriate.
        /// </summary>
        public IdentityReference ComputerIdentity { get; set; }
        
        /// <summary>
        /// Gets or sets the scope of management of the computer if appropriate.
        /// </summary>
        public string ComputerSom { get; set; }
        
        /// <summary>
        /// Gets or sets an list of security identifiers that the computer 
        /// would be a member of if present.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public string[] ComputerSecurityGroups { get; set; }

        /// <summary>
        /// Gets or sets security filter list to use instead of applying entire GPO.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public string[] ComputerGpoFilters { get; set; }

        /// <summary>
        /// Gets or sets the security identifier of the current user.
        /// </summary>
        public IdentityReference UserIdentity { get; set; }
        
        /// <summary>
        /// Gets or sets the scope of management of the user if appropriate.
        /// </summary>
        public string UserSom { get; set; }
        
        /// <summary>
        /// Gets or sets a list of security identifiers that the user 
        /// would be a member of if present.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public string[] UserSecurityGroups { get; set; }

        /// <summary>
        /// Gets or sets security filter list to use instead of applying entire GPO.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public string[] UserGpoFilters { get; set; }

        /// <summary>
        /// Gets or sets the theoretical network site of the device. 
        /// </summary>
        public string Site { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we should ignore filters and just apply the policies.
        /// </summary>
        public bool NoGpoFilter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we should NOT call CSE specified functions.
        /// </summary>
        public bool NoCseInvoke { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a slow link should be assumed.
        /// </summary>
        public bool AssumeSlowLink { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to perform merge of loopback data.
        /// </summary>
        public bool LoopbackMerge { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to perform replace of loopback data.
        /// </summary>
        public bool LoopbackReplace { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether user WQL filters evaluate as true.
        /// </summary>
        public bool AssumeUserWqlFilterTrue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether computer WQL filters evaluate as true.
        /// </summary>
        public bool AssumeComputerWqlFilterTrue { get; set; }
    }
}
