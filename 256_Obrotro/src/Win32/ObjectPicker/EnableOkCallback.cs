namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// Callback used by the DSOPFilter class (see below) to determine whether the "OK"-button
    /// should be enabled given a particular selection.
    /// </summary>
    /// <param name="adsPath"></param>
    /// <returns></returns>
    public delegate bool EnableOkCallback(string adsPath);
}
