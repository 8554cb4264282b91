namespace Obrotro.Win32.ObjectPicker
{
    // Defined in "IAds.h" SDK header file.
    internal enum AdsFormat
    {
        /// <summary>
        /// Nothing.
        /// </summary>
        None,

        /// <summary>
        /// "domain\username".
        /// </summary>
        Windows,

        /// <summary>
        /// "domain\username" no servers.
        /// </summary>
        WindowsNoServer,

        /// <summary>
        /// "CN=username, OU=ou".
        /// </summary>
        WindowsDn,

        /// <summary>
        /// "domain\ou".
        /// </summary>
        WindowsParent,

        /// <summary>
        /// "/C=country/O=org/L=locality/CN=server/CN=username".
        /// </summary>
        X500,

        /// <summary>
        /// "/C=country/O=org/L=locality/username".
        /// </summary>
        X500NoServer,

        /// <summary>
        /// username.
        /// </summary>
        X500Dn,

        /// <summary>
        /// "/C=country/O=org/L=locality".
        /// </summary>
        X500Parent,

        /// <summary>
        /// "server".
        /// </summary>
        Server,

        /// <summary>
        /// "WinNT://server".
        /// </summary>
        Provider,

        /// <summary>
        /// "username".
        /// </summary>
        Leaf,
    }
}
