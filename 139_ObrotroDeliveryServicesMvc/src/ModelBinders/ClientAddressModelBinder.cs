using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Mvc.ModelBinders
{
    /// <summary>
    /// Model binder that provides the connected computer's network address
    /// </summary>
    public class ClientAddressModelBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            // only a string model can receive the address,
            // so we need to check the actual type bound to 
            if (!typeof(string).IsAssignableFrom(bindingContext.ModelType))
            {
                return null;
            }

            // When it's a string, determine the client address
            var request = controllerContext.HttpContext.Request;
            return request.GetClientAddress();
        }
    }
}
