/*
 * Both MSI custom actions here ask UninstallHelper.CountFeatureInstances how many feature
 * instances remain. GetFeatureInstanceCount stores that count in the FEATURE_INSTANCE_COUNT
 * session property, or returns Failure if counting throws. UninstallFeatureClasses removes the
 * feature classes only when the count is not above zero. It returns Failure if instances remain or
 * if counting or removal throws. Exceptions that reach its outer handler are logged and reported
 * as Success.
 */
namespace ProductInstallerCustomActions
{
    using Obrotro.DeliveryServices.Framework.Uninstall;
    using Microsoft.Deployment.WindowsInstaller;
    using System;

    /// <summary>Uninstall custom actions implementation</summary>
    public class FeatureUninstallCustomActions
    {
        /// <summary>Get the number of feature instances in the database and populate MSI property with the count.</summary>
        /// <param name="session">The MSI session object.</param>
        /// <returns>The MSI action return value.</returns>
        [CustomAction]
        public static ActionResult GetFeatureInstanceCount(Session session)
        {
            try
            {
                session.Log("GetFeatureInstanceCount starts.");

                int count = UninstallHelper.CountFeatureInstances();
                session.Log("GetFeatureInstanceCount found " + count + " feature instances.");

                // The property holds the count as a decimal string, for example "3" for three
                // instances, and it is set only when counting succeeds.
                session["FEATURE_INSTANCE_COUNT"] = count.ToString();
                return ActionResult.Success;
            }
            catch (Exception e)
            {
                session.Log("GetFeatureInstanceCount instance count failed:");
                session.Log(e.Message);
                // Only the message is logged here, not the stack trace, and the property is left
                // unset.
                return ActionResult.Failure;
            }
        }

        /// <summary>
        ///     The custom action to uninstall all Feature Classes.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <returns>ActionResult.Success</returns>
        [CustomAction]
        public static ActionResult UninstallFeatureClasses(Session session)
        {
            try
            {
                session.Log("UninstallFeatureClasses starting.");

                // Look for instances first
                try
                {
                    // Counting runs before removal so that classes are not removed while instances
                    // exist; a count of 2, for example, returns Failure at this point.
                    int count = UninstallHelper.CountFeatureInstances();
                    session.Log("UninstallFeatureClasses found " + count + " feature instances.");
                    if (count > 0)
                    {
                        session.Log("Returning failure for UninstallFeatureClasses as feature instance still exist.");
                        return ActionResult.Failure;
                    }
                }
                catch (Exception e)
                {
                    session.Log("Feature instance count failed:");
                    session.Log(e.Message);
                    return ActionResult.Failure;
                }

                session.Log("Uninstalling feature classes");
                try
                {
                    // Reached only when the count is zero or less and counting did not throw.
                    UninstallHelper.UninstallFeatureClasses();
                    session.Log("Feature classes uninstalled");
                }
                catch (Exception e)
                {
                    session.Log("UninstallFeatureClasses failed:");
                    session.Log(e.Message);
                    return ActionResult.Failure;
                }

                session.Log("UninstallFeatureClasses completed okay.");
                return ActionResult.Success;
            }
            catch (Exception e)
            {
                // Only exceptions thrown outside the inner try blocks land here; they are logged
                // with type, message and stack trace and then reported as Success.
                session.Log(
                    "UninstallFeaturesInstancesAndClasses encountered exception of type: '{0}' with message '{1}' and stack trace '{2}'",
                    e.GetType().AssemblyQualifiedName,
                    e.Message,
                    e.StackTrace);

                // Return true to prevent failure
                return ActionResult.Success;
            }
        }
    }
}
