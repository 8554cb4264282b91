/*
 * Contract for culture-dependent lookup of strings, file references and objects by key.
 */
namespace Obrotro.Velbelia.Common
{
    public interface IResourceManager
    {
        string Culture { get; set; }
        string GetString(string key);
        string GetFileRef(string key);
        object GetObject(string key);
        bool ContainsKey(string key);
    }
}
