// Stand-in for the Windows PowerShell hosting API: one member of a PSObject, by name.
namespace System.Management.Automation
{
    public class PSMemberInfo
    {
        public PSMemberInfo(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; set; }
    }
}
