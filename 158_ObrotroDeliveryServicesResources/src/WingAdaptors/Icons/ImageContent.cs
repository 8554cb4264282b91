/*
 * Holds image bytes and their format behind private setters. One constructor wraps a given array
 * and the other copies another IImageContent.
 */
using System;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    public class ImageContent : IImageContent
    {
        /// <summary>
        /// Keeps the caller's array itself, so later changes to it show through Content.
        /// </summary>
        public ImageContent(byte[] content, ImageFormat format)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }
            Content = content;
            Format = format;
        }

        public ImageContent(IImageContent content)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }
            // Copies, so this instance does not share the source's array. A null source Content
            // stays null here, although the other constructor rejects null.
            Content = CopyBytes(content.Content);
            Format = content.Format;
        }

        public byte[] Content { get; private set; }
        public ImageFormat Format { get; private set; }

        private static byte[] CopyBytes(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            var newArray = new byte[data.Length];
            data.CopyTo(newArray, 0);
            return newArray;
        }
    }
}
