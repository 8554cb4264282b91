/*
 * Describes an action that has started: its name, its description and the time it began. All three
 * are fixed at construction.
 */
using System;

namespace Obrotro.WindowsInstaller
{
    public sealed class InstallerActionStartEventArgs : InstallerEventArgs
    {
        private string _name;
        private string _description;
        private DateTime _startTime;

        /// <summary>
        /// Name and description must each be non-null and non-empty; startTime is stored as given,
        /// with no range check.
        /// </summary>
        public InstallerActionStartEventArgs(string name, string description, DateTime startTime)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (name.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("name"));
            if (description == null)
                throw new ArgumentNullException("description");
            if (description.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("description"));

            _name = name;
            _description = description;
            _startTime = startTime;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Description
        {
            get { return _description; }
        }

        public DateTime StartTime
        {
            // StartTime keeps whatever Kind the caller's DateTime had; no conversion to local or
            // UTC time is done.
            get { return _startTime; }
        }
    }
}
