using System.Collections.Generic;

namespace Obrotro.DeliveryServices.InstallController.Configuration
{
    /// <summary>
    /// A backed up local group of a feature class: its name, its machine-qualified name and the
    /// accounts that were its members.
    /// </summary>
    public class ServiceGroup
    {
        public ServiceGroup(string name, string fullName)
        {
            Name = name;
            FullName = fullName;
            Members = new List<string>();
        }

        public string Name { get; private set; }

        public string FullName { get; private set; }

        public List<string> Members { get; private set; }
    }
}
