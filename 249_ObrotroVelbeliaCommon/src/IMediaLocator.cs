namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// Contract for finding installation media and saving where it is.
    /// </summary>
    public interface IMediaLocator
    {
        bool IsMediaAvailable();
        bool IsValidMediaLocation(string path);

        /// <summary>
        /// StoreMediaLocation
        /// Stores the user's media location to  the registry.
        /// </summary>
        void StoreMediaLocation(string path);
    }
}
