/*
 * Builds the localised message for a controller that lacks a required interface by putting the
 * full type names of the controller and the expected type into the resource format; a null for
 * either becomes "<null>".
 */
namespace Obrotro.DeliveryServices.Security.Messages.Attributes.Helpers
{
    using Obrotro.DeliveryServices.Security.Messages.Attributes.Properties;

    public static class MessageAttributeLocaliser
    {
        public static string ControllerWrongType(object controller, System.Type expected)
        {
            string controllerName = (controller == null) ? "<null>" : controller.GetType().FullName;
            string expectedType = (expected == null) ? "<null>" : expected.FullName;
            return string.Format(Resources.ControllerWrongTypeFormat, controllerName, expectedType);
        }
    }
}
