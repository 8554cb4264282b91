using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    /// <summary>
    /// A gateway as the console lists and edits it: the gateway's settings, with new lists to add
    /// to, and whether it is checked in a list, with change notification for the views.
    /// </summary>
    public class ExtendedGatewayDTO : GatewayDTO, INotifyPropertyChanged
    {
        private bool? isChecked;

        public ExtendedGatewayDTO()
        {
            ClusterNodes = new List<string>();
            SilentAuthenticationURLs = new List<string>();
            SecureTicketAuthorityURLs = new List<string>();
        }

        /// <summary>
        /// Copies the gateway's settings; the lists are copied too, so the new gateway can be
        /// edited without changing the one it came from.
        /// </summary>
        public ExtendedGatewayDTO(GatewayDTO gateway)
        {
            ID = gateway.ID;
            Name = gateway.Name;
            Address = gateway.Address;
            Default = gateway.Default;
            AccessGatewayVersion = gateway.AccessGatewayVersion;
            DeploymentType = gateway.DeploymentType;
            Logon = gateway.Logon;
            SmartCardFallback = gateway.SmartCardFallback;
            CallbackURL = gateway.CallbackURL;
            SessionReliability = gateway.SessionReliability;
            RequestTicketTwoSTA = gateway.RequestTicketTwoSTA;
            IPAddress = gateway.IPAddress;
            ClusterNodes = new List<string>(gateway.ClusterNodes ?? new List<string>());
            SilentAuthenticationURLs = new List<string>(gateway.SilentAuthenticationURLs ?? new List<string>());
            SecureTicketAuthorityURLs = new List<string>(gateway.SecureTicketAuthorityURLs ?? new List<string>());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when IsChecked is set to a different value.
        /// </summary>
        public event EventHandler IsCheckedChangedViaProperty;

        /// <summary>
        /// How the gateway knows the user's logon when it is left to the gateway.
        /// </summary>
        public LogonType GatewayKnowsLogonType { get; set; }

        public bool? IsChecked

        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    if (IsCheckedChangedViaProperty != null)
                    {
                        IsCheckedChangedViaProperty(this, EventArgs.Empty);
                    }
                }
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
