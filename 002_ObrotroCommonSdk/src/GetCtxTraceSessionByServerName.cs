namespace Obrotro.Common.Sdk
{
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.Common.Commands.Data;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetCtxTraceSessionByServerName : Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.Common.Commands.Data.GalretiaTraceSession>
    {
        
        private string[] _ServerName;
        
        private bool _ServerName_set;
        
        public string[] ServerName
        {
            get
            {
                return this._ServerName;
            }
            set
            {
                this._ServerName_set = true;
                this._ServerName = value;
            }
        }
        
        public override Command Command
        {
            get
            {
                Command command = new Command("Get-CtxTraceSession");
                if (this._ServerName_set)
                {
                    command.Parameters.Add("ServerName", this.ServerName);
                }
                this.AddCommonParameters(command);
                return command;
            }
        }
        
        public IEnumerable<GalretiaTraceSession> ParseResult(IEnumerable<PSObject> results)
        {
            if ((results != null))
            {
                IEnumerator<PSObject> enumerator = results.GetEnumerator();
                try
                {
                    for (
                    ; enumerator.MoveNext(); 
                    )
                    {
                        PSObject result = enumerator.Current;
                        GalretiaTraceSession typedResult = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<GalretiaTraceSession>(result);
                        if ((null != typedResult))
                        {
                            yield return typedResult;
                        }
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }
            }
        }
    }
}
