// Stand-in: a Windows Installer session as a custom action sees it. Its properties are the
// dictionary that the host hands in (a property that is not set reads as an empty string, as in
// Windows Installer); a deferred action's data is the property CustomActionData. Log lines and the
// messages a custom action sends are appended to the file that the property MsiLogFileLocation
// names (nothing is written without it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller
{
    public sealed class Session
    {
        private readonly IDictionary<string, string> properties;

        public Session(IDictionary<string, string> properties)
        {
            this.properties = properties;
        }

        public string this[string property]
        {
            get
            {
                string value;
                return properties.TryGetValue(property, out value) && value != null ? value : string.Empty;
            }
            set
            {
                properties[property] = value ?? string.Empty;
            }
        }

        public CustomActionData CustomActionData
        {
            get { return new CustomActionData(this["CustomActionData"]); }
        }

        public void Log(string msg)
        {
            string logFile = this["MsiLogFileLocation"];
            if (logFile.Length > 0)
            {
                File.AppendAllText(logFile, msg + Environment.NewLine);
            }
        }

        public void Log(string format, params object[] args)
        {
            Log(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>
        /// The host shows no progress bar or buttons: the message is logged and answered OK.
        /// </summary>
        public MessageResult Message(InstallMessage messageType, Record record)
        {
            Log(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", messageType, record));
            return MessageResult.OK;
        }
    }
}
