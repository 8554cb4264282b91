/*
 * Contract for a component that validates the configuration XML.
 */
namespace Obrotro.Velbelia.Common
{
    public interface IConfigValidator
    {
        void ValidateConfigXml();
    };
}
