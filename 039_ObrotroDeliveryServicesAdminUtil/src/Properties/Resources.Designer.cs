namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Properties
{

    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.DeliveryServices.Admin.Utils.PowerShell.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string CommandRunnerFactory_AddModule_Failed_to_import_required_module
        {
            get
            {
                return ResourceManager.GetString("CommandRunnerFactory_AddModule_Failed_to_import_required_module", resourceCulture);
            }
        }

        internal static string CommandRunnerFactory_AddModule_PowerShell_module_not_found
        {
            get
            {
                return ResourceManager.GetString("CommandRunnerFactory_AddModule_PowerShell_module_not_found", resourceCulture);
            }
        }

        internal static string CommandRunnerFactory_SetProcessExecutionPolicy_Failed_to_set_process_execution_policy
        {
            get
            {
                return ResourceManager.GetString("CommandRunnerFactory_SetProcessExecutionPolicy_Failed_to_set_process_execution_policy", resourceCulture);
            }
        }

        internal static string PowerShellCommandRunner_CheckModuleSignedError
        {
            get
            {
                return ResourceManager.GetString("PowerShellCommandRunner_CheckModuleSignedError", resourceCulture);
            }
        }

        internal static string PowerShellCommandRunner_InvokeCommand_An_error_ocured_during_running_a_PowerShell_command
        {
            get
            {
                return ResourceManager.GetString("PowerShellCommandRunner_InvokeCommand_An_error_ocured_during_running_a_PowerShell_command", resourceCulture);
            }
        }

        internal static string PowerShellCommandRunner_RunCommand_An_error_occured_running_the_command
        {
            get
            {
                return ResourceManager.GetString("PowerShellCommandRunner_RunCommand_An_error_occured_running_the_command", resourceCulture);
            }
        }

        internal static string UtilitiesBL_AddCertificate_called
        {
            get
            {
                return ResourceManager.GetString("UtilitiesBL_AddCertificate_called", resourceCulture);
            }
        }

        internal static string UtilitiesBL_CreateSelfSignedCertificate_Creating_a_Self_Signed_certificate_called
        {
            get
            {
                return ResourceManager.GetString("UtilitiesBL_CreateSelfSignedCertificate_Creating_a_Self_Signed_certificate_called", resourceCulture);
            }
        }

        internal static string UtilitiesBL_GetCertificate_by_thumbprint_called
        {
            get
            {
                return ResourceManager.GetString("UtilitiesBL_GetCertificate_by_thumbprint_called", resourceCulture);
            }
        }

        internal static string UtilitiesBL_RemoveCertificate_called
        {
            get
            {
                return ResourceManager.GetString("UtilitiesBL_RemoveCertificate_called", resourceCulture);
            }
        }
    }
}
