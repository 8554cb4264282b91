// Stand-in for the Windows PowerShell hosting API: the named parameters of a command, in order.
using System.Collections.Generic;

namespace System.Management.Automation.Runspaces
{
    public class CommandParameterCollection : List<KeyValuePair<string, object>>
    {
        public void Add(string name, object value)
        {
            Add(new KeyValuePair<string, object>(name, value));
        }
    }
}
