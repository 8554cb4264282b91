// Stand-in for the Windows PowerShell hosting API: one property of a PSObject.
namespace System.Management.Automation
{
    public class PSPropertyInfo
    {
        public PSPropertyInfo(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; set; }

        public bool IsGettable
        {
            get { return true; }
        }
    }
}
