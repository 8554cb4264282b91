/*
 * Holds and validates the name typed into the add or edit server dialog. Assigning
 * ServersViewModel seeds both the current and the initial name from the list's selection, and
 * every name is trimmed on the way in. ValidateInternal rejects an empty name, an invalid host
 * name, or a name already in the list ignoring case. In Edit mode, the name the dialog started
 * with is exempt from the duplicate check. Nothing is saved here; the calling command reads
 * ServerName after OK.
 */
using System;
using System.Linq;
using System.Windows;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    public class AddEditServerDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Affects only the duplicate check, where Edit mode lets the starting name stay.
        /// </summary>
        public enum Mode
        {
            Add,
            Edit
        }

        public AddEditServerDialogViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            InitialServerName = ServerName = string.Empty;
        }

        public Mode ViewModelMode { get; set; }

        private IAddEditRemoveListViewModel<string> serversViewModel;
        public IAddEditRemoveListViewModel<string> ServersViewModel
        {
            get { return serversViewModel; }
            set
            {
                serversViewModel = value;
                // Reads SelectedItem from the assigned list, so a list must be given. A caller
                // that wants an empty box must set ServerName after this.
                ServerName = InitialServerName = ServersViewModel.SelectedItem;
            }
        }

        private string initialServerName;
        public string InitialServerName
        {
            get { return initialServerName; }
            protected set
            {
                initialServerName = CleanServerName(value);
            }
        }

        private string serverName;
        public string ServerName
        {
            get { return serverName; }
            // The raw value is compared with the stored trimmed one. So " host1 " over "host1"
            // still assigns, stores "host1" and raises a change.
            set
            {
                if (serverName != value)
                {
                    serverName = CleanServerName(value);
                    InvokePropertyChanged("ServerName");
                }
            }
        }

        /// <summary>
        /// The checks run in order, so an empty name reports the empty-name message rather than the
        /// invalid host name message.
        /// </summary>
        protected override void ValidateInternal()
        {
            if (string.IsNullOrEmpty(serverName))
            {
                IsValid = false;
                InvalidReason =
                    Resources.AddEditServerDialogViewModel_ValidateInternal_Enter_a_server_name;
            }
            else if (!(HostnameUtilities.IsValidHostName(serverName)))
            {
               IsValid = false;
               InvalidReason =
                   Resources.AddEditServerDialogViewModel_ValidateInternal_Enter_a_valid_server_name;
            }
            else if(IsDuplicateServerName())
            {
               IsValid = false;
               InvalidReason =
                   Resources.AddEditServerDialogViewModel_ValidateInternal_The_server_name_you_have_specified_is_already_in_the_servers_list;
            }
            else
            {
               IsValid = true;
               InvalidReason = null;
            }
        }

        protected bool IsDuplicateServerName()
        {
            // Lets an edit keep its own name or change only its case. In Edit mode, initial
            // "Host1" with new "host1" is not a duplicate, while Add mode flags it when "Host1" is
            // listed.
            if (ViewModelMode == Mode.Edit && AreServerNamesEqual(InitialServerName, serverName))
            {
                return false;
            }

            return ServersViewModel.Items.Any(server => AreServerNamesEqual(server, serverName));
            
        }

        /// <summary>
        /// Two nulls count as equal and one null as different. Otherwise the names are compared
        /// ordinally, ignoring case.
        /// </summary>
        private bool AreServerNamesEqual(string value1, string value2)
        {
            if(value1 == null && value2 == null)
            {
                return true;
            }

            if(value1 == null || value2 == null)
            {
                return false;
            }

            return value1.Equals(value2, StringComparison.OrdinalIgnoreCase);
        }

        private static string CleanServerName(string value)
        {
            if (value == null)
            {
                return null;
            }

            return value.Trim();
        }
        
        protected override void SaveChangesInternal()
        {
            //no-op
        }
    }
}
