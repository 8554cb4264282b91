using System;

namespace Obrotro.Web.Proxy.Utilities
{
    /// <summary>
    /// An ICA file kept in the session between the launch status call that obtained it and the
    /// download that hands it out.
    /// </summary>
    public class IcaFileCacheEntry
    {
        public DateTime CacheInsertionTime { get; set; }

        public byte[] IcaFileBytes { get; set; }
    }
}
