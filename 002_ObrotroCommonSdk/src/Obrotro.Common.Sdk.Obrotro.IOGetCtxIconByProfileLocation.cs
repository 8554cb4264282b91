namespace Obrotro.Common.Sdk
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetCtxIconByProfileLocation : Obrotro.Management.Automation.CommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.Common.Commands.Data.GalretiaIcon>
    {
        
        private string _ProfileLocation;
        
        private bool _ProfileLocation_set;
        
        private string _ProfileProgramName;
        
        private bool _ProfileProgramName_set;
        
        private System.Nullable<bool> _ProfileDefault;
        
        private bool _ProfileDefault_set;
        
        private System.Nullable<int> _Index;
        
        private bool _Index_set;
        
        public GetCtxIconByProfileLocation(string ProfileLocation)
        {
            this.ProfileLocation = ProfileLocation;
        }

        public string ProfileLocation
        {
            get
            {
                return _ProfileLocation;
            }
            set
            {
                _ProfileLocation_set = true;
                _ProfileLocation = value;
            }
        }
        
        public string ProfileProgramName
        {
            get
            {
                return _ProfileProgramName;
            }
            set
            {
                _ProfileProgramName_set = true;
                _ProfileProgramName = value;
            }
        }
        
        public System.Nullable<bool> ProfileDefault
        {
            get
            {
                return _ProfileDefault;
            }
            set
            {
                _ProfileDefault_set = true;
                _ProfileDefault = value;
            }
        }
        
        public System.Nullable<int> Index
        {
            get
            {
                return _Index;
            }
            set
            {
                _Index_set = true;
                _Index = value;
            }
        }
        
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                System.Management.Automation.Runspaces.Command command1 = new System.Management.Automation.Runspaces.Command("Get-CtxIcon");
                if (_ProfileLocation_set) {
                    command1.Parameters.Add("ProfileLocation", ProfileLocation);
                }
                if (_ProfileProgramName_set) {
                    command1.Parameters.Add("ProfileProgramName", ProfileProgramName);
                }
                if (_ProfileDefault_set) {
                    command1.Parameters.Add("ProfileDefault", ProfileDefault);
                }
                if (_Index_set) {
                    command1.Parameters.Add("Index", Index);
                }
                this.AddCommonParameters(command1);
                return command1;
            }
        }
        public System.Collections.Generic.IEnumerable<Obrotro.Common.Commands.Data.GalretiaIcon> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            if ((results != null)) {
                System.Collections.Generic.IEnumerator<System.Management.Automation.PSObject> enumerator1 = results.GetEnumerator();
                try {
                    while (enumerator1.MoveNext()) {
                        System.Management.Automation.PSObject result1 = enumerator1.Current;
                        Obrotro.Common.Commands.Data.GalretiaIcon temp1 = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.Common.Commands.Data.GalretiaIcon>(result1);
                        if ((temp1 == null)) {
                            continue;
                        }
                        yield return temp1;
                    }
                }
                finally {
                    enumerator1.Dispose();
                }
            }
        }
    }
}
