/*
 * Backs the editor for a farm of XML service servers: an ordered, editable list of server names,
 * the transport choice and its ports. Each setter that changes a value calls Validate, which
 * recomputes HasAllData and IsValid and sets InvalidReason. Edits to the Servers collection do the
 * same through its CollectionChanged handler. Choosing a transport can swap a default port and
 * toggles whether the SSL relay port is enabled. The list commands work on this object through its
 * explicit IAddEditRemoveListViewModel<string> members.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Wing.Common.Commands;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Controls
{
    public class ConfigureXmlServiceFarmViewModel : IAddEditRemoveListViewModel<string>, INotifyPropertyChanged
    {
        /// <summary>
        /// UpdatePortNumber compares the current port with these strings to tell an untouched
        /// default from a port the user typed.
        /// </summary>
        private const string defaultHttpPort = "80";
        private const string defaultHttpsPort = "443";

        #region Constructors

        /// <summary>
        /// Order matters here. The transport list must exist before SetTransportType searches it.
        /// The ports are assigned after the transport, so UpdatePortNumber sees a null port and
        /// changes nothing. The handler is attached before the final Validate so that later list
        /// edits also trigger validation.
        /// </summary>
        public ConfigureXmlServiceFarmViewModel()
        {
            UpdateAvailableTransportTypes(new List<XmlServiceTransport>
                                              {
                                                  XmlServiceTransport.Http,
                                                  XmlServiceTransport.Https,
                                                  XmlServiceTransport.SslRelay
                                              });


            SetTransportType(XmlServiceTransport.Https);
            XmlServicePort = defaultHttpsPort;
            SSLRelayPort = defaultHttpsPort;

            servers.CollectionChanged += ServersCollectionChanged;
            Validate();
        }

        #endregion

        #region Notify When Properties Change

        public event PropertyChangedEventHandler PropertyChanged;

        protected void InvokePropertyChanged([Localizable(false)] string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Public Properties


        public bool IsReadOnly { get; set; }

        private bool isValid = true;
        public bool IsValid
        {
            get { return isValid; }
            protected set
            {
                if (isValid != value)
                {
                    isValid = value;
                    InvokePropertyChanged("IsValid");
                }
            }
        }

        private bool hasAllData;
        /// <summary>
        /// True when there is at least one server and both port strings are non-empty, whether or
        /// not they parse.
        /// </summary>
        public bool HasAllData
        {
            get { return hasAllData; }
            protected set
            {
                if (hasAllData != value)
                {
                    hasAllData = value;
                    InvokePropertyChanged("HasAllData");
                }
            }
        }
        
        private string selectedServer;
        /// <summary>
        /// The explicit SelectedItem member forwards here, so list commands that change the
        /// selection also trigger validation.
        /// </summary>
        public string SelectedServer
        {
            get { return selectedServer; }
            set
            {
                if(selectedServer != value)
                {
                    selectedServer = value;
                    InvokePropertyChanged("SelectedServer");
                    Validate();
                }
            }
        }

        /// <summary>
        /// Readonly, so the CollectionChanged subscription made in the constructor stays on the one
        /// instance exposed as Servers and Items.
        /// </summary>
        private readonly ObservableCollection<string> servers = new ObservableCollection<string>();

        public ObservableCollection<string> Servers
        {
            get { return servers; }
        }

        private string xmlServicePort;
        /// <summary>
        /// Held as text. GetIsValid parses it and accepts 0 to 65535, and UpdatePortNumber may
        /// rewrite it when the transport changes.
        /// </summary>
        public string XmlServicePort
        {
            get { return xmlServicePort; }
            set
            {
                if (xmlServicePort != value)
                {
                    xmlServicePort = value;
                    InvokePropertyChanged("XmlServicePort");
                    Validate();
                }
            }
        }

        private List<TransportType> transportList = new List<TransportType>();

        public List<TransportType> TransportList
        {
            get { return transportList; }
            protected set
            {
                if (transportList != value)
                {
                    transportList = value;
                    InvokePropertyChanged("TransportList");
                }
            }
        }

        private TransportType transportType;

        /// <summary>
        /// The port and SSL relay flag are settled before listeners hear about TransportType, and
        /// Validate then runs on the final state.
        /// </summary>
        public TransportType TransportType
        {
            get { return transportType; }
            set
            {
                //reference comparer
                if(transportType != value) 
                {
                    transportType = value;
                    UpdatePortNumber();
                    UpdateRequiresSSLRelayPort();
                    InvokePropertyChanged("TransportType");
                    Validate();
                }
            }
        }

        /// <summary>
        /// Swaps only the default ports, so a custom value survives. Switching to Http or SslRelay
        /// with "443" gives "80", switching to Https with "80" gives "443", and "8080" stays as it
        /// is. Expects TransportType to be non-null.
        /// </summary>
        private void UpdatePortNumber()
        {
            if (TransportType.XmlServiceTransport == XmlServiceTransport.Http &&
                XmlServicePort == defaultHttpsPort)
            {
                XmlServicePort = defaultHttpPort;
            }
            else if (TransportType.XmlServiceTransport == XmlServiceTransport.Https &&
                XmlServicePort == defaultHttpPort)
            {
                XmlServicePort = defaultHttpsPort;
            }
            else if(TransportType.XmlServiceTransport == XmlServiceTransport.SslRelay &&
                XmlServicePort == defaultHttpsPort)
            {
                XmlServicePort = defaultHttpPort;
            }
        }


        /// <summary>
        /// Enables the port only for transports flagged RequiresSSLRelayPort, which
        /// UpdateAvailableTransportTypes sets for SslRelay alone. A null transport disables it.
        /// </summary>
        private void UpdateRequiresSSLRelayPort()
        {
            if( transportType != null)
            {
                SSLRelayPortEnabled = TransportType.RequiresSSLRelayPort;
            }
            else
            {
                SSLRelayPortEnabled = false;
            }
        }

        private string sslRelayPort;
        /// <summary>
        /// Required and validated whatever the transport; the constructor seeds it with "443" so it
        /// is filled from the start.
        /// </summary>
        public string SSLRelayPort
        {
            get { return sslRelayPort; }
            set
            {
                if (sslRelayPort != value)
                {
                    sslRelayPort = value;
                    InvokePropertyChanged("SSLRelayPort");
                    Validate();
                }
            }
        }

        private bool showSslRelayPortField;
        /// <summary>
        /// Whether the SSL relay option is offered at all, as set by UpdateAvailableTransportTypes.
        /// SSLRelayPortEnabled is separate and follows the chosen transport.
        /// </summary>
        public bool ShowSSLRelayPortField
        {
            get { return showSslRelayPortField; }
            set
            {
                if (showSslRelayPortField != value)
                {
                    showSslRelayPortField = value;
                    InvokePropertyChanged("ShowSSLRelayPortField");
                    Validate();
                }
            }
        }

        private bool sslRelayPortEnabled;
        public bool SSLRelayPortEnabled
        {
            get { return sslRelayPortEnabled; }
            protected set
            {
                if( sslRelayPortEnabled != value)
                {
                    sslRelayPortEnabled = value;
                    InvokePropertyChanged("SSLRelayPortEnabled");
                    Validate();
                }
            }
        }

        #endregion

        #region ICommand(s)

        /// <summary>
        /// Each command is created on first access and then cached, so repeated bindings receive
        /// the same instance.
        /// </summary>
        private ICommand addServerCommand;
        public ICommand AddServer
        {
            get
            {
                return addServerCommand = addServerCommand ?? new AddServerCommand(this);
            }
        }

        private ICommand editServerCommand;
        public ICommand EditServer
        {
            get
            {
                return editServerCommand = editServerCommand ?? new EditServerCommand(this);
            }
        }

        private ICommand removeServerCommand;
        public ICommand RemoveServer
        {
            get
            {
                return removeServerCommand = removeServerCommand ?? new RemoveCommand<string>(this);
            }
        }

        private ICommand moveUpCommand;
        public ICommand MoveUp
        {
            get
            {
                return moveUpCommand = moveUpCommand ?? new MoveUpCommand<string>(this);
            }
        }

        private ICommand moveDownCommand;
        public ICommand MoveDown
        {
            get
            {
                return moveDownCommand = moveDownCommand ?? new MoveDownCommand<string>(this);
            }
        }
        
        #endregion

        /// <summary>
        /// Reuses the matching instance from TransportList. First throws InvalidOperationException
        /// when that transport is not in the current list.
        /// </summary>
        public void SetTransportType(XmlServiceTransport serviceTransport)
        {
            TransportType = TransportList.First(x => x.XmlServiceTransport == serviceTransport);
        }

        #region Protected Methods

        /// <summary>
        /// Any add, remove, replace or move in Servers runs validation again, keeping the
        /// at-least-one and duplicate checks current.
        /// </summary>
        private void ServersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Validate();
        }

        /// <summary>
        /// GetIsValid sets InvalidReason as a side effect, so that message changes before IsValid
        /// does.
        /// </summary>
        protected void Validate()
        {
            HasAllData = GetHasAllData();
            IsValid = GetIsValid();
        }

        private bool GetHasAllData()
        {
            if (Servers.Count == 0 ||
                string.IsNullOrEmpty(XmlServicePort) ||
                string.IsNullOrEmpty(SSLRelayPort))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns at the first failure, with its message in InvalidReason. The checks run in
        /// order: empty list, a server listed twice ignoring case ("host1" and "HOST1" match), an
        /// XML service port that is not an integer from 0 to 65535, then the SSL relay port under
        /// the same rule. InvalidReason is cleared only when all of them pass.
        /// </summary>
        protected virtual bool GetIsValid()
        {
            if (Servers.Count == 0)
            {
                InvalidReason =
                    Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_You_must_specify_at_least_one_server;
                return false;
            }

            if(Servers.Duplicates(StringComparer.OrdinalIgnoreCase).Any())
            {
                InvalidReason =
                    Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_You_must_not_have_one_server_in_the_server_list_more_than_once;
                return false;
            }

            int port;
            if(!(int.TryParse(XmlServicePort, out port) && port >= 0 && port <= 65535))
            {
                InvalidReason =
                    Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_You_must_specify_a_valid_XML_Service_Port;
                return false;
            }

            if (!(int.TryParse(SSLRelayPort, out port)) || port < 0 || port > 65535)
            {
                InvalidReason =
                    Resources.ConfigureXmlServiceFarmViewModel_GetIsValid_You_must_specify_a_valid_SSL_Relay_Port;
                return false;
            }

            InvalidReason = null;

            return true;
        }

        #endregion
        
        #region IsValid Reason

        private string invalidReason;
        public string InvalidReason
        {
            get { return invalidReason; }
            protected set
            {
                if (invalidReason != value)
                {
                    invalidReason = value;
                    InvokePropertyChanged("InvalidReason");
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds a new list in a fixed Http, Https, SslRelay order, whatever order availableTypes
        /// uses. For example, [SslRelay, Http] yields Http then SSL Relay and shows the relay
        /// field. The current TransportType is not changed here.
        /// </summary>
        internal void UpdateAvailableTransportTypes(List<XmlServiceTransport> availableTypes)
        {
            var transports = new List<TransportType>();
            if (availableTypes.Contains(XmlServiceTransport.Http))
            {
                transports.Add(new TransportType
                {
                    Caption = Resources.ConfigureXmlServiceFarmViewModel_ConfigureXmlServiceFarmViewModel_HTTP,
                    XmlServiceTransport = XmlServiceTransport.Http
                });
            }
            if (availableTypes.Contains(XmlServiceTransport.Https))
            {
                transports.Add(new TransportType
                {
                    Caption = Resources.ConfigureXmlServiceFarmViewModel_ConfigureXmlServiceFarmViewModel_HTTPS,
                    XmlServiceTransport = XmlServiceTransport.Https
                });
            }
            if (availableTypes.Contains(XmlServiceTransport.SslRelay))
            {
                transports.Add(new TransportType
                {
                    Caption = Resources.ConfigureXmlServiceFarmViewModel_ConfigureXmlServiceFarmViewModel_SSL_Relay,
                    RequiresSSLRelayPort = true,
                    XmlServiceTransport = XmlServiceTransport.SslRelay
                });

                ShowSSLRelayPortField = true;
            }
            else
            {
                ShowSSLRelayPortField = false;
            }

            TransportList = transports;

        }

        #region IAddEditRemoveListViewModel<string> Members

        /// <summary>
        /// These explicit members expose Servers and SelectedServer to the list commands as Items
        /// and SelectedItem. Null and empty selections both count as no selected item.
        /// </summary>
        string IAddEditRemoveListViewModel<string>.SelectedItem
        {
            get
            {
                return SelectedServer;
            }
            set
            {
                SelectedServer = value;
            }
        }

        bool IAddEditRemoveListViewModel<string>.HasSelectedItem
        {
            get
            {
                return !(string.IsNullOrEmpty(SelectedServer));
            }
        }

        ObservableCollection<string> IAddEditRemoveListViewModel<string>.Items
        {
            get
            {
                return Servers;
            }
        }

        #endregion
    }
}
