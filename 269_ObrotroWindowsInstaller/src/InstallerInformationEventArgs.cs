/*
 * Carries one informational text message for installer events, fixed at construction.
 */
using System;

namespace Obrotro.WindowsInstaller
{
    public sealed class InstallerInformationEventArgs : InstallerEventArgs
    {
        private string _text;

        public InstallerInformationEventArgs(string text)
        {
            // Null and empty text are both rejected, so Text is never empty.
            if (text == null)
                throw new ArgumentNullException("text");
            if (text.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("text"));

            _text = text;
        }

        public string Text
        {
            get { return _text; }
        }
    }
}
