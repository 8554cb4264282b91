namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// Decides whether an ObrotroTabControl may leave its current tab for the requested one.
    /// </summary>
    public interface ITabValidator
    {
        /// <summary>
        /// Validates the current tab before the switch.
        /// </summary>
        /// <param name="tabControl">The tab control whose selection is changing.</param>
        /// <param name="e">The tab being left and the tab requested.</param>
        /// <returns>True when the switch may go ahead.</returns>
        bool ValidateTab(ObrotroTabControl tabControl, TabValidationEventArgs e);
    }
}
