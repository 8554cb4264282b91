/*
 * Listens for "hide_startup_indicator" or "ui_started" and then signals a named system-wide
 * manual-reset event. The name is read from the "StartupIndicator.EventName" property, and
 * anything waiting on that named handle is released.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Core
{
    /// <summary>
    /// Provides the ability to listen for broadcasted events to stop/hide the application's
    /// startup indicator.
    /// </summary>
    [ExtensionInfo(ExtensionType.StartupIndicator)]
    class StartupIndicator : VelbeliaExtension
    {
        private const string extensionName = "StartupIndicator";
        /// <summary>
        /// Property store key whose value is the event name; when it is absent, Stop does nothing
        /// except log.
        /// </summary>
        private const string startupIndicatorProperty = "StartupIndicator.EventName";

        /// <summary>
        /// No setup needed; the handle is opened only when a matching event arrives.
        /// </summary>
        public override void Initialize() { }

        public override void HandleEvent(string eventName, Dictionary<string, object> eventArgs)
        {
            // Handle the valid event names
            switch (eventName)
            {
                case "hide_startup_indicator":
                case "ui_started":
                    // Either event name triggers the same signal; repeated calls are harmless
                    // because a manual-reset event simply stays set.
                    Stop();
                    break;
            }
        }

        private void Stop()
        {
            try
            {
                if (!this.Engine.PropertyStore.ContainsKey(startupIndicatorProperty))
                {
                    VelbeliaLog.Instance.Write(LogCategory.Debug, "[{0}] {1}",
                        extensionName,
                        "No event name was specified.");
                    return;
                }

                string name =  this.Engine.PropertyStore[startupIndicatorProperty];

                bool createdNew;
                // Opens the named event if it exists, otherwise creates it unsignaled; createdNew
                // reports which happened.
                EventWaitHandle loadingComplete = new EventWaitHandle(false, EventResetMode.ManualReset, name, out createdNew);

                // The handle is set only when it was opened; a handle created by this call is
                // closed without being set.
                if (!createdNew)
                {
                    // We didn't need to create the event, so we must have opened it.
                    loadingComplete.Set();
                }
                else
                {
                    VelbeliaLog.Instance.Write( LogCategory.Debug, "[{0}] {1}",extensionName,"The system event was already created.");

                }

                // Closes only this process's handle; the signaled state remains for other holders
                // of the same name.
                loadingComplete.Close();
            }
            catch (Exception ex)
            {
                // All exceptions, such as an invalid name or denied access, are logged here so
                // they never reach the broadcasting engine.
                VelbeliaLog.Instance.Write(LogCategory.Error, "[{0}] {1} Message: {2} Stack: {3}",
                    extensionName, "Exception occured trying to broadcast the system event.",
                    ex.Message,
                    ex.StackTrace
                    );
            }
        }
    }
}
