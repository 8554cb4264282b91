/*
 * Hosts the setup wizard. It binds a GuiModel from the container, shows the engine's message-box
 * requests on the UI thread, loads the EULA into a resource and ties closing to the model's cancel
 * and exit state. After a normal exit without the noconsole argument it starts the admin console
 * named in the registry. On load it hides the self-extractor's wait window.
 */
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.XenApp.Interfaces;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;
using Obrotro.DeliveryServices.Install.ServerSetup.UserInterface;
using Obrotro.DeliveryServices.Install.Tools.Shared;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Documents;
using MessageBox = System.Windows.MessageBox;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace Obrotro.DeliveryServices.Install.ServerSetup
{
	public partial class MainWindow : IHaveResources
	{
		private const string NoAdminConsoleArgument = "noconsole";
		private const string DSMgmtRegistryKey = @"SOFTWARE\Obrotro\DeliveryServicesManagement";
		private const string DSAdminConsoleLocationRegistryValue = "AdminMscFileLocation";
		private const string DSSelfExtractorWindowTitle = "SelfExtractorPleaseWaitTitle";

		public GuiModel ViewModel { get; set; }
		/// <summary>
		/// True while a close is under way, so the model's PropertyChanged handler does not call
		/// Close again from inside Closing.
		/// </summary>
		private bool _windowClosing = false;

		public MainWindow(IUnityContainer container)
		{
			// Registered before the view model is resolved, so anything resolved afterwards can
			// receive this window as IHaveResources.
			container.RegisterInstance<IHaveResources>(this);

			this.InitializeComponent();
			this.Title = VelbeliaResourceManager.GetString("ObrotroServerRoles");

			InitializeViewModel(container);
			InitializeMessageBoxHandler(container);
			var eulaPath = (string)container.Resolve(typeof(string), "EulaPath");
			LoadEula(eulaPath);

			this.Loaded += (sender, args) =>
			               	{
			               		DSConsoleHelper.ClosePleaseWaitDialog();
			               	    WindowManager.WindowManager.FocusWindow(this);
			               	};

            this.Closing += (sender, args) =>
                            {
                                // Set first so that property changes raised while the model
                                // cancels do not start a second Close.
                                this._windowClosing = true;
                                // Unless the model is both cancelled and finished, closing becomes
                                // a cancel request. For example, with Finished true and
                                // IsCancelled false, Cancel is called; if the model then reports
                                // IsCancelled, the close goes on. Otherwise the close is vetoed
                                // and the flag drops back to false, so a later cancel notice can
                                // close the window.
                                if(!this.ViewModel.IsCancelled || !this.ViewModel.Finished)
                                {
                                    this.ViewModel.Cancel();
                                    args.Cancel = !this.ViewModel.IsCancelled;
                                    this._windowClosing = this.ViewModel.IsCancelled;
                                }
                            };
		}

		private void InitializeMessageBoxHandler(IUnityContainer container)
		{
			var context = container.Resolve<IVelbeliaContext>();
			// The event may be raised on a worker thread, and the answer goes back to that thread
			// synchronously through e.Result.
			context.OnMessageBox += (sender, e) =>
			{
				if (this.Dispatcher.CheckAccess())
				{
					e.Result = this.ShowMessageBox(e);
				}
				else
				{
					// Invoke blocks the raising thread until the user dismisses the box on the UI
					// thread.
					e.Result = this.Dispatcher.Invoke(new Func<VelbeliaMessageBoxResult>(() => this.ShowMessageBox(e)));
				}
				return;
			};
		}

		private VelbeliaMessageBoxResult ShowMessageBox(VelbeliaMessageBoxEventArgs e)
		{
			var result = MessageBox.Show(e.Message, e.Title, GetMessageBoxButton(e.MessageType), GetMessageBoxIcon(e.Icon));
			return GetVelbeliaMessageBoxResult(result);
		}

		/// <summary>
		/// Types that are not mapped fall back to a single OK button.
		/// </summary>
		private static MessageBoxButton GetMessageBoxButton(VelbeliaMessageBoxType messageType)
		{
			switch (messageType)
			{
				case VelbeliaMessageBoxType.OK:
					return MessageBoxButton.OK;
				case VelbeliaMessageBoxType.OKCancel:
					return MessageBoxButton.OKCancel;
				case VelbeliaMessageBoxType.YesNo:
					return MessageBoxButton.YesNo;
				case VelbeliaMessageBoxType.YesNoCancel:
					return MessageBoxButton.YesNoCancel;
				default:
					return MessageBoxButton.OK;
			}
		}

		/// <summary>
		/// Information and any unknown icon both show Asterisk.
		/// </summary>
		private static MessageBoxImage GetMessageBoxIcon(VelbeliaMessageBoxIcon icon)
		{
			switch (icon)
			{
				case VelbeliaMessageBoxIcon.Error:
					return MessageBoxImage.Hand;
				case VelbeliaMessageBoxIcon.Warning:
					return MessageBoxImage.Exclamation;
				case VelbeliaMessageBoxIcon.Information:
				default:
					return MessageBoxImage.Asterisk;
			}
		}

		/// <summary>
		/// Each WPF result maps to the engine result of the same name, and anything else becomes
		/// None.
		/// </summary>
		private static VelbeliaMessageBoxResult GetVelbeliaMessageBoxResult(MessageBoxResult result)
		{
			switch (result)
			{
				case MessageBoxResult.Cancel:
					return VelbeliaMessageBoxResult.Cancel;
				case MessageBoxResult.No:
					return VelbeliaMessageBoxResult.No;
				case MessageBoxResult.None:
					return VelbeliaMessageBoxResult.None;
				case MessageBoxResult.OK:
					return VelbeliaMessageBoxResult.OK;
				case MessageBoxResult.Yes:
					return VelbeliaMessageBoxResult.Yes;
				default:
					return VelbeliaMessageBoxResult.None;
			}
		}

		private void InitializeViewModel(IUnityContainer container)
		{
			ViewModel = (GuiModel)container.Resolve(typeof(GuiModel));
			ViewModel.PropertyChanged += (sender, args) =>
			{
				// Reacts only when IsCancelled or Exited turns true.
				if((args.PropertyName == "IsCancelled" && ViewModel.IsCancelled) ||
					args.PropertyName == "Exited" && ViewModel.Exited)
				{
					if(!this._windowClosing)
					{
						VelbeliaCommandLine commandLine = (VelbeliaCommandLine)container.Resolve(typeof(VelbeliaCommandLine));
						bool noConsole = commandLine.IsParameterSet(NoAdminConsoleArgument);
						Trace.WriteLine(string.Format("Command line NoConsole: {0}", noConsole));
						// The console starts only after a normal exit: exited, not cancelled and
						// no noconsole switch.
						if (!noConsole && !this.ViewModel.IsCancelled && this.ViewModel.Exited)
						{
							DSConsoleHelper.LaunchDSAdminConsole(ViewModel);
						}
						this.Close();
					}
				}
			};
			DataContext = ViewModel;
		}

		private void LoadEula(string eulaRtfPath)
		{
			var eulaDocument = new FlowDocument();
			// An empty or missing path leaves the document empty, but it is still added, so the
			// EulaDocument key always exists.
			if(!string.IsNullOrEmpty(eulaRtfPath) &&
				File.Exists(eulaRtfPath))
			{
				// The range spans the whole new document, so loading fills it with the RTF
				// content; the read-only stream is closed after the load.
				var documentRange = new TextRange(eulaDocument.ContentStart, eulaDocument.ContentEnd);
				using(var fileStream = File.Open(eulaRtfPath, FileMode.Open, FileAccess.Read))
				{
					documentRange.Load(fileStream, DataFormats.Rtf);
				}
			}
			Resources.Add("EulaDocument", eulaDocument);
		}

		public object GetResource(string key)
		{
			// Searches only this window's own Resources and returns null for an unknown key.
			return Resources.Contains(key) ? Resources[key] : null;
		}

		private static class DSConsoleHelper
		{
			/// <summary>
			/// With a zero class pointer, FindWindow matches any top-level window whose caption
			/// equals the text, and returns zero when none does.
			/// </summary>
			[DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
			private static extern IntPtr FindWindowByCaption(IntPtr zeroOnly, string lpWindowName);
            
			[DllImport("user32.dll", EntryPoint = "ShowWindow", SetLastError = true)]
			private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

			public static void LaunchDSAdminConsole(GuiModel guiModel)
			{
				// True when any selected role is not installed or has a selected feature that is
				// not. For example, an installed role with one uninstalled feature stops the
				// launch.
				bool anySelectionNotInstalled = guiModel.SelectedRoles.Where(roleViewModel => roleViewModel.IsInstalled == false || 
																				roleViewModel.SelectedFeatures.Where(feature => feature.IsInstalled == false).Count() > 0).Count() > 0;
				if (anySelectionNotInstalled) 
				{ 
					return; 
				}

				string adminConsolePath = null;

				// A missing key or value leaves the path null, and then nothing is started.
				using(RegistryKey dsKey = Registry.LocalMachine.OpenSubKey(DSMgmtRegistryKey))
				{
					if(dsKey != null)
					{
						adminConsolePath = (string)dsKey.GetValue(DSAdminConsoleLocationRegistryValue, null);
					}
				}

				if (adminConsolePath != null)
				{
					// Shell execute lets the registered handler open the path; with ErrorDialog
					// off, a failed start throws instead of showing a dialog.
					var startInfo = new System.Diagnostics.ProcessStartInfo(adminConsolePath)
					{
						UseShellExecute = true, 
						ErrorDialog = false,
						WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal
					};

					System.Diagnostics.Process.Start(startInfo);
				}
			}

			public static void ClosePleaseWaitDialog()
			{
				// The caption comes from the resource manager, so the search uses the localized
				// title.
				string dsSelfExtractorWindowTitle = VelbeliaResourceManager.GetString(DSSelfExtractorWindowTitle);

				IntPtr waitDialogHandle = FindWindowByCaption(IntPtr.Zero, dsSelfExtractorWindowTitle);
				TryHideWindow(waitDialogHandle);
			}

			private static void TryHideWindow(IntPtr hWnd)
			{
				// A zero handle means no window was found, and nothing is hidden.
				if(hWnd != IntPtr.Zero)
				{
					// 0 = hide window
					ShowWindow(hWnd, 0);
				}
			}
		}
	}
}
