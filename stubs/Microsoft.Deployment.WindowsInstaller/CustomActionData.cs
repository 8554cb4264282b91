// Stand-in: the data that Windows Installer hands a deferred custom action, "Key=Value" pairs joined
// by ';' (a ';' inside a value is written twice).
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Deployment.WindowsInstaller
{
    public sealed class CustomActionData : Dictionary<string, string>
    {
        public CustomActionData()
        {
        }

        public CustomActionData(string keyValueList)
        {
            if (string.IsNullOrEmpty(keyValueList))
            {
                return;
            }

            StringBuilder pair = new StringBuilder();
            for (int i = 0; i < keyValueList.Length; i++)
            {
                if (keyValueList[i] == ';' && i + 1 < keyValueList.Length && keyValueList[i + 1] == ';')
                {
                    pair.Append(';');
                    i++;
                }
                else if (keyValueList[i] == ';')
                {
                    AddPair(pair.ToString());
                    pair.Length = 0;
                }
                else
                {
                    pair.Append(keyValueList[i]);
                }
            }
            AddPair(pair.ToString());
        }

        public override string ToString()
        {
            return string.Join(";", this.Select(pair => pair.Key + "=" + (pair.Value ?? string.Empty).Replace(";", ";;")));
        }

        private void AddPair(string pair)
        {
            int equals = pair.IndexOf('=');
            if (equals > 0)
            {
                this[pair.Substring(0, equals)] = pair.Substring(equals + 1);
            }
        }
    }
}
