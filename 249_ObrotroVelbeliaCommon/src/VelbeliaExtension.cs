using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Collections.ObjectModel;
using System.Security.Principal;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// Abstract class for the VELBELIA Extension.  All extension must inherit from this class.
    /// </summary>
    public abstract class VelbeliaExtension
    {
        /// <summary>
        /// List of strings used for Usage Information.
        /// </summary>
        List<string> usageInfo = new List<string>();

        /// <summary>
        /// Returns the usage information collection for the extension.
        /// </summary>
        public Collection<string> UsageInfo
        {
            // A new wrapper is returned on each call. Collection<T> wraps the list rather than
            // copying it, so items added through it land in this extension's usage list.
            get { return new Collection<string>(usageInfo); }
        }

        /// <summary>
        /// The IVelbeliaEngine for this extension.
        /// </summary>
        public IVelbeliaEngine Engine { get; set; }

        /// <summary>
        /// Initalization function.
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Event Handler for an extension
        /// NOTE: this is not a delegate or an event because we want it to have a specific named handler, and this is easier.
        /// </summary>
        /// <param name="eventName">The Event to handle.</param>
        /// <param name="eventArgs">Contains additional event data.</param>
        public abstract void HandleEvent(String eventName, Dictionary<string, object> eventArgs);
    }
}
