/*
 * View model of the change password page; every property reads a ViewData entry that the
 * controller's ChangePasswordView sets, so the page must be rendered through that method.
 */
using System;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views
{
    public class ChangePassword : FormsViewBase
    {
        /// <summary>
        /// Patterns for the password fields: ".*" also accepts an empty value, while ".+" needs at
        /// least one character.
        /// </summary>
        private const string EmptyConstraint = ".*";
        private const string NonEmptyConstraint = ".+";

        public String PasswordConstraint
        {
            get
            {
                // Unboxing throws when the entry is missing, so the controller must always set it.
                var emptyAllowed = (Boolean)this.ViewData[ExplicitFormsViewConstants.EmptyPasswordAllowedKey];

                return emptyAllowed ? EmptyConstraint : NonEmptyConstraint;
            }
        }

        public String Username
        {
            get
            {
                return (String)this.ViewData[ExplicitFormsViewConstants.UserKey];
            }
        }

        public String InfoText
        {
            get
            {
                return (String)this.ViewData[ExplicitFormsViewConstants.ChangePasswordInfoTextKey];
            }
        }
    }
}
