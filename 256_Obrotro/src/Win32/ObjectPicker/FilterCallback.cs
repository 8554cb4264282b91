namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// Callback used by the DSOPFilter class (see below) to determine whether a given object should
    /// be displayed in the results (or added to the selection if the user decides to select it).
    /// </summary>
    /// <param name="adsPath"></param>
    /// <param name="displayName"></param>
    /// <param name="objectClass"></param>
    public delegate bool FilterCallback(string adsPath, string displayName, string objectClass);
}
