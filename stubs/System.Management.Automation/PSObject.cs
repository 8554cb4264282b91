// Stand-in for the Windows PowerShell hosting API: an object that a pipeline wrote, with its
// properties by name.
using System.Collections.Generic;

namespace System.Management.Automation
{
    public class PSObject
    {
        public PSObject(object baseObject)
        {
            BaseObject = baseObject;
            Properties = new PSMemberInfoCollection<PSPropertyInfo>();
            var values = baseObject as IDictionary<string, object>;
            if (values != null)
            {
                foreach (var pair in values)
                {
                    Properties.Add(new PSPropertyInfo(pair.Key, pair.Value));
                }
            }
        }

        public object BaseObject { get; private set; }

        public PSMemberInfoCollection<PSPropertyInfo> Properties { get; private set; }

        public override string ToString()
        {
            return BaseObject == null ? string.Empty : BaseObject.ToString();
        }
    }
}
