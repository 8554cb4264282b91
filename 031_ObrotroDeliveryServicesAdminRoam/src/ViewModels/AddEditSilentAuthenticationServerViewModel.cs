namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.Roaming.Common.ViewModels;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    /// <summary>
    /// The Add Edit Silent Authentication URL class.
    /// </summary>
    public class AddEditSilentAuthenticationServerViewModel : RoamingViewModelBase
    {
        #region Instance Fields and Constructor

        /// <summary>
        /// Field that holds the server address text.
        /// </summary>
        private string serverAddress;

        /// <summary>
        /// Field that holds the original server address.
        /// </summary>
        private string originalServerAddress;

        /// <summary>
        ///   Initializes a new instance of the <see cref="AddEditSilentAuthenticationServerViewModel" /> class
        /// </summary>
        /// <param name="messageBoxProvider">
        /// The message box provider.
        /// </param>
        public AddEditSilentAuthenticationServerViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            // An empty original marks add mode. The validator then has no existing address to
            // allow through.
            this.OriginalServerAddress = string.Empty;
            this.CustomValidation = false;
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// Gets or sets the address label.
        /// </summary>
        public string AddressLabel { get; set; }

        /// <summary>
        /// Gets or sets the resource url.
        /// </summary>
        public string ResourceURL { get; set; }

        /// <summary>
        /// Gets or sets the help text.
        /// </summary>
        public string HelpText { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether custom validation method should be used.
        /// </summary>
        public bool CustomValidation { get; set; }

        /// <summary>
        /// Gets or sets the custom validation method.
        /// </summary>
        public CustomValidationDelegate<string, string, IEnumerable<string>, string> CustomValidationMethod { get; set; }      

        /// <summary>
        /// Gets or sets the current server list.
        /// </summary>
        public ObservableCollection<string> CurrentServerList { get; set; }

        /// <summary>
        /// Gets or sets the original silient authentication url.
        /// </summary>
        public string OriginalServerAddress
        {
            get
            {
                return this.originalServerAddress;
            }

            set
            {
                // Trimmed the same way as ServerAddress so the two compare on equal terms. Unlike
                // ServerAddress, this raises no change notification.
                this.originalServerAddress = value != null ? value.Trim() : null;
            }
        }

        /// <summary>
        /// Gets or sets the server address.
        /// </summary>
        public string ServerAddress
        {
            get
            {
                return this.serverAddress;
            }

            set
            {
                // Trimming on set keeps leading or trailing spaces from making one address look
                // different from another when it is compared against the original or the list.
                this.serverAddress = value != null ? value.Trim() : null;
                this.InvokePropertyChanged("ServerAddress");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The internal validation method.
        /// </summary>
        protected override void ValidateInternal()
        {
            // The base checks run first, but IsValid and InvalidReason are set again below, so
            // only this method's result is kept.
            base.ValidateInternal();

            bool isValid = true;
            string reason = null;
                       
            if (this.CustomValidation)
            {
                Logger.TraceInfo("Customvalidation specified");

                // With CustomValidation on and no method assigned, isValid stays true and reason
                // stays null, so any address passes.
                if (this.CustomValidationMethod != null)
                {
                    // The delegate receives the already trimmed address, the original address and
                    // the current list, and it alone sets the reason text.
                    isValid = this.CustomValidationMethod(this.ServerAddress, this.OriginalServerAddress, this.CurrentServerList, out reason);
                }
            }
            else
            {
                // ResourceURL is appended to the address before checking, so the whole URL is
                // validated rather than the host part alone. A null ServerAddress or ResourceURL
                // concatenates as empty, so the validator then gets an empty string, not null.
                string urlToBeValidated = (this.ServerAddress + this.ResourceURL).Trim();

                // InitialUrl lets an edit keep its own unchanged address, and InvalidUrls holds
                // the addresses already in the list, so entering a duplicate fails.
                UrlValidationResult validationResult =
                    new UrlValidator
                        {
                            InitialUrl = this.OriginalServerAddress,
                            InvalidUrls = this.CurrentServerList
                        }.Validate(urlToBeValidated);
                isValid = (validationResult == UrlValidationResult.Valid);
                reason = validationResult.InvalidReason;
            }

            // Both values are always written, so a reason from an earlier failed check never
            // lingers after a valid one.
            this.IsValid = isValid;
            this.InvalidReason = reason;
        }

        /// <summary>
        /// The save changes internal reason.
        /// </summary>
        protected override void SaveChangesInternal()
        {
        }

        /// <summary>
        /// Delegate method to be used for creating custom validation against a url.
        /// </summary>
        /// <param name="urlToValidate">url to be validated</param>
        /// <param name="initialUrl">url for which the validation should not happen</param>
        /// <param name="urlsList">urls that should not match the validUrl</param>
        /// <param name="invalidReason">reason sent when invalid</param>
        /// <typeparam name="T1">url Type</typeparam>
        /// <typeparam name="T2">initial url type</typeparam>
        /// <typeparam name="T3">urls collection type</typeparam>
        /// <typeparam name="T4">reason type</typeparam>
        /// <returns>True if it's valid false otherwise</returns>
        public delegate bool CustomValidationDelegate<T1, T2, T3, T4>(T1 urlToValidate, T2 initialUrl, T3 urlsList, out T4 invalidReason);

        #endregion
    }
}
