namespace Obrotro.Win32.ObjectPicker;

/// <summary>
/// Called so the user can enable or disable the Select button. The owner is the only one aware of whether somthing
/// has been selected.
/// </summary>
/// <param name="adsPath">The path of the selected object, or null if no selection has been made</param>
/// <returns>true if the button should be enabled, false if the button should be disabled.</returns>
public delegate bool EnableOkCallback(string adsPath);
