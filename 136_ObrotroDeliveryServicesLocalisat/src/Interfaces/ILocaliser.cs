namespace Obrotro.DeliveryServices.Localisation.Interfaces
{
    /// <summary>
    /// Looks up strings in the cultures that it was created for.
    /// </summary>
    public interface ILocaliser
    {
        string GetString(string key);

        string GetString(string key, params object[] parameters);
    }
}
