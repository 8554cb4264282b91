/*
 * Offers install, configure, product query and logging operations through IMsiProvider, and
 * forwards installer messages from install and configure calls to subscribers through one
 * MessageProcessor. The event accessors add handlers to that processor and remove them from it, so
 * this class stores no handlers itself. ConfigureProduct, InstallProduct and InstallProductEx each
 * open an ExternalUIContext built on the processor, then an InternalUIContext, then make the
 * Installer call. Both contexts are disposed in reverse order whether the call returns or throws.
 * IsProductInstalled, EnableLog and DisableLog call Installer directly without either context.
 */
namespace Obrotro.WindowsInstaller
{
    using System;

    //------------------------------------------------------------------------------
    // MsiProvider
    //
    public class MsiProvider : IMsiProvider
    {
        #region Events

        /// <summary>
        /// Subscribing here adds the handler straight to _messageProcessor.ActionData. The other
        /// seven events forward the same way.
        /// </summary>
        public event EventHandler<InstallerActionDataEventArgs> ActionData
        {
            add
            {
                _messageProcessor.ActionData += value;
            }
            remove
            {
                _messageProcessor.ActionData -= value;
            }
        }

        public event EventHandler<InstallerActionStartEventArgs> ActionStart
        {
            add
            {
                _messageProcessor.ActionStart += value;
            }
            remove
            {
                _messageProcessor.ActionStart -= value;
            }
        }

        public event EventHandler<InstallerCancelStateEventArgs> CancelState
        {
            add
            {
                _messageProcessor.CancelState += value;
            }
            remove
            {
                _messageProcessor.CancelState -= value;
            }
        }

        public event EventHandler<InstallerInformationEventArgs> Information
        {
            add
            {
                _messageProcessor.Information += value;
            }
            remove
            {
                _messageProcessor.Information -= value;
            }
        }

        public event EventHandler<InstallerEventArgs> Initialize
        {
            add
            {
                _messageProcessor.Initialize += value;
            }
            remove
            {
                _messageProcessor.Initialize -= value;
            }
        }

        public event EventHandler<InstallerMessageBoxEventArgs> MessageBox
        {
            add
            {
                _messageProcessor.MessageBox += value;
            }
            remove
            {
                _messageProcessor.MessageBox -= value;
            }
        }

        public event EventHandler<InstallerProgressEventArgs> Progress
        {
            add
            {
                _messageProcessor.Progress += value;
            }
            remove
            {
                _messageProcessor.Progress -= value;
            }
        }

        public event EventHandler<InstallerEventArgs> Terminate
        {
            add
            {
                _messageProcessor.Terminate += value;
            }
            remove
            {
                _messageProcessor.Terminate -= value;
            }
        }

        #endregion

        /// <summary>
        /// The external context is opened first and disposed last. The internal one wraps only the
        /// Installer call.
        /// </summary>
        public void ConfigureProduct(string productCode, InstallLevel installLevel, InstallState installState, string commandLine)
        {
            using (GetExternalUIContext())
            {
                using (GetInternalUIContext())
                {
                    Installer.ConfigureProduct(productCode, installLevel, installState, commandLine);
                }
            }
        }

        public void InstallProduct(string path, string commandLine)
        {
            using (GetExternalUIContext())
            {
                using (GetInternalUIContext())
                {
                    Installer.InstallProduct(path, commandLine);
                }
            }
        }

        /// <summary>
        /// Returns the value of Installer.InstallProductEx, read after both contexts are disposed.
        /// An exception from the call propagates and nothing is returned.
        /// </summary>
        public int InstallProductEx(string path, string commandLine)
        {
            int result = 0;

            using (GetExternalUIContext())
            {
                using (GetInternalUIContext())
                {
                    result = Installer.InstallProductEx(path, commandLine);
                }
            }

            return result;
        }

        /// <summary>
        /// No UI context is opened, so no MessageProcessor events are raised by this query.
        /// </summary>
        public bool IsProductInstalled(string productCode)
        {
            return Installer.IsProductInstalled(productCode);
        }

        /// <summary>
        /// A new context is made for each call, with UI level None combined with
        /// SourceResolutionOnly and a zero window handle. It needs no instance state, so the method
        /// is static.
        /// </summary>
        private static InternalUIContext GetInternalUIContext()
        {
            return new InternalUIContext(InstallUILevel.None | InstallUILevel.SourceResolutionOnly, IntPtr.Zero);
        }

        private ExternalUIContext GetExternalUIContext()
        {
            // Every context wraps the same _messageProcessor, so progress, cancellation and event
            // subscribers are shared across all operations of one provider.
            return new ExternalUIContext(_messageProcessor);
        }

        /// <summary>
        /// Created once per provider and never replaced. Its CancellationPending flag is not
        /// reachable through this class.
        /// </summary>
        private readonly MessageProcessor _messageProcessor = new MessageProcessor();

        /// <summary>
        /// Enables the logging of installation with the given mode and attributes
        /// at the given file path.
        /// </summary>
        /// <param name="filePath">The full path to the log file to be created</param>
        /// <param name="mode">File logging mode</param>
        /// <param name="attributes">File attributes</param>
        public void EnableLog(string filePath, InstallLogMode mode, InstallLogAttributes attributes)
        {
            Installer.EnableLog(filePath, mode, attributes);
        }

        /// <summary>
        /// Disables the logging of MSI installation
        /// </summary>
        public void DisableLog()
        {
            Installer.DisableLog();
        }
    }
}
