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
            Members = new PSMemberInfoCollection<PSMemberInfo>();
            // Unlike PowerShell, this stub makes a dictionary's entries its properties and gives
            // other objects none.
            var values = baseObject as IDictionary<string, object>;
            if (values != null)
            {
                foreach (var pair in values)
                {
                    var property = new PSPropertyInfo(pair.Key, pair.Value);
                    Properties.Add(property);
                    Members.Add(property);
                }
            }
        }

        public object BaseObject { get; private set; }

        public PSMemberInfoCollection<PSPropertyInfo> Properties { get; private set; }

        public PSMemberInfoCollection<PSMemberInfo> Members { get; private set; }

        public override string ToString()
        {
            return BaseObject == null ? string.Empty : BaseObject.ToString();
        }
    }
}
