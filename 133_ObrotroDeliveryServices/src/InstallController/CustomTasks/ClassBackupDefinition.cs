using System.Collections.Generic;

namespace Obrotro.DeliveryServices.InstallController.CustomTasks
{
    /// <summary>
    /// Files and folders of a feature class's deploy folder, relative to it, that a backup copies even
    /// though the class template defines them.
    /// </summary>
    public class ClassBackupDefinition
    {
        public ClassBackupDefinition()
        {
            Files = new List<string>();
            Directories = new List<string>();
        }

        public List<string> Files { get; private set; }

        public List<string> Directories { get; private set; }
    }
}
