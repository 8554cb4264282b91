/*
 * Carries the text of one action-data message raised during an installation.
 */
namespace Obrotro.WindowsInstaller
{
    public sealed class InstallerActionDataEventArgs : InstallerEventArgs
    {
        private string _data;

        public InstallerActionDataEventArgs(string data)
        {
            // Null and empty text are both rejected, so Data is never empty.
            if (data == null)
                throw new System.ArgumentNullException("data");
            if (data.Length == 0)
                throw new System.ArgumentException(Properties.Resources.Exception_EmptyString("data"));


            _data = data;
        }

        public string Data
        {
            get { return _data; }
        }
    }
}
