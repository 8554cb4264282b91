/*
 * Framework-wide replication settings: a string property dictionary and a list of replicated
 * folders, each holding its file records. ReplicatedFolders adds lookup of a folder by name,
 * ignoring case.
 */
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class FrameworkLevelProperties
    {
        public FrameworkLevelProperties()
        {
            Properties = new Dictionary<string, string>();
            ReplicationFolders = new ReplicatedFolders();
        }

        public Dictionary<string, string> Properties { get; set; }

        public ReplicatedFolders ReplicationFolders { get; set; }
    }

    public class ReplicatedFolder
    {
        public ReplicatedFolder()
        {
            ReplicationFiles = new List<ReplicationFileInfo>();
        }

        public string Name { get; set; }
        public List<ReplicationFileInfo> ReplicationFiles { get; set; }
    }


    public class ReplicatedFolders : List<ReplicatedFolder>
    {
        /// <summary>
        /// Lower-cases both names with the current culture, so "Config" matches "config". A null
        /// folderName, or a folder whose Name is null, throws NullReferenceException.
        /// </summary>
        public bool ContainsFolder(string folderName)
        {
            var file =
                this.Where(fldrs => fldrs.Name.ToLower() == folderName.ToLower()).FirstOrDefault();

            return (file == null) ? false : true;
        }


        /// <summary>
        /// Uses the same comparison as ContainsFolder. Returns the first match, or null when no
        /// folder matches.
        /// </summary>
        public ReplicatedFolder GetFolder(string folderName)
        {
            return this.Where(fldrs => fldrs.Name.ToLower() == folderName.ToLower()).FirstOrDefault();
        }
    }
}
