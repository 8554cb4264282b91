// Stand-in: the base of Windows PowerShell snap-in registrations, which PowerShell 7 and
// PowerShellStandard.Library do not have. PowerShell 7 loads the cmdlets with Import-Module, so
// nothing registers a snap-in here; like the installer it stands for, it is a component.
namespace System.Management.Automation
{
    public abstract class PSSnapInInstaller : System.ComponentModel.Component
    {
        public abstract string Name { get; }

        public abstract string Vendor { get; }

        public virtual string VendorResource
        {
            get { return null; }
        }

        public abstract string Description { get; }

        public virtual string DescriptionResource
        {
            get { return null; }
        }
    }
}
