// Stand-in: the part of Windows Installer that runs a managed custom action. It calls the public
// static [CustomAction] method of the given name with the session, and turns an exception thrown
// by the action into a logged failure, as Windows Installer does.
using System;
using System.Linq;
using System.Reflection;

namespace Microsoft.Deployment.WindowsInstaller
{
    public static class CustomActionHost
    {
        public static ActionResult Invoke(Type type, string entryPoint, Session session)
        {
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static).SingleOrDefault(m =>
            {
                CustomActionAttribute attribute = (CustomActionAttribute)Attribute.GetCustomAttribute(m, typeof(CustomActionAttribute));
                return attribute != null && (attribute.Name ?? m.Name) == entryPoint;
            });
            if (method == null)
            {
                session.Log("Custom action {0} was not found in {1}.", entryPoint, type.FullName);
                return ActionResult.Failure;
            }

            try
            {
                return (ActionResult)method.Invoke(null, new object[] { session });
            }
            catch (TargetInvocationException e)
            {
                session.Log("Exception thrown by custom action {0}:{1}{2}", entryPoint, Environment.NewLine, e.InnerException);
                return ActionResult.Failure;
            }
        }
    }
}
