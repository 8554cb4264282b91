using Obrotro.Management.Automation;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System;
using System.Management.Automation;
using Obrotro.Common.Commands.Data;
namespace Obrotro.Common.Sdk {
  [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
  public class StopCtxTraceSessionByServerName
       : ShouldProcessCommandGeneratorBase, ICommandGenerator<GalretiaTraceSession> {

    private System.String[] _ServerName;
    private bool _ServerName_set;
    public System.String[] ServerName {
      get {
                return _ServerName;
      }
      set {
        _ServerName_set = true;
        _ServerName = value;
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
if (_ServerName_set) { cmd.Parameters.Add("ServerName", ServerName); }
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
