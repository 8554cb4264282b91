using System;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Timing {
    /// The consumer classes which implement this interface get called whenever an action method is completed that was registered
    /// to be "timed"
    public interface ITimedActionConsumer
    {
        /// The callback occurs whenever any timed method is executed so that they consumers can handle the information
        /// in their own way.
        void TimedActionOccurred(TimeSpan duration, ControllerContext controllerContext, string actionName);
    }
}
