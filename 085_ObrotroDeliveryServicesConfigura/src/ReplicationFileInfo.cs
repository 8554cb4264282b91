/*
 * Describes a replicated file by name, size, last-modified time and raw bytes.
 * ReplicationFileInfos is a list of these with one deploy directory shared by all of them.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class ReplicationFileInfo
    {
        public DateTime LastModified { get; set; }
        public string Filename { get; set; }
        public byte[] FileData { get; set; }
        public long FileSize { get; set; }  
    }

    public class ReplicationFileInfos : List<ReplicationFileInfo>
    {
        public string DeployDirectory { get; set; }
    }
}
