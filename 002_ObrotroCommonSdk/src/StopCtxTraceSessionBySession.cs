using Obrotro.Management.Automation;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System;
using System.Management.Automation;
using Obrotro.Common.Commands.Data;
namespace Obrotro.Common.Sdk {
  [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
  public class StopCtxTraceSessionBySession
       : ShouldProcessCommandGeneratorBase, ICommandGenerator<GalretiaTraceSession> {

    private Obrotro.Common.Commands.Data.GalretiaTraceSession[] _TraceSessions;
    private bool _TraceSessions_set;
    public Obrotro.Common.Commands.Data.GalretiaTraceSession[] TraceSessions {
      get {
                return _TraceSessions;
      }
      set {
        _TraceSessions_set = true;
        _TraceSessions = value;
      }
    }

    private System.Nullable<bool> _PassThru;
    private bool _PassThru_set;
    public System.Nullable<bool> PassThru {
      get {
                return _PassThru;
      }
      set {
        _PassThru_set = true;
        _PassThru = value;
      }
    }

    public override Command Command {
      get {
        var cmd = new Command("Stop-CtxTraceSession");
if (_TraceSessions_set) { cmd.Parameters.Add("TraceSessions", TraceSessions); }
if (_PassThru_set) { cmd.Parameters.Add("PassThru", PassThru); }
        AddCommonParameters(cmd);
        return cmd;
      }
    }

    public IEnumerable<GalretiaTraceSession> ParseResult(IEnumerable<PSObject> results) {
if (results != null) {
foreach (var result in results)
{
var session = PSObjectHelper.ConvertTo<GalretiaTraceSession>(result);
if (session != null)
{
yield return session;
}
}
}
    }
  }
}
