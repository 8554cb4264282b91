/*
 * Holds the named parameters shared by the command classes and renders them as one line of text
 * for display.
 */
using System.Collections.Generic;
using System.Text;


namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    public abstract class PowerShellCommandBase
    {
        public string ParametersText
        {
            get
            {
                StringBuilder paramText = new StringBuilder();
                foreach (KeyValuePair<string, object> item in Parameters)
                {
                    // Each pair adds a space, a dash, the key and the value's string form in
                    // double quotes, so Name=svc and Force=true give ' -Name "svc" -Force "True"'.
                    // A null value gives empty quotes, and no parameters give an empty string.
                    paramText.AppendFormat(" -{0} \"{1}\"", item.Key, item.Value);
                }

                return paramText.ToString();
            }
        }

        public Dictionary<string, object> Parameters
        {
            get { return parameters; }
        }

        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
    }
}
