namespace Obrotro.GroupPolicy.Utilities.Diagnostics
{
    /// <summary>
    /// Trace severity levels, from the most severe (0) to the least severe (9).
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// A fatal error or severe condition that is likely to cause the product to crash or become unusable.
        /// </summary>
        Critical = 0,

        /// <summary>
        /// Used for error conditions that are likely to cause system corruption or failure.
        /// </summary>
        Urgent = 1,

        /// <summary>
        /// Used to indicate infrequent exceptions or failures that will cause infrequent but impacting/obvious effects to the end user. 
        /// </summary>
        Significant = 2,

        /// <summary>
        /// Used to indicate uncommon exceptions or failures, that will cause minor impact for the end user.  
        /// </summary>
        Important = 3,

        /// <summary>
        /// A more detailed variant of Important.
        /// </summary>
        ImportantDetailed = 4,

        /// <summary>
        /// Use for events that are likely to be generally of interest to developers.
        /// </summary>
        Informational = 5,

        /// <summary>
        /// Used for events that provide a lesser level of information.
        /// </summary>
        InformationalDetailed = 6,

        /// <summary>
        /// Used when the result of an operation is particularly important.
        /// </summary>
        Notable = 7,

        /// <summary>
        /// Used for general verbose messages for diagnostics.
        /// </summary>
        NotableDetailed = 8,

        /// <summary>
        /// Used for general verbose messages that are not important.
        /// </summary>
        Insignificant = 9
    }
}
