using System.Management.Automation.Runspaces;

namespace Obrotro.Management.Automation
{
    /// <summary>
    /// The command of a generator for a cmdlet that changes something, which also takes WhatIf
    /// and Confirm.
    /// </summary>
    public abstract class ShouldProcessCommandGeneratorBase : CommandGeneratorBase
    {
        public bool? WhatIf { get; set; }

        public bool? Confirm { get; set; }

        protected override void AddCommonParameters(Command command)
        {
            base.AddCommonParameters(command);
            if (WhatIf.HasValue)
            {
                command.Parameters.Add("WhatIf", WhatIf.Value);
            }
            if (Confirm.HasValue)
            {
                command.Parameters.Add("Confirm", Confirm.Value);
            }
        }
    }
}
