/*
 * Points to a gateway by RefId and marks whether it is the default. Each setter stores the value
 * and then raises PropertyChanged with the property name, even when the value is unchanged.
 */
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    public class GatewayRefDto
    {
        private string refId;
        public bool def;

        public string RefId
        {
            get { return refId; }
            set { refId = value; RaisePropertyChanged("RefId"); }
        }

        public bool Default
        {
            get { return def; }
            set
            {
                def = value;
                RaisePropertyChanged("Default");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means a subscriber removed between the null
            // test and the call cannot cause a call on null.
            PropertyChangedEventHandler changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
