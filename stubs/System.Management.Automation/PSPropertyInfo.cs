// Stand-in for the Windows PowerShell hosting API: one property of a PSObject.
namespace System.Management.Automation
{
    public class PSPropertyInfo : PSMemberInfo
    {
        public PSPropertyInfo(string name, object value) : base(name, value)
        {
        }

        public bool IsGettable
        {
            get { return true; }
        }
    }
}
