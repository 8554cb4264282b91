// Stand-in: a Windows PowerShell snap-in registration (see PSSnapInInstaller).
namespace System.Management.Automation
{
    public abstract class PSSnapIn : PSSnapInInstaller
    {
        public virtual string[] Types
        {
            get { return null; }
        }

        public virtual string[] Formats
        {
            get { return null; }
        }
    }
}
