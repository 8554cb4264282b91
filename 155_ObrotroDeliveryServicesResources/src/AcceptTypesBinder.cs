namespace Obrotro.DeliveryServices.ResourcesCommon.Parsers
{
    using System.Web.Mvc;

    /// <summary>
    /// A model binder that binds the accept types of the request
    /// </summary>
    public class AcceptTypesBinder : IModelBinder
    {
        /// <summary>
        /// Bind the model for the specified context
        /// </summary>
        /// <param name="controllerContext">the controller context</param>
        /// <param name="bindingContext">the binding context</param>
        /// <returns>whatever this binder is expected to bind</returns>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            // Request.AcceptTypes can be null when the request sends no Accept header, so callers
            // would otherwise need their own null check.
            var acceptTypes = controllerContext.HttpContext.Request.AcceptTypes;
            // An empty array stands in for null, so an action can always enumerate the bound
            // value.
            return acceptTypes ?? new string[] {};
        }
    }
}
