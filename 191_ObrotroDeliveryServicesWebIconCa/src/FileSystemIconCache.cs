/*
 * Serves icons by id from an in-memory dictionary shared under a reader-writer lock, then from
 * files in a cache folder, then by downloading them through ResourcesClient. GetIcon tries each
 * source in that order and copies what it finds into the faster layers: disk hits go to memory,
 * downloads go to memory and then to disk. Initialise must run first, since it sets IconSize, the
 * ResourcesClient and, when given an application path, the folder that turns on disk caching.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Obrotro.DeliveryServicesClients.Resources;


namespace Obrotro.DeliveryServices.Web.IconCache
{
    public class FileSystemIconCache : IIconCache
    {
        /// <summary>
        /// Relative folder under the application path; the trailing backslash matters because
        /// FILE_NAME_FORMATTER appends the id straight onto the path.
        /// </summary>
        private const string NORSAVAN_WEB_PROXY_IMAGE_CACHE = "App_Data\\NorsavanWebProxyIconCache\\";
        /// <summary>
        /// For example, id "abc" with IconSize 32 becomes "&lt;cache path&gt;abc_32.dat", so each
        /// id and size pair gets its own file.
        /// </summary>
        private const string FILE_NAME_FORMATTER = "{0}{1}_{2}.dat";
        private readonly ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Keyed by id alone, so unlike the file names the size is not part of the key.
        /// </summary>
        public readonly IDictionary<string, Icon> iconCache = new Dictionary<string, Icon>(10000);

        public string PersistentIconCachePath { get; set; }
        public bool PersistentCache
        {
            // Disk caching is on whenever a path is set; Initialise leaves it unset for a null or
            // empty application path.
            get { return !string.IsNullOrEmpty(PersistentIconCachePath); }
        }

        public ResourcesClient ResourcesClient { get; set; }
        public int IconSize { get; set; }

        #region IIconCache Members

        /// <summary>
        /// A null or empty application path leaves PersistentIconCachePath as it was, while every
        /// call replaces IconSize and the ResourcesClient.
        /// </summary>
        public void Initialise(string physicalApplicationPath, int iconSize)
        {
            if (!string.IsNullOrEmpty(physicalApplicationPath))
            {
                PersistentIconCachePath =
                    Path.Combine(physicalApplicationPath, NORSAVAN_WEB_PROXY_IMAGE_CACHE);
            }

            IconSize = iconSize;

            ResourcesClient = new ResourcesClient();
        }

        public Icon GetIcon(string token,
                            string id,
                            string iconUrl,
                            out System.Exception iconPersistenceException)
        {
            // Set before any lookup so the caller sees null on every return, cache hits included.
            iconPersistenceException = null;
            //see if its in the cache!
            var iconFromCache = GetIconFromInMemoryCache(id);
            if (iconFromCache != null)
            {
                return iconFromCache;
            }

            //no greed in memory so if we've got a persistent cache go and grab from there
            if (PersistentCache)
            {
                iconFromCache = GetIconFromFileSystem(id);
                if (iconFromCache != null)
                {
                    //cache it in memory and return
                    return AddIconToInMemoryCache(id, iconFromCache);
                }
            }

            //no greed grab from DS.
            iconFromCache = GetIconFromDS(iconUrl, id, token);

            //cache it in memory
            iconFromCache = AddIconToInMemoryCache(id, iconFromCache);


            if (PersistentCache)
            {
                //cache it on the file system -
                //LOG IT TO THE CALLER for fault simulation!
                try
                {
                    WriteIconToFile(iconFromCache, id);
                }
                catch (System.Exception ex)
                {
                    // The id is attached so the caller can tell which icon failed to persist, and
                    // the icon is still returned.
                    ex.Data["id"] = id;
                    iconPersistenceException = ex;
                }
            }

            //return it
            return iconFromCache;
        }

        #endregion

        private Icon GetIconFromInMemoryCache(string id)
        {
            cacheLock.EnterReadLock();
            try
            {
                Icon icon;
                // On a miss TryGetValue leaves icon null, so the null check covers both a miss and
                // a stored null.
                iconCache.TryGetValue(id, out icon);
                if (icon != null)
                {
                    return icon;
                }
            }
            finally
            {
                cacheLock.ExitReadLock();
            }
            return null;
        }

        private Icon AddIconToInMemoryCache(string id, Icon icon)
        {
            // The upgradeable lock lets only one thread at a time check and add, so racing threads
            // cannot both insert the same id, while plain readers keep going until the write lock
            // is taken.
            cacheLock.EnterUpgradeableReadLock();
            try
            {
                Icon iconFromCache;
                iconCache.TryGetValue(id, out iconFromCache);
                if (iconFromCache != null)
                {
                    return iconFromCache;
                }

                cacheLock.EnterWriteLock();
                try
                {
                    iconCache[id] = icon;
                    return icon;
                }
                finally
                {
                    cacheLock.ExitWriteLock();
                }
            }
            finally
            {
                cacheLock.ExitUpgradeableReadLock();
            }
        }

        private Icon GetIconFromDS(string iconUrl, string id, string token)
        {
            var icon = ResourcesClient.GetPNGImageData(iconUrl, token, IconSize);
            // The bytes are always labelled "image/png" at the configured IconSize.
            return new Icon(id, IconSize, icon, "image/png");
        }

        private void WriteIconToFile(Icon icon, string id)
        {
            using (var stream = new FileStream(string.Format(FILE_NAME_FORMATTER, PersistentIconCachePath, id, IconSize), FileMode.OpenOrCreate))
            using (var writer = new BinaryWriter(stream))
            {
                // File layout: length-prefixed id, Int32 size, length-prefixed MIME type, Int32
                // byte count, then the bytes; GetIconFromFileSystem reads them back in the same
                // order.
                writer.Write(icon.Id ?? string.Empty);
                writer.Write(icon.Size);
                writer.Write(icon.MimeType ?? string.Empty);
                if (icon.PngBytes == null)
                {
                    // -1 marks null bytes, kept apart from an empty array, which writes 0.
                    writer.Write(-1);
                }
                else
                {
                    writer.Write(icon.PngBytes.Length);
                    writer.Write(icon.PngBytes);
                }
                writer.Flush();
                // OpenOrCreate keeps an older file's contents, so this cuts off any tail left from
                // a longer earlier write.
                stream.SetLength(stream.Position);
            }
        }

        private Icon GetIconFromFileSystem(string id)
        {
            Icon icon;
            var fileName = string.Format(FILE_NAME_FORMATTER, PersistentIconCachePath, id, IconSize);
            if (File.Exists(fileName))
            {
                using (
                    var stream = new FileStream(fileName,
                                                FileMode.Open,
                                                FileAccess.Read,
                                                FileShare.Read))
                using (var reader = new BinaryReader(stream))
                {
                    var iconId = reader.ReadString();
                    var size = reader.ReadInt32();
                    var mimeType = reader.ReadString();
                    var length = reader.ReadInt32();
                    // A negative count maps back to null, mirroring the -1 written for null bytes.
                    var pngBytes = length < 0 ? null : reader.ReadBytes(length);
                    // The id comes from the file, not from the requested id.
                    icon = new Icon(iconId, size, pngBytes, mimeType);
                }
            }
            else
            {
                return null;
            }
            return icon;
        }
    }
}
