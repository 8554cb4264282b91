using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.ManagementConsole;
using Microsoft.Win32;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.Runner.Helpers;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace AdminExtensions.Tests
{
    /// <summary>
    /// The console's wizards and dialogs in the console's application domain: its container filled
    /// as the snap-in and the feature nodes fill it, the business logic running its commands through
    /// the command runner in pwsh, and what the wizard tells the administrator written down.
    /// </summary>
    public partial class Console
    {
        /// <summary>
        /// The commands handed to the runner (as it traces them) and what the console showed.
        /// </summary>
        private readonly List<string> transcript = new List<string>();

        private MessageBoxes messages;

        /// <summary>
        /// The container as the snap-in fills it (its PopulateIoCContainer), the feature business
        /// logic as the nodes add it, and the IIS stand-in module (IIS cannot be read in pwsh here).
        /// </summary>
        private void Start(params Action[] featureRegistrations)
        {
            typeof(AdminConsoleSnapIn).GetMethod("PopulateIoCContainer", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            messages = new MessageBoxes(transcript);
            Logger.SetLogger(new Log(transcript));
            IoC.RegisterInstance<IMessageBoxProvider>(messages);
            foreach (Action register in featureRegistrations)
            {
                register();
            }
            new IisStandIn(IoC.Resolve<ICommandRunnerFactory>());
            // The framework installation in this process's registry too, as on the console's machine
            // (the console's business logic reads the framework in process as well).
            Copy(Path.Combine(Environment.GetEnvironmentVariable("WINDOWS_REGISTRY_ROOT"), "SOFTWARE", "Obrotro", "DeliveryServices"),
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Obrotro\DeliveryServices"));
            CmdRunnerTraceHelper.Tracer.Listeners.Add(new Commands(transcript));
        }

        /// <summary>
        /// Copies a key of the registry stand-in (a folder: subkeys are folders, values files) into the
        /// registry.
        /// </summary>
        private static void Copy(string folder, RegistryKey key)
        {
            foreach (string value in Directory.GetFiles(folder))
            {
                key.SetValue(Path.GetFileName(value), File.ReadAllText(value));
            }
            foreach (string subkey in Directory.GetDirectories(folder))
            {
                Copy(subkey, key.CreateSubKey(Path.GetFileName(subkey)));
            }
            key.Close();
        }

        private string Transcript
        {
            get
            {
                lock (transcript)
                {
                    return string.Join("\n", transcript);
                }
            }
        }

        private void Note(string line)
        {
            lock (transcript)
            {
                transcript.Add(line);
            }
        }

        /// <summary>
        /// Steps through the pages with the wizard dialog's Next command, as the wizard dialog shows
        /// them, then waits for the creating page's work. The error page follows, as the wizard
        /// controller adds it.
        /// </summary>
        private void Walk(IWizardViewModel[] pages, CreatingViewModel creating, ErrorViewModel error)
        {
            var wizard = new WizardDialogViewModel(messages);
            foreach (IWizardViewModel page in pages.Concat(new IWizardViewModel[] { creating }))
            {
                wizard.AddPage(new WizardPageBase { DataContext = page });
            }
            wizard.AddPage(new WizardPageBase(WizardPageError.PageId) { DataContext = error });
            wizard.Navigate += (sender, e) => wizard.CurrentWizardPageViewModel = (IWizardViewModel)wizard.WizardPageList[wizard.WizardStep].DataContext;
            var ended = new ManualResetEvent(false);
            creating.Completed += (sender, e) => { Note("completed"); ended.Set(); };
            creating.Errored += (sender, e) => { Note("error: " + e.Message); ended.Set(); };
            wizard.CurrentWizardPageViewModel = pages[0];
            foreach (IWizardViewModel page in pages)
            {
                wizard.NextCommand.Execute(null);
            }
            if (!ended.WaitOne(wizard.WizardStep < pages.Length ? TimeSpan.Zero : TimeSpan.FromMinutes(2)))
            {
                Note("the wizard stopped at " + wizard.CurrentWizardPageViewModel.DisplayName);
            }
        }

        /// <summary>
        /// Writes down the commands that the command runner traces as it hands them to PowerShell
        /// (and the errors it traces).
        /// </summary>
        private sealed class Commands : TraceListener
        {
            private readonly List<string> transcript;

            public Commands(List<string> transcript)
            {
                this.transcript = transcript;
            }

            public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
            {
                TraceEvent(eventCache, source, eventType, id, args == null ? format : string.Format(format, args));
            }

            public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
            {
                if (message.StartsWith("Command: ", StringComparison.Ordinal))
                {
                    lock (transcript)
                    {
                        transcript.Add("ran " + message.Substring("Command: ".Length).Replace("  -", " -").Trim());
                    }
                }
            }

            public override void Write(string message)
            {
            }

            public override void WriteLine(string message)
            {
            }
        }

        /// <summary>
        /// Writes down the exceptions that the console logs (with their inner exceptions' messages).
        /// </summary>
        private sealed class Log : NullLogger, ILogger
        {
            private readonly List<string> transcript;

            public Log(List<string> transcript)
            {
                this.transcript = transcript;
            }

            void ILogger.LogException(Exception ex, string message, int eventId)
            {
                for (Exception inner = ex; inner != null; inner = inner.InnerException)
                {
                    message += " / " + inner.Message;
                }
                lock (transcript)
                {
                    transcript.Add("logged: " + message);
                }
            }
        }

        /// <summary>
        /// The module of the IIS stand-in (Cmdlets\IisStandIn.psm1), registered with the runner as
        /// the console's modules register themselves.
        /// </summary>
        private sealed class IisStandIn : PowerShellModule
        {
            public IisStandIn(ICommandRunnerFactory factory)
                : base(factory)
            {
                Name = "IisStandIn";
                ModuleFile = @"Cmdlets\IisStandIn.psm1";
            }
        }

        /// <summary>
        /// The message boxes the console shows, written down: warnings (a page or dialog refusing its
        /// input) and errors.
        /// </summary>
        private sealed class MessageBoxes : IMessageBoxProvider
        {
            private readonly List<string> transcript;

            public MessageBoxes(List<string> transcript)
            {
                this.transcript = transcript;
            }

            public void ShowWarning(string message)
            {
                Add("refused: " + message);
            }

            public void ShowWarning(string message, NamespaceSnapInBase snapIn)
            {
                ShowWarning(message);
            }

            public void ShowError(string message, Exception exception)
            {
                for (Exception inner = exception; inner != null; inner = inner.InnerException)
                {
                    message += " / " + inner.Message;
                }
                Add("error: " + message);
            }

            public void ShowError(string message, Exception exception, NamespaceSnapInBase snapIn)
            {
                ShowError(message, exception);
            }

            public void Show(string message)
            {
                Add("message: " + message);
            }

            public void Show(string message, NamespaceSnapInBase snapIn)
            {
                Show(message);
            }

            public CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, CustomMessageBoxIcon icon)
            {
                Show(message);
                return CustomMessageBoxResult.OK;
            }

            public CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
            {
                return Show(message, windowTitle, button, icon);
            }

            public CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, string okText, CustomMessageBoxIcon icon)
            {
                return Show(message, windowTitle, button, icon);
            }

            public CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, string okText, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
            {
                return Show(message, windowTitle, button, icon);
            }

            public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button, CustomMessageBoxIcon icon)
            {
                return Show(message, windowTitle, button, icon);
            }

            public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
            {
                return Show(message, windowTitle, button, icon);
            }

            public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button, string okText, CustomMessageBoxIcon icon)
            {
                return Show(message, windowTitle, button, icon);
            }

            public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button, string okText, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
            {
                return Show(message, windowTitle, button, icon);
            }

            private void Add(string line)
            {
                lock (transcript)
                {
                    transcript.Add(line);
                }
            }
        }
    }
}
