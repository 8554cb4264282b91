namespace Obrotro.Common.Sdk
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.Common.Commands.Data;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class ClearCtxTraceSessionBySession : Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.Common.Commands.Data.GalretiaTraceSession>
    {
        
        private Obrotro.Common.Commands.Data.GalretiaTraceSession[] _TraceSessions;
        
        private bool _TraceSessions_set;
        
        private Nullable<bool> _PassThru;
        
        private bool _PassThru_set;
        
        public Obrotro.Common.Commands.Data.GalretiaTraceSession[] TraceSessions
        {
            get
            {
                return this._TraceSessions;
            }
            set
            {
                this._TraceSessions_set = true;
                this._TraceSessions = value;
            }
        }
        
        public Nullable<bool> PassThru
        {
            get
            {
                return this._PassThru;
            }
            set
            {
                this._PassThru_set = true;
                this._PassThru = value;
            }
        }
        
        public override Command Command
        {
            get
            {
                Command command = new Command("Clear-CtxTraceSession");
                if (this._TraceSessions_set)
                {
                    command.Parameters.Add("TraceSessions", this.TraceSessions);
                }
                if (this._PassThru_set)
                {
                    command.Parameters.Add("PassThru", this.PassThru);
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
