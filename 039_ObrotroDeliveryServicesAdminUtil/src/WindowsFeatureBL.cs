namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell
{
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.WindowsFeature;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// Windows Feature Business Layer
    /// Administrator using this layer is required to at least run as local administrator to add or remove features
    /// </summary>
    public class WindowsFeatureBL : IWindowsFeatureBL
    {
        /// <summary>
        /// The factory is stored and not used here; each operation asks it for a new runner, so no
        /// runner is shared between calls.
        /// </summary>
        public WindowsFeatureBL(ICommandRunnerFactory commandRunnerFactory)
        {
            this.CommandRunnerFactory = commandRunnerFactory;
        }

        /// <summary>
        /// Gets or sets a base command runner factory.
        /// </summary>
        /// <value>
        /// The base command runner factory.
        /// </value>
        protected ICommandRunnerFactory CommandRunnerFactory { get; set; }

        /// <summary>
        /// Determines whether the feature on the local machine.
        /// </summary>
        /// <param name="featureName">Name of the feature.</param>
        /// <returns>true if feature is installed ; otherwise false.</returns>
        public bool IsFeatureInstalled(string featureName)
        {
            GetWindowsFeatureInstalledCommand getWindowFeatures = new GetWindowsFeatureInstalledCommand(featureName);
            // The command object carries its own output: IsInstalled is read from it only after
            // RunCommand returns, so the run must come first.
            this.CommandRunnerFactory.Create().RunCommand(getWindowFeatures);
            return getWindowFeatures.IsInstalled;
        }

        /// <summary>
        /// Adds the feature on the local machine
        /// </summary>
        /// <param name="featureName">Name of the feature.</param>
        /// <returns>FeatureOperationResult contains if the feature is successfully added or not. If its not successful reason for failure is also provided.</returns>
        public FeatureOperationResult AddFeature(string featureName)
        {
            // A new command per call keeps each result tied to this feature name and this attempt.
            AddWindowsFeatureCommand addWindowsFeature = new AddWindowsFeatureCommand(featureName);
            // Result is filled in by running the command. Reading it before RunCommand would not
            // reflect the add attempt.
            this.CommandRunnerFactory.Create().RunCommand(addWindowsFeature);
            return addWindowsFeature.Result;
        }

        /// <summary>
        /// Removes the feature on the local machine
        /// </summary>
        /// <param name="featureName">Name of the feature.</param>
        /// <returns> FeatureOperationResult contains if the feature is successfully removed or not. If its not successful reason for failure is also provided.</returns>
        public FeatureOperationResult RemoveFeature(string featureName)
        {
            RemoveWindowsFeatureCommand removeWindowsFeature = new RemoveWindowsFeatureCommand(featureName);
            // The same pattern as AddFeature: a fresh runner, then the outcome read from the
            // command once the run has finished.
            this.CommandRunnerFactory.Create().RunCommand(removeWindowsFeature);
            return removeWindowsFeature.Result;
        }
    }
}
