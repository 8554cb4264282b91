/*
 * Deployment step that creates a Windows service with sc.exe, set to start on demand, and then
 * sets its description; rollback deletes the service if it exists.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Service
{
    /// <summary>
    /// Installs a Windows service for an executable under an account; rolling back removes it.
    /// </summary>
    public class InstallServiceStep : DeploymentStep
    {
        private readonly string executable;
        private readonly string serviceName;
        private readonly string displayName;
        private readonly string description;
        private readonly string account;
        private readonly string password;

        public InstallServiceStep(string executable, string serviceName, string displayName, string description, string account, string password)
        {
            this.executable = executable;
            this.serviceName = serviceName;
            this.displayName = displayName;
            this.description = description;
            this.account = account;
            this.password = password;
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            // sc.exe takes each option name with its trailing "=" as one argument and the value as
            // the next, e.g. service "Svc" and executable "C:\a b\s.exe" give: create Svc binPath=
            // "C:\a b\s.exe" DisplayName= ... start= demand.
            var arguments = new List<string> { "create", serviceName, "binPath=", executable, "DisplayName=", displayName, "start=", "demand" };
            // With no account the obj= option is left out for sc.exe to decide; password= is
            // likewise added only when one is given.
            if (!string.IsNullOrEmpty(account))
            {
                arguments.AddRange(new[] { "obj=", account });
            }

            if (!string.IsNullOrEmpty(password))
            {
                arguments.AddRange(new[] { "password=", password });
            }

            ServiceControlManager.Run(arguments.ToArray());
            // Reached only after create succeeded, because Run throws on a nonzero exit code.
            ServiceControlManager.Run("description", serviceName, description);
        }

        public override void RollBack()
        {
            // Checked first so a rollback after a failed create does not itself fail on a missing
            // service.
            if (ServiceControlManager.IsInstalled(serviceName))
            {
                ServiceControlManager.Run("delete", serviceName);
            }
        }
    }
}
