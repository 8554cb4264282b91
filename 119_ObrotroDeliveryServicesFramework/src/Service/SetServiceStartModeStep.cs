/*
 * Deployment step that maps a start mode onto sc.exe's start= values and applies it with sc
 * config; it does not override RollBack.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    /// <summary>
    /// Sets how a Windows service starts.
    /// </summary>
    public class SetServiceStartModeStep : DeploymentStep
    {
        private readonly string serviceName;
        private readonly ServiceStartMode startMode;

        public SetServiceStartModeStep(string serviceName, ServiceStartMode startMode)
        {
            this.serviceName = serviceName;
            this.startMode = startMode;
        }

        /// <summary>
        /// The start modes; the callers name the delayed automatic start in several ways.
        /// </summary>
        public enum ServiceStartMode
        {
            Automatic,
            AutomaticDelayed,
            /// <summary>
            /// The aliases share AutomaticDelayed's value, so the switch sees them all as that one
            /// case.
            /// </summary>
            DelayedAutomatic = AutomaticDelayed,
            AutomaticDelayedStart = AutomaticDelayed,
            DelayedStart = AutomaticDelayed,
            /// <summary>
            /// Numbering goes on from the last alias: Automatic is 0, AutomaticDelayed and its
            /// aliases 1, Manual 2, Disabled 3.
            /// </summary>
            Manual,
            Disabled
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            string start;
            switch (startMode)
            {
                case ServiceStartMode.Automatic:
                    start = "auto";
                    break;
                case ServiceStartMode.AutomaticDelayed:
                    start = "delayed-auto";
                    break;
                case ServiceStartMode.Disabled:
                    start = "disabled";
                    break;
                // Manual and any number outside the enum land here, so an unknown value becomes a
                // demand start.
                default:
                    start = "demand";
                    break;
            }

            ServiceControlManager.Run("config", serviceName, "start=", start);
        }
    }
}
