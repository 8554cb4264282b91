namespace Obrotro.Win32.ObjectPicker;

/// <summary>
/// Called so the user can filter to display certain types of objects.
/// </summary>
/// <param name="displayName">The display name of the object being evaluated.</param>
/// <param name="adsPath">The path of the object being evaluated.</param>
/// <param name="objectClass">The class of the object being evaluated.</param>
/// <returns>true if the item will be displayed, false if the item will be hidden.</returns>
public delegate bool FilterCallback(string adsPath, string displayName, string objectClass);
