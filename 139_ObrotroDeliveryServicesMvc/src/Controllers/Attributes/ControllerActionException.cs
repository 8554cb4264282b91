/*
 * Exception that carries the ActionResult to answer with; the constructor rejects null, so
 * ErrorResult is never null.
 */
using System;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes
{
    public class ControllerActionException : Exception
    {
        public ControllerActionException(ActionResult errorResult)
        {
            if (errorResult == null) throw new ArgumentNullException("errorResult");

            ErrorResult = errorResult;
        }

        public ActionResult ErrorResult { get; private set; }
    }
}
