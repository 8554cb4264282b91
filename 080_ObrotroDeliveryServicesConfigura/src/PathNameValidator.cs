/*
 * Rejects string configuration values that PathUtilities.IsPathNameValid does not accept, tracing
 * the value and throwing ConfigurationErrorsException. MachineNameValidator builds on this check.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Configuration.Properties;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public class PathNameValidator : ConfigurationValidatorBase
    {
        public override bool CanValidate(Type type)
        {
            return (type == typeof(string));
        }

        /// <summary>
        /// DebuggerNonUserCode marks this method as not user code, so the debugger steps over it.
        /// </summary>
        [DebuggerNonUserCode]
        public override void Validate(object value)
        {
            var input = value as string;
            if (!PathUtilities.IsPathNameValid(input))
            {
                Trace.TraceError("{0} is not a valid path", input);
                throw new ConfigurationErrorsException(String.Format(Resources.IllegalConfigurationPathFormat, input));
            }
        }
    }
}
