namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    /// <summary>
    /// A scope node that a plug-in assembly supplies, as discovery, navigation, views and
    /// extensions see it.
    /// </summary>
    public interface IPluggableScopeNode : IPluggableScopeNodeFramework
    {
    }
}
