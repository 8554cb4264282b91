/*
 * Cmdlet Set-DSMultipleTenancyMode switches the framework into multiple-tenant mode, and does
 * nothing when the controller already reports that mode. The switch is refused if any feature
 * instance exists. It is also refused if the stored admin console operation mode holds anything
 * other than MultipleTenant or FirstUse; an unset mode is allowed. On success it writes the
 * tenancy flag and the operation mode to the framework controller, sets the same mode at the
 * platform level, then saves the controller.
 */
using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions;
using Obrotro.DeliveryServices.Framework.Administration.Properties;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant
{
    [Cmdlet(VerbsCommon.Set, MultiTenantNoun, SupportsShouldProcess = false)]
    public class SetDSMultiTenancyMode : DSTenantBase
    {
        /// <summary>
        /// The same key is read from and written to the framework, and also written at the platform
        /// level.
        /// </summary>
        private const String AdminConsoleOperationModeKey = "AdminConsoleOperationMode";

        public const string MultipleTenantModeValue = "MultipleTenant";
        public const string FirstUseModeValue = "FirstUse";

        protected override void ProcessRecord()
        {
            using (var cmdletTracer = CreateCmdletTracer())
            {
                try
                {
                    IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;

                    if (!frameworkController.IsMultipleTenancyMode)
                    {
                        // Checked before the mode property, so existing instances are reported
                        // even when the mode would also be rejected.
                        if (frameworkController.FeatureInstances.Count > 0)
                        {
                            TraceLine("Cannot switch to multiple tenant mode, {0} feature instances exist", frameworkController.FeatureInstances.Count);
                            throw new FeatureInstancesExistException(Resources.FeaturesExistError);
                        }

                        String adminOperationModeValue = frameworkController.GetFrameworkProperty(AdminConsoleOperationModeKey);

                        // For example, null, "FirstUse" and "MultipleTenant" all proceed. The
                        // string comparison is ordinal and case-sensitive, so "firstuse" or any
                        // other value throws.
                        if (adminOperationModeValue != null && MultipleTenantModeValue != adminOperationModeValue && FirstUseModeValue != adminOperationModeValue)
                        {
                            TraceLine("Cannot switch to multiple tenant mode, framework set to {0} mode", adminOperationModeValue);
                            throw new IncompatibleModeException(string.Format(Resources.FrameworkModeIncompatibleError, adminOperationModeValue));
                        }

                        // true.ToString() stores the text "True".
                        frameworkController.SetFrameworkProperty("MultipleTenancyMode", true.ToString());
                        frameworkController.SetFrameworkProperty(AdminConsoleOperationModeKey, MultipleTenantModeValue);
                        // Sets the same key and value at the platform level, through a static call
                        // outside the framework controller.
                        StoreFrontRegistry.SetPlatformProperty(AdminConsoleOperationModeKey, MultipleTenantModeValue);
                        frameworkController.Save();
                    }
                    else
                    {
                        // Only traced, so running the cmdlet again after a switch gives no error
                        // and writes nothing.
                        TraceLine("Already in Multiple Tenant mode, no action required");
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    var exceptionMessage = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(exceptionMessage);
                }
            }
        }
    }
}
