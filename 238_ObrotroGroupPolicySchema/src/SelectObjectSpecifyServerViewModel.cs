/*
 * Drives a dialog that asks for a server name and then runs a lookup script against it. On accept,
 * the name is checked, put in place of "{computerName}" in the script, and handed to a new
 * SelectObjectPowerShellHost. Completion is handled on the dispatcher captured at construction,
 * and the dialog is closed through the setDialogResult callback. CancelCommand switches between an
 * idle command, which closes the dialog, and a running command, which stops the host. While the
 * host runs, `_host` and `_stopping` carry state from the accept and cancel commands into the
 * completion handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Obrotro.Windows.Input;

namespace Obrotro.GroupPolicy.Schema
{
	public class SelectObjectSpecifyServerViewModel : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Captured in the constructor so `_host_Completed` can move back to the thread that built
		/// the view model.
		/// </summary>
		private System.Windows.Threading.Dispatcher _dispatcher;

		private System.Action<System.Nullable<bool>> _setDialogResult;

		/// <summary>
		/// Set only by the running cancel command, so the completion handler closes the dialog with
		/// false instead of reading results.
		/// </summary>
		private bool _stopping;

		private ICommand _cancelCommandIdle;

		private ICommand _cancelCommandRunning;

		private bool _acceptEnabled;

		private bool _cancelEnabled;

		private string _statusMessage;

		private SelectObjectPowerShellHost _host;

		private string _serverName;

		private string _acceptText;

		private string _cancelText;

		private ICommand _acceptCommand;

		private ICommand _cancelCommand;

		private string _script;

		public SelectObjectSpecifyServerViewModel(string script, System.Action<bool?> setDialogResult)
		{
			if (script == null)
			{
				throw new System.ArgumentNullException("script");
			}
			this._script = script;
			this._setDialogResult = setDialogResult;
			// Takes the dispatcher of the calling thread, so the instance must be built on the UI
			// thread.
			this._dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
			this.AcceptText = Obrotro.GroupPolicy.Schema.Resources.Strings.AcceptText;
			this.CancelText = Obrotro.GroupPolicy.Schema.Resources.Strings.CancelText;
			this.AcceptEnabled = true;
			this.CancelEnabled = true;
			this._cancelCommandIdle = new RelayCommand((object _) => setDialogResult(false), (object _) => CancelEnabled);
			// Disables cancel so a second press cannot call Stop again. The dialog closes later,
			// when Completed reaches the handler with `_stopping` set.
			this._cancelCommandRunning = new RelayCommand((object _) => {
				this.StatusMessage = Obrotro.GroupPolicy.Schema.Resources.Strings.SelectObjectSpecifyServer_Cancelling;
				this.CancelEnabled = false;
				this._stopping = true;
				this._host.Stop();
			}, (object _) => CancelEnabled);
			this._acceptCommand = new RelayCommand((object _) => {
				// A name that fails the check only updates the status text, and accept stays
				// enabled for another try.
				if (!IsValidComputerName(this.ComputerName))
				{
					this.StatusMessage = "The server name contains characters that are not allowed.";
					return;
				}
				this.StatusMessage = Obrotro.GroupPolicy.Schema.Resources.Strings.SelectObjectSpecifyServer_RetrievingList;
				this.AcceptEnabled = false;
				// The name is substituted as plain text, e.g. "Get-X -ComputerName {computerName}"
				// with "srv01" becomes "Get-X -ComputerName srv01".
				this._host = new SelectObjectPowerShellHost(this._script.Replace("{computerName}", this.ComputerName));
				// The handler is attached before Start, so an early completion is still seen.
				this._host.Completed += new System.EventHandler<EventArgs>(this._host_Completed);
				this._host.Start();
				this.CancelCommand = this._cancelCommandRunning;
			}, (object _) => AcceptEnabled);
			this.CancelCommand = this._cancelCommandIdle;
		}

		/// <summary>
		/// A null or empty name passes. Otherwise only letters, digits, '.', '_', ':' and '-' are
		/// allowed, e.g. "srv-01.corp" passes and "srv 01;x" fails.
		/// </summary>
		private static bool IsValidComputerName(string name)
		{
			return string.IsNullOrEmpty(name) || System.Text.RegularExpressions.Regex.IsMatch(name, @"^[A-Za-z0-9._:\-]+$");
		}

		private void _host_Completed(object sender, System.EventArgs e)
		{
			if (!this._dispatcher.CheckAccess())
			{
				// Re-enters this same method on the UI thread and blocks until it finishes.
				this._dispatcher.Invoke(() => this._host_Completed(sender, e), new object[0]);
			}
			else
			{
				try
				{
					if (this._stopping)
					{
						this._setDialogResult.Invoke(false);
					}
					else
					{
						if (this._host.Succeeded)
						{
							this.Items = this._host.Items;
						}
						else
						{
							// On failure, the idle cancel command is restored and accept is
							// re-enabled so the user can try another name.
							this.CancelCommand = this._cancelCommandIdle;
							this.AcceptEnabled = true;
							// A missing PowerShell command gets a dedicated message, and any other
							// failure shows the exception's own message.
							if (this._host.Exception is System.Management.Automation.CommandNotFoundException)
							{
								this.StatusMessage = Obrotro.GroupPolicy.Schema.Resources.Strings.SelectObjectSpecifyServer_InstallPowerShell;
							}
							else
							{
								this.StatusMessage = this._host.Exception.Message;
							}
						}
						if (this._host.Succeeded)
						{
							this._setDialogResult(true);
						}
					}
				}
				finally
				{
					// Runs even if the dialog callback throws, and each accept creates a fresh
					// host.
					this._host.Dispose();
					this._host = null;
				}
			}
		}

		private bool AcceptEnabled
		{
			get
			{
				return this._acceptEnabled;
			}
			set
			{
				if (this._acceptEnabled != value)
				{
					this._acceptEnabled = value;
					this.OnPropertyChanged("AcceptEnabled");
					// Asks WPF command sources to re-query CanExecute, which both commands read
					// from these flags.
					System.Windows.Input.CommandManager.InvalidateRequerySuggested();
				}
			}
		}

		private bool CancelEnabled
		{
			get
			{
				return this._cancelEnabled;
			}
			set
			{
				if (this._cancelEnabled != value)
				{
					this._cancelEnabled = value;
					this.OnPropertyChanged("CancelEnabled");
					System.Windows.Input.CommandManager.InvalidateRequerySuggested();
				}
			}
		}

		public string StatusMessage
		{
			get
			{
				return this._statusMessage;
			}
			set
			{
				// Raises the notification only when the text actually changes under
				// invariant-culture comparison.
				if (System.StringComparer.InvariantCulture.Compare(this._statusMessage, value) != 0)
				{
					this._statusMessage = value;
					this.OnPropertyChanged("StatusMessage");
				}
			}
		}

		public ObservableCollection<object> Items
		{
			get;
			private set;
		}

		public System.Exception PowerShellException
		{
			get;
			private set;
		}

		public string ComputerName
		{
			get
			{
				return this._serverName;
			}
			set
			{
				if (System.StringComparer.InvariantCulture.Compare(this._serverName, value) != 0)
				{
					this._serverName = value;
					this.OnPropertyChanged("ServerName");
				}
			}
		}

		public string AcceptText
		{
			get
			{
				return this._acceptText;
			}
			set
			{
				this._acceptText = value;
				this.OnPropertyChanged("AcceptText");
			}
		}

		public string CancelText
		{
			get
			{
				return this._cancelText;
			}
			set
			{
				this._cancelText = value;
				this.OnPropertyChanged("CancelText");
			}
		}

		public ICommand AcceptCommand
		{
			get
			{
				return this._acceptCommand;
			}
			private set
			{
				this._acceptCommand = value;
				this.OnPropertyChanged("AcceptCommand");
			}
		}

		public ICommand CancelCommand
		{
			get
			{
				return this._cancelCommand;
			}
			private set
			{
				this._cancelCommand = value;
				this.OnPropertyChanged("CancelCommand");
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
