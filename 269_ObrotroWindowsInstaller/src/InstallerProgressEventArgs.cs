/*
 * Carries a progress position and its total, both set once at construction.
 */
namespace Obrotro.WindowsInstaller
{
    public sealed class InstallerProgressEventArgs : InstallerEventArgs
    {
        private int _value;
        private int _total;

        /// <summary>
        /// Neither number is checked, so value may exceed total and total may be zero.
        /// </summary>
        public InstallerProgressEventArgs(int value, int total)
        {
            _value = value;
            _total = total;
        }

        public int Value
        {
            get { return _value; }
        }

        public int Total
        {
            get { return _total; }
        }
    }
}
