/*
 * Caches image content in memory under two keys, a thumbprint and an ImageParametersQuery, so one
 * thumbprint can hold several renderings. Every access to the outer dictionary goes through a
 * ReaderWriterLockSlim. Lookups share a read lock, while adds and Clear take the write lock.
 * Entries are removed only by Clear.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Utilities;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    public class ImageCache : IImageCache
    {
        /// <summary>
        /// Guards hashToImages and every ImageSet inside it, since neither dictionary is
        /// thread-safe on its own.
        /// </summary>
        private readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();
        private readonly Dictionary<string, ImageSet> hashToImages = new Dictionary<string, ImageSet>();

        public bool TryGetImage(string thumbprint, ImageParametersQuery parameters, out IImageContent content)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                throw new ArgumentNullException("thumbprint");
            }

            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Needed because the && below skips ImageSet.TryGetValue when the thumbprint is
            // missing, which would otherwise leave the out parameter unassigned.
            content = null;
            
            readerWriterLock.EnterReadLock();
            try
            {
                ImageSet imageSet;
                // True only when both levels hit. A known thumbprint with different parameters
                // returns false, with content null.
                return hashToImages.TryGetValue(thumbprint, out imageSet) && imageSet.TryGetValue(parameters, out content);
            }
            finally
            {
                readerWriterLock.ExitReadLock();
            }
        }
        
        public void AddImageToCache(string thumbprint, ImageParametersQuery parameters, IImageContent image)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                throw new ArgumentNullException("thumbprint");
            }

            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            readerWriterLock.EnterWriteLock();
            try
            {
                // Must stay under the write lock, because it may insert into hashToImages.
                ImageSet imageSet = FindOrCreateImageSet(thumbprint);
                imageSet.Add(parameters, image);
            }
            finally
            {
                readerWriterLock.ExitWriteLock();
            }
        }

        public void Clear()
        {
            readerWriterLock.EnterWriteLock();
            try
            {
                hashToImages.Clear();
            }
            finally
            {
                readerWriterLock.ExitWriteLock();
            }
        }

        private ImageSet FindOrCreateImageSet(string thumbprint)
        {
            ImageSet imageSet;

            // Find set of images indexed by hash. Create if missing
            if (!hashToImages.TryGetValue(thumbprint, out imageSet))
            {
                imageSet = new ImageSet();
                hashToImages[thumbprint] = imageSet;
            }
            return imageSet;
        }

        private class ImageSet
        {
            private readonly Dictionary<ImageParametersQuery, IImageContent> images = new Dictionary<ImageParametersQuery, IImageContent>();

            internal bool TryGetValue(ImageParametersQuery parameters, out IImageContent content)
            {
                return images.TryGetValue(parameters, out content);
            }

            internal void Add(ImageParametersQuery parameters, IImageContent image)
            {
                // The indexer overwrites an earlier image for equal parameters, where
                // Dictionary.Add would throw. Equality comes from ImageParametersQuery's own
                // Equals and GetHashCode.
                images[parameters] = image;
            }
        }
    }
}
