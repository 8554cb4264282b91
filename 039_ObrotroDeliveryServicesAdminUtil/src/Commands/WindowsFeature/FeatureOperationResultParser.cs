using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.WindowsFeature
{
    /// <summary>
    /// Parses an output <see cref="PSObject"/> to a <see cref="FeatureOperationResult"/> instance.
    /// </summary>
    public static class FeatureOperationResultParser
    {
        private const string successParameterName = "Success";
        private const string restartParameterName = "Restart";

        /// <summary>
        /// Parses an output <see cref="PSObject"/> to a <see cref="FeatureOperationResult"/> instance.
        /// </summary>
        /// <param name="psObject">The resulting <see cref="PSObject"/> to parse.</param>
        /// <returns>A <see cref="FeatureOperationResult"/> instance containing the parsed values, or null if there were errors.</returns>
        public static FeatureOperationResult Parse(PSObject psObject)
        {
            if (psObject == null)
            {
                return null;
            }

            try
            {
                var success = psObject.GetBoolMemberValue(successParameterName);
                RestartNeeded restart = psObject.GetEnumValue<RestartNeeded>(restartParameterName);

                return new FeatureOperationResult
                                 {
                                     Success = success,
                                     Restart = restart
                                 };
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("FeatureOperationResultParser error: {0}", ex));
            }

            return null;
        }
    }
}
