/*
 * Base for the installer event argument types; it adds no members of its own.
 */
using System;

namespace Obrotro.WindowsInstaller
{
    public class InstallerEventArgs : EventArgs
    {
        public InstallerEventArgs()
        {
        }
    }
}
