using System.Management.Automation.Runspaces;

namespace Obrotro.Management.Automation
{
    /// <summary>
    /// The command of a generator, with the common parameters that every cmdlet takes.
    /// </summary>
    public abstract class CommandGeneratorBase
    {
        public abstract Command Command { get; }

        public bool? Verbose { get; set; }

        protected virtual void AddCommonParameters(Command command)
        {
            if (Verbose.HasValue)
            {
                command.Parameters.Add("Verbose", Verbose.Value);
            }
        }
    }
}
