using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Presentation.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
    /// <summary>
    /// Bullet item viewmodel
    /// </summary>
    public class BulletItemViewModel : INotifyPropertyChanged, IOrderedListItem
    {
        #region Fields
        private string text;
        private string description;
        private ICommand navigateToUrlCommand;
        /// <summary>
        /// Shared by all instances, so generated ids run on across the whole process: the first
        /// three items created without an id get "BulletItem1", "BulletItem2" and "BulletItem3".
        /// </summary>
        private static int counter = 0;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bulletText">Bullet text</param>
        public BulletItemViewModel(string bulletText) : this(bulletText, null) { }

        /// <summary>
        /// Constructor by a text and an NavigateToUrlCommand
        /// CommandType = typeof(NavigateToUrlCommand)
        /// CommandParameter = target url
        /// </summary>
        /// <param name="bulletText">Bullet text</param>
        /// <param name="urlCommand">Command for navigationg to url</param>
        public BulletItemViewModel(string bulletText, ICommand urlCommand) : this(string.Empty, bulletText, urlCommand) { }

        /// <summary>
        /// Constructor by a text and an NavigateToUrlCommand
        /// CommandType = typeof(NavigateToUrlCommand)
        /// CommandParameter = target url
        /// </summary>
        /// <param name="id">Bullet item unique identifer. Not specified for empty string or null value</param>
        /// <param name="bulletText">Bullet text</param>
        /// <param name="urlCommand">Command for navigationg to url</param>
        public BulletItemViewModel(string id, string bulletText, ICommand urlCommand)
        {
            // Both null and an empty string count as no id and get a generated one.
            this.Id = string.IsNullOrEmpty(id) ? GenerateDefaultId() : id;

            this.Text = bulletText;
            this.NavigateToUrlCommand = urlCommand;

            // Description empty by default
            this.Description = string.Empty;
        }

        #region Base class

        /// <summary>
        /// Text accessor
        /// </summary>
        public string Text
        {
            get { return text; }
            private set
            {
                // Setting the same value raises nothing, which keeps the view from refreshing
                // needlessly.
                if (text != value)
                {
                    text = value;
                    this.InvokePropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// Description accessor
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    this.InvokePropertyChanged("Description");
                    // HasDescription is computed from Description, so bindings on it only update
                    // if it is raised here too.
                    this.InvokePropertyChanged("HasDescription");
                }
            }
        }

        /// <summary>
        /// Has description accessor
        /// </summary>
        public bool HasDescription
        {
            get 
            {
                return !string.IsNullOrEmpty (this.Description);
            }
        }

        /// <summary>
        /// NavigateToUrlCommand accessor
        /// CommandParameter = target url
        /// </summary>
        public ICommand NavigateToUrlCommand
        {
            get { return navigateToUrlCommand; }
            private set
            {
                if (navigateToUrlCommand != value)
                {
                    navigateToUrlCommand = value;
                    this.InvokePropertyChanged("NavigateToUrlCommand");
                    this.InvokePropertyChanged("HasUrl");
                }
            }
        }

        /// <summary>
        /// Naviagets to url
        /// </summary>
        /// <param name="urlTarget"></param>
        public static void NavigateToUrl(string urlTarget)
        {
            Logger.TraceInfo("NavigateToUrl: Target is : '{0}'", urlTarget);
            // A link that cannot be opened is logged and swallowed, so callers never see an
            // exception from here.
            try
            {
                // The target goes to the shell as a file name, so a URL opens in whatever handler
                // the system has for it.
                ProcessStartInfo sInfo = new ProcessStartInfo(urlTarget);
                Process.Start(sInfo);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, String.Format(Properties.Resources.BulletItem_Error_NavigatingToUrl, urlTarget));
            }
        }

        /// <summary>
        /// Unique bullet item Id
        /// </summary>
        public string Id { get; private set; }
        /// <summary>
        /// Placement hints are plain auto-properties and raise no PropertyChanged, so changes after
        /// binding are not reported.
        /// </summary>
        public string InsertRelativeToId { get; set; }
        public bool InsertBefore { get; set; }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void InvokePropertyChanged([System.ComponentModel.Localizable(false)]string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Generates default id
        /// </summary>
        /// <returns></returns>
        [System.ComponentModel.Localizable(false)]
        static string GenerateDefaultId()
        {
            // Incremented before formatting, so generated ids start at 1, never 0.
            counter++;
            return string.Format("BulletItem{0}", counter);
        }
        #endregion

        /// <summary>
        /// Overridden ToString
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public override string ToString()
        {
            if (this.NavigateToUrlCommand != null)
            {
                // Shows the command's type, not its parameter, so the target URL does not appear
                // here.
                return string.Format("{0}: Description='{1}', CommandType='{2}'", this.Text, this.Description, this.NavigateToUrlCommand.GetType());
            }

            return string.Format("{0}: Description='{1}'", this.Text, this.Description);
        }
    }
}
