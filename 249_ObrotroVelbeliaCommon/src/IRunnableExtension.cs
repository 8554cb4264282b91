/*
 * Contract for an extension that exposes a single Run entry point.
 */
namespace Obrotro.Velbelia.Common
{
    public interface IRunnableExtension
    {
        void Run();
    };
}
