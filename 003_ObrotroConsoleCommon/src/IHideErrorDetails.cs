namespace Obrotro.Console.Common
{
    /// <summary>
    /// Tells whether it wants to hide error details
    /// </summary>
    public interface IHideErrorDetails
    {
        /// <summary>
        /// Only a getter is declared, so the implementing type alone decides the value.
        /// </summary>
        bool HideErrorDetails { get; }
    }
}
