/*
 * Carries whether cancelling is currently enabled, as a flag fixed at construction.
 */
namespace Obrotro.WindowsInstaller
{
    public sealed class InstallerCancelStateEventArgs : InstallerEventArgs
    {
        private bool _enabled;

        public InstallerCancelStateEventArgs(bool enabled)
        {
            _enabled = enabled;
        }

        public bool Enabled
        {
            get { return _enabled; }
        }
    }
}
