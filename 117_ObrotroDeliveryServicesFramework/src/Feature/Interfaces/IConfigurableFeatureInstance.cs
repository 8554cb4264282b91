/*
 * A read-only contract that exposes an instance's path, configuration location and configuration
 * type name, with no behaviour of its own.
 */
namespace Obrotro.DeliveryServices.Framework.Feature.Interfaces
{
    #region Namespaces

    using System.Management.Automation.Runspaces;
    using System.Management.Automation;


    #endregion

    public interface IConfigurableFeatureInstance
    {
        string Path { get; }

        string ConfigLocation { get; }

        string ConfigTypeName { get; }
    }
}
