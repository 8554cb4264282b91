using System;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers;
using Obrotro.DeliveryServices.Localisation.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base
{
    /// <summary>
    /// Form views are at the root level of the View directory, in the Views namespace. They can direct all of the rendering
    /// required for the authentication request or include other views, particularly those under Views.Controls.
    /// </summary>
    public abstract class FormsViewBase : ViewPage
    {
        /// <summary>
        /// The content type chosen by the controller is applied before the page renders.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Response.ContentType = (string)ViewData[FormsViewConstants.ContentType];
            base.OnLoad(e);
        }
        /// <summary>
        /// Returns the action URL for the next stage in the sequence.
        /// </summary>
        public string ActionUrl
        {
            get
            {
                // Null unless an action stored this key in ViewData.
                return (string)ViewData[FormsViewConstants.ActionUrlKey];
            }
        }

        public string CancelUrl
        {
            get
            {
                return (string)ViewData[FormsViewConstants.CancelActionUrlKey];
            }
        }

        /// <summary>
        /// Returns the current state of the sequence. Refer to <see cref="FormsControllerBase.ClientResult"/> for
        /// possible values.
        /// </summary>
        public string ClientResult
        {
            get
            {
                return (string)ViewData[FormsViewConstants.ClientResult];
            }
        }

        /// <summary>
        /// Returns the current status of the client Refer to <see cref="FormsControllerBase.ClientStatus"/> for
        /// possible values.
        /// </summary>
        public string ClientStatus
        {
            get
            {
                return (string)ViewData[FormsViewConstants.ClientStatus];
            }
        }

        /// <summary>
        /// Returns the current status of the client Refer to <see cref="FormsControllerBase.ClientLogMessage"/> for
        /// possible values.
        /// </summary>
        public string ClientLogMessage
        {
            get
            {
                return (string)ViewData[FormsViewConstants.ClientLogMessage];
            }
        }

        /// <summary>
        /// Returns all info message keys to be rendered into the response.
        /// </summary>
        public FormsMessage[] InfoMessages
        {
            get
            {
                return GetMessages(FormsViewConstants.InfoMessages);
            }
        }

        /// <summary>
        /// Returns all warning message keys to be rendered into the response.
        /// </summary>
        public FormsMessage[] WarningMessages
        {
            get
            {
                return GetMessages(FormsViewConstants.WarningMessages);
            }
        }

        /// <summary>
        /// Returns all error message keys to be rendered into the response.
        /// </summary>
        public FormsMessage[] ErrorMessages
        {
            get
            {
                return GetMessages(FormsViewConstants.ErrorMessages);
            }
        }

        private FormsMessage[] GetMessages(string messagesKey)
        {
            var messages = ViewData[messagesKey] as FormsMessage[];
            // Views never get null, even when the controller set no messages.
            return messages ?? new FormsMessage[0];
        }

        public string Platform
        {
            get
            {
                return (string)ViewData[FormsViewConstants.PlatformKey];
            }
        }

        /// <summary>
        /// Returns an implementation of ILocaliser, for use in localisation within views.
        /// </summary>
        public ILocaliser Localiser
        {
            get
            {
                return ViewData[FormsViewConstants.Localiser] as ILocaliser;
            }
        }

        /// <summary>
        /// Evaluate a key against the localiser using the view platform. If no view platform string or no platform specific string is found,
        /// the key itself is evaluated instead.
        /// </summary>
        /// <param name="key">The key to localise.</param>
        /// <returns>The value corresponding to the key from the localiser.</returns>
        public string PlatformLocalise(string key)
        {
            return PlatformLocalise(key, null);
        }

        /// <summary>
        /// Evaluate a key against the localiser using the view platform. If no view platform string or no platform specific string is found,
        /// the key itself is evaluated instead.
        /// </summary>
        /// <param name="key">The key to localise.</param>
        /// <param name="args">Parameters for substitution into the localised string.</param>
        /// <returns>The value corresponding to the key from the localiser.</returns>
        public string PlatformLocalise(string key, params object[] args)
        {
            ILocaliser localiser = Localiser;
            if (localiser != null)
            {
                // For example, key "title" on platform "iPhone" tries "title.iPhone" first. An
                // empty platform gives "title.".
                string platformKey = String.Format("{0}.{1}", key, Platform);
                var localisedValue = localiser.GetString(platformKey, args);
                // An echoed key is read as a missing entry, so the plain key is tried next.
                if (!platformKey.Equals(localisedValue))
                {
                    return localisedValue;
                }
                return localiser.GetString(key, args);

            }
            return key;
        }

        /// <summary>
        /// Evaluate a key against the localiser.
        /// </summary>
        /// <param name="key">The key to localise.</param>
        /// <returns>The value corresponding to the key from the localiser.</returns>
        public string Localise(string key)
        {
            return Localise(key, null);
        }

        /// <summary>
        /// Evaluate a key against the localiser with the given arguments.
        /// </summary>
        /// <param name="key">The key to localise.</param>
        /// <param name="args">Parameters for substitution into the localised string.</param>
        /// <returns>The value corresponding to the key from the localiser.</returns>
        public string Localise(string key, params object[] args)
        {
            ILocaliser localiser = Localiser;
            return localiser != null ? localiser.GetString(key, args) : key;
        }
    }
}
