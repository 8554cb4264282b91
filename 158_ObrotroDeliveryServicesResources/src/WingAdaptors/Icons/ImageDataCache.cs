/*
 * Caches image collections by thumbprint string. Every read and write of the dictionary runs under
 * one ReaderWriterLockSlim, so lookups can run together while inserts and clears are exclusive.
 * EnsureImageDataSet builds on TryGetImageData and SetImageData to fill a missing entry on demand.
 */
using System;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.CoreUtilities.LockingHelpers;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    public class ImageDataCache : IImageDataCache
    {
        /// <summary>
        ///     Locker for access to dictionary inserts.
        /// </summary>
        private readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();

        /// <summary>
        /// This dictionary servers as the actual cache storaging all images.
        /// </summary>
        private readonly MultiReadWriteDictionary<string, IImageCollection> hashToImages =
            new MultiReadWriteDictionary<string, IImageCollection>();

        public bool TryGetImageData(string thumbprint, out IImageCollection imageData)
        {
            // An empty thumbprint is rejected too, with ArgumentNullException rather than
            // ArgumentException. EnsureImageDataSet and SetImageData apply the same check.
            if (string.IsNullOrEmpty(thumbprint))
            {
                throw new ArgumentNullException("thumbprint");
            }

            using (var lockCookie = new ReadLocker(readerWriterLock))
            {
                lockCookie.EnterReadLock();
                return hashToImages.TryGetValue(thumbprint, out imageData);
            }
        }

        public IImageCollection EnsureImageDataSet(string thumbprint, Func<IImageCollection> imageDataCreator)
        {
            IImageCollection imageData;
            if (string.IsNullOrEmpty(thumbprint))
            {
                throw new ArgumentNullException("thumbprint");
            }
            if (imageDataCreator == null)
            {
                throw new ArgumentNullException("imageDataCreator");
            }

            // The lookup and the store take the lock separately. Two callers missing the same
            // thumbprint may therefore both run the creator and both call SetImageData, and each
            // returns its own result.
            if (!TryGetImageData(thumbprint, out imageData))
            {
                imageData = imageDataCreator();

                SetImageData(thumbprint, imageData);
            }
            return imageData;
        }

        public void SetImageData(string thumbprint, IImageCollection imageData)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                throw new ArgumentNullException("thumbprint");
            }
            using (var lockCookie = new WriteLocker(readerWriterLock))
            {
                lockCookie.EnterWriteLock();
                // No check is made on imageData, so a null collection from a creator is passed to
                // the dictionary as is.
                hashToImages[thumbprint] = imageData;
            }
        }

        public void Clear()
        {
            using (var lockCookie = new WriteLocker(readerWriterLock))
            {
                lockCookie.EnterWriteLock();
                hashToImages.Clear();
            }
        }
    }
}
