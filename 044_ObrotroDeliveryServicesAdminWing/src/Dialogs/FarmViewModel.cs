/*
 * Wraps one FarmSettings object for display, exposing its name, platform and server list, the last
 * joined into one string with a resource-defined separator. UpdateFarm swaps in new settings while
 * carrying over the previous LoadBalance flag, then raises change notifications for the three
 * derived properties so bound views refresh.
 */
namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    using System.ComponentModel;

    using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
    using Obrotro.DeliveryServices.Admin.Wing.Model;

    public class FarmViewModel : INotifyPropertyChanged
    {
        public FarmSettings Farm { get; private set; }

        public string Name
        {
            get
            {
                return this.Farm.FarmName;
            }
        }

        public Platform Platform
        {
            get
            {
                return this.Farm.Platform;
            }
        }

        public string Servers
        {
            get
            {
                return string.Join(Resources.FarmViewModel_Servers_Separator, this.Farm.Servers.ToArray());
            }
        }

        public FarmViewModel(FarmSettings farm)
        {
            this.Farm = farm;
        }

        public void UpdateFarm(FarmSettings farmSettings)
        {
            // Farm is null only if the constructor received null; the flag then defaults to false.
            var existingLoadBalance = this.Farm != null && this.Farm.LoadBalance;
            this.Farm = farmSettings;
            // Overwrites the incoming settings' own LoadBalance, so load balancing is kept across
            // edits rather than taken from farmSettings.
            this.Farm.LoadBalance = existingLoadBalance;
            
            this.InvokePropertyChanged("Name");
            this.InvokePropertyChanged("Servers");
            this.InvokePropertyChanged("Platform");
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void InvokePropertyChanged([Localizable(false)] string propertyName)
        {
            // Copying the delegate first keeps a handler removed between the null check and the
            // call from causing a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
