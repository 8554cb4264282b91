namespace Obrotro.GroupPolicy.Schema.GpoDescriptors
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Indicates which kind of Gpo is represented.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue", Justification = "Enumerated values are inherited from win32 enum and can never be 0.")]
    internal enum GpoType
    {
        /// <summary>
        /// DomainGpo.
        /// </summary>
        DomainGpo = 0x10,

        /// <summary>
        /// File Gpo type.
        /// </summary>
        File = 0x20,

        /// <summary>
        /// Local machine gpo.
        /// </summary>
        LocalGpo = 0x30,

        /// <summary>
        /// Stream Gpo type.
        /// </summary>
        Stream = 0x60,
    }
}
