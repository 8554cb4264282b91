/*
 * Holds and validates the server name and port entered for a connection. The constructor seeds an
 * empty server, "443" for both ports and an HTTPS transport, then validates once. After that, each
 * change to Server or Port runs the check again and sets IsValid and InvalidReason on the base
 * view model. Only the host name and the main port are checked; SSLRelayPort and TransportType are
 * not.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Controls
{
    public class ConfigureAppControllerViewModel : ControlViewModelBase
    {
        public ConfigureAppControllerViewModel()
        {
            Server = string.Empty;

            Port = 443.ToString();
            SSLRelayPort = 443.ToString();

            TransportType = new Model.TransportType()
                                   {
                                       XmlServiceTransport = Model.XmlServiceTransport.Https
                                   };
            // Runs after all defaults are in place, because the setters above validated while the
            // object was only partly initialised.
            ValidateInternal();
        }

        public bool IsReadOnly { get; set; }

        string server;
        public string Server
        {
            get { return server; }
            set
            {
                if (server != value)
                {
                    server = value;
                    OnPropertyChanged("Server");
                    ValidateInternal();
                }
            }
        }


        public TransportType TransportType
        {
            get; private set;
        }

        private string port;
        public string Port
        {
            get { return port; }
            set
            {
                if(port != value)
                {
                    port = value;
                    OnPropertyChanged("Port");
                    ValidateInternal();
                }
            }
        }

        /// <summary>
        /// Only code in the same assembly can change this, and GetIsValid never checks it.
        /// </summary>
        public string SSLRelayPort
        {
            get;
            internal set;
        }

        protected void ValidateInternal()
        {
            IsValid = GetIsValid();
        }
        /// <summary>
        /// Checks in order and stops at the first failure, leaving that failure's message in
        /// InvalidReason. For example, a valid host with Port "0" or "abc" fails the port check,
        /// while "65535" passes.
        /// </summary>
        protected bool GetIsValid()
        {
            if (!HostnameUtilities.IsValidHostName(Server))
            {
                InvalidReason =
                    Resources.ConfigureAppControllerViewModel_InvalidReason_Enter_a_valid_server_name;
                return false;
            }
            int port;
            if( !(int.TryParse(Port, out port))||port<1||port>65535)
            {
                InvalidReason = Resources.ConfigureAppControllerViewModel_InvalidReason_Enter_a_valid_port;
                return false;
            }

            return true;

        }
    }
}
