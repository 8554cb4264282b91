/*
 * Bridges the installer engine and the setup window. HandleEvent turns engine events into this
 * object's events, and the window's calls to BeginInstall, Cancel and the progress methods act on
 * the engine's property store or raise further events. RunInstall runs on its own thread: it
 * broadcasts an execute event naming the sequence and reads back the Result left in the same
 * dictionary. It then reports success or raises OnError, and finally raises OnShutdown on that
 * worker thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Obrotro.Velbelia.Common;

namespace Obrotro.DeliveryServices.Install.ServerSetup
{
    /// <summary>
    /// The server setup's user interface extension of the installer engine, and the context that
    /// its screens run the install through. Unless the command line is silent, Run shows the setup
    /// window and returns when it closes. BeginInstall runs the workflow sequence that the
    /// InstallMode property names ("Install" when it is not set) on a worker thread; progress,
    /// errors, reboot requests, message boxes and the end of the run are raised as the context's
    /// events.
    /// </summary>
    [ExtensionInfo(ExtensionType.UserInterface)]
    public class SetupUserInterface : VelbeliaExtension, IUserInterface, IRunnableExtension, IVelbeliaContext
    {
        /// <summary>
        /// Only the key's presence matters: with any value stored under it, Run shows no window.
        /// </summary>
        private const string SilentKey = "CommandLineArgs.silent";
        private const string InstallModeKey = "InstallMode";
        private const string UserExitKey = "UserExit";

        public event EventHandler OnShutdown;
        public event EventHandler<VelbeliaErrorEventArgs> OnError;
        public event EventHandler<VelbeliaMessageBoxEventArgs> OnMessageBox;
        public event EventHandler<InstallStatusEventArgs> OnStatusChanged;
        public event EventHandler OnRebootPending;
        public event EventHandler OnCancelRequested;
        public event EventHandler OnInstallRequested;

        public long TotalProgress { get; set; }

        public long CurrentProgress { get; set; }

        public string StatusInformation { get; set; }

        public override void Initialize()
        {
        }

        public override void HandleEvent(string eventName, Dictionary<string, object> eventArgs)
        {
            switch (eventName)
            {
                // The message is the Message of the Exception entry when that entry is an
                // Exception. With no args, or no such entry, it falls back to the event name, so
                // the handler receives "velbelia_error".
                case "velbelia_error":
                    object exception = null;
                    if (eventArgs != null)
                    {
                        eventArgs.TryGetValue("Exception", out exception);
                    }
                    RaiseError(exception is Exception ? ((Exception)exception).Message : eventName);
                    break;
                case "schedule_reboot":
                    Raise(OnRebootPending);
                    break;
                case "message_box":
                    ShowMessageBox(eventArgs);
                    break;
            }
        }

        public void Run()
        {
            if (Engine.PropertyStore.ContainsKey(SilentKey))
            {
                return;
            }

            // The window gets its own single-threaded apartment thread, which Windows UI code
            // requires, and Join blocks Run until the window closes.
            Thread window = new Thread(() => Main.VelbeliaStart(this));
            window.SetApartmentState(ApartmentState.STA);
            window.Start();
            window.Join();
        }

        public void BeginInstall()
        {
            Raise(OnInstallRequested);
            // Starts a foreground thread that is not joined, so BeginInstall returns at once while
            // a running install keeps the process alive.
            new Thread(RunInstall).Start();
        }

        public void Cancel()
        {
            // The workflow stops at its next step once the user has asked to exit.
            Engine.PropertyStore[UserExitKey] = "1";
            Raise(OnCancelRequested);
        }

        IVelbeliaEngine IVelbeliaContext.Engine
        {
            get { return Engine; }
        }

        public IDialogInfoProvider GetDialogProvider()
        {
            return ServiceLocator.GetService<IDialogInfoProvider>();
        }

        public IPackageProvider GetPackageProvider()
        {
            return ServiceLocator.GetService<IPackageProvider>();
        }

        public void ReportProgress(object sender, string status, double progress, double total)
        {
            // Step-level progress is only written to the debug log; it changes no property and
            // raises no event.
            VelbeliaLog.Instance.Write(LogCategory.Debug, "[UI] {0}: {1} {2}/{3}", sender, status, progress, total);
        }

        public void ReportOverallProgress(object sender, string status, double progress, double total)
        {
            StatusInformation = status;
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave it null.
            EventHandler<InstallStatusEventArgs> handler = OnStatusChanged;
            if (handler != null)
            {
                handler(this, new InstallStatusEventArgs(status, progress, total));
            }
        }

        public void CloseWindow()
        {
        }

        public void Shutdown()
        {
            Raise(OnShutdown);
        }

        private void RunInstall()
        {
            string sequence;
            if (!Engine.PropertyStore.TryGetValue(InstallModeKey, out sequence))
            {
                sequence = "Install";
            }
            try
            {
                ReportOverallProgress(this, sequence, 0, 1);
                // Handlers of the execute broadcast write their outcome under Result in this same
                // dictionary, which is read back once BroadcastEvent returns.
                var eventArgs = new Dictionary<string, object> { { "Id", sequence } };
                Engine.BroadcastEvent("execute", eventArgs);
                object result;
                eventArgs.TryGetValue("Result", out result);
                // Anything other than ExecutionResult.Success counts as failure, including no
                // Result at all. In that case the message reads "The Install sequence ended with
                // ." because null formats as empty.
                if (result is ExecutionResult && (ExecutionResult)result == ExecutionResult.Success)
                {
                    ReportOverallProgress(this, sequence, 1, 1);
                }
                else
                {
                    RaiseError(string.Format("The {0} sequence ended with {1}.", sequence, result));
                }
            }
            catch (Exception e)
            {
                VelbeliaLog.Instance.Write(LogCategory.Error, "[UI] {0}", e);
                RaiseError(e.Message);
            }
            // Reached after success, after a failed result or after a caught exception, so
            // OnShutdown is raised in each of those cases.
            Shutdown();
        }

        private void ShowMessageBox(Dictionary<string, object> eventArgs)
        {
            EventHandler<VelbeliaMessageBoxEventArgs> handler = OnMessageBox;
            // With no subscriber or no args, no box is raised and no Result is written back, so
            // the caller gets no answer.
            if (handler == null || eventArgs == null)
            {
                return;
            }

            // All five keys must be present, because the dictionary indexer throws for a missing
            // one. Values that are not strings fall back to empty text or the given enum default.
            var messageBox = new VelbeliaMessageBoxEventArgs
            {
                Title = eventArgs["Title"] as string ?? string.Empty,
                Message = eventArgs["Message"] as string ?? string.Empty,
                MessageType = Parse(eventArgs["Type"], VelbeliaMessageBoxType.OK),
                Icon = Parse(eventArgs["Icon"], VelbeliaMessageBoxIcon.Information),
                DefaultResult = Parse(eventArgs["DefaultResult"], VelbeliaMessageBoxResult.None)
            };
            handler(this, messageBox);
            // The answer is written back as the enum member's name, and only when the subscriber
            // set a value other than None.
            if (messageBox.Result != VelbeliaMessageBoxResult.None)
            {
                eventArgs["Result"] = messageBox.Result.ToString();
            }
        }

        private static T Parse<T>(object value, T defaultValue) where T : struct
        {
            T parsed;
            // Parses case-insensitively, so "ok" gives VelbeliaMessageBoxType.OK; a non-string
            // value or an unknown name gives the default.
            return Enum.TryParse(value as string, true, out parsed) ? parsed : defaultValue;
        }

        private void RaiseError(string message)
        {
            EventHandler<VelbeliaErrorEventArgs> handler = OnError;
            if (handler != null)
            {
                handler(this, new VelbeliaErrorEventArgs(message));
            }
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
