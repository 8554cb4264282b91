using System;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers;
using Obrotro.DeliveryServices.Localisation.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base
{
    /// <summary>
    /// Control views (within the Views.Controls namespace) must inherit from this class and override <see cref="ViewUserControl.Render"/>. Control views will
    /// be merged into hosting views to provide complex user interface constructs.
    /// </summary>
    public abstract class FormsViewControlBase<T> : ViewUserControl<T> where T : class
    {
        /// <summary>
        /// Returns the User Agent Platform value for this view.
        /// </summary>
        public string Platform
        {
            get
            {
                // Set by FormsControllerBase.View from the parsed user agent; it is empty when no
                // platform was found.
                return (string)ViewData[FormsViewConstants.PlatformKey];
            }
        }

        public ILocaliser Localiser
        {
            get { return ViewData[FormsViewConstants.Localiser] as ILocaliser; }
        }

        /// <summary>
        /// Passing null makes args a null array rather than an array holding one null.
        /// </summary>
        public string PlatformLocalise(string key)
        {
            return PlatformLocalise(key, null);
        }

        public string PlatformLocalise(string key, params object[] args)
        {
            ILocaliser localiser = Localiser;
            if (localiser != null)
            {
                // For example, key "title" on platform "iPhone" tries "title.iPhone" first.
                string platformKey = String.Format("{0}.{1}", key, Platform);
                var trans = localiser.GetString(platformKey, args);
                // The localiser is taken to return the key itself when no entry exists, so an
                // echoed key means there is no platform-specific text.
                if (!platformKey.Equals(trans))
                {
                    return trans;
                }
                return localiser.GetString(key, args);
                
            }
            // With no localiser the key itself is shown.
            return key;
        }

        public string Localise(string key)
        {
            return Localise(key, null);
        }

        public string Localise(string key, params object[] args)
        {
            ILocaliser localiser = Localiser;
            return localiser != null ? localiser.GetString(key, args) : key;
        }
    }
}
