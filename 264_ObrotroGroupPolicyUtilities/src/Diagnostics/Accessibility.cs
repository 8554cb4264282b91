using System.Diagnostics.CodeAnalysis;

namespace Obrotro.GroupPolicy.Utilities.Diagnostics
{
    /// <summary>
    /// The accessibility of a method being traced on entry or exit.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum Accessibility
    {
        /// <summary>
        /// A public method.
        /// </summary>
        Public = 5,

        /// <summary>
        /// A protected internal method.
        /// </summary>
        ProtectedInternal = 6,

        /// <summary>
        /// An internal method.
        /// </summary>
        Internal = 7,

        /// <summary>
        /// A protected method.
        /// </summary>
        Protected = 8,

        /// <summary>
        /// A private method.
        /// </summary>
        Private = 9
    }
}
