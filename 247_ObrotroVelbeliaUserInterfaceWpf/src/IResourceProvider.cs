namespace Obrotro.Velbelia.UserInterface.Wpf
{
    /// <summary>
    /// This interface is used to break dependencies between the UI assembly and the
    /// Resources assembly. This way the UI assembly does not have to depend upon the
    /// resource assembly but still get access to the async resources like pictures
    /// and dynamically generated strings.
    /// </summary>
    public interface IResourceProvider
    {
        /// <summary>
        /// Maps a key used in a Binding declaration to an object.
        /// </summary>
        /// <param name="key">The key used in a binding declaration that needs to
        /// be mapped to some resource.</param>
        /// <returns>Either the resource mapped to this key, or null if none found.</returns>
        object GetResource(string key);
    }
}
