namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    using Microsoft.ManagementConsole;

    /// <summary>
    /// The ScopeNode view.
    /// </summary>
    public interface IScopeNodeView
    {
        /// <summary>
        /// Gets the View.
        /// </summary>
        FormView View { get; }
    }
}
