/*
 * View for the failure message page; FailureText returns the resource key that the controller's
 * FailureMessageView stored.
 */
using System;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Views.Base;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Views
{
    public class FailureMessage : FormsViewBase
    {
        public String FailureText
        {
            get
            {
                // The value is a message resource key, not the displayed text.
                return (String)this.ViewData[ExplicitFormsViewConstants.FailureErrorTextKey];
            }
        }
    }
}
