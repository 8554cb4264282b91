/*
 * Contract for a component that handles the program's command line.
 */
namespace Obrotro.Velbelia.Common
{
    public interface ICommandLineProcessor
    {
        void ProcessCommandLine();
    };
}
