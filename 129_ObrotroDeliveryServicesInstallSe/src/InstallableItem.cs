/*
 * Describes one installable role for display. Type, name, description, link and icon are fixed at
 * construction. Only Selected can change, and it raises a property-change notification through the
 * base class so bound views update.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Core
{
    public class InstallableItem : DataModel
    {
        bool _selected;
        RoleType _roleType;
        string _friendlyName;
        string _description;
        BitmapImage _icon;
        Uri _uri;

        public InstallableItem(RoleType roleType, string friendlyName, string description, string url, BitmapImage icon)
        {
            _roleType = roleType;
            _friendlyName = friendlyName;
            _description = description;
            // An empty url leaves Url null; any other string goes to Uri(string), which throws
            // UriFormatException unless it is an absolute URI.
            if (url != "")
            {
                _uri = new Uri(url);
            }
            _icon = icon;
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                // Notifies only on an actual change, so assigning the current value again raises
                // nothing.
                if (_selected != value)
                {
                    _selected = value;
                    SendPropertyChanged("Selected");
                }
            }
        }

        public String Description
        {
            get { return _description; }
        }

        public String FriendlyName
        {
            get { return _friendlyName; }
        }

        public RoleType RoleType
        {
            get { return _roleType; }
        }

        public BitmapImage Icon
        {
            get { return _icon; }
        }

        public Uri Url
        {
            get { return _uri; }
        }
    }
}
