// Stand-in for the Windows PowerShell hosting API: one command of a pipeline, with its parameters.
namespace System.Management.Automation.Runspaces
{
    public class Command
    {
        public Command(string command)
        {
            CommandText = command;
            Parameters = new CommandParameterCollection();
        }

        public string CommandText { get; private set; }

        public CommandParameterCollection Parameters { get; private set; }
    }
}
