/*
 * Image request parameters with value equality, so queries holding the same depth, size and format
 * compare and hash alike.
 */
using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Images
{
    public class ImageParametersQuery
    {
        public ImageParametersQuery()
        {
        }

        public ImageParametersQuery(ImageParametersQuery other)
        {
            if( other == null )
            {
                // A null source throws rather than producing an empty copy.
                throw new ArgumentNullException();
            }

            Depth = other.Depth;
            Size = other.Size;
            Format = other.Format;
        }

        public int? Depth { get; set; }
        public int? Size { get; set; }
        public ImageFormat Format { get; set; }

        public override bool Equals( object obj )
        {
            if( obj == null )
            {
                return false;
            }

            // Requires an exact type match, so a subclass instance never equals a base instance
            // and Equals stays symmetric.
            if (!typeof (ImageParametersQuery).Equals( obj.GetType() ))
            {
                return false;
            }

            var other = (ImageParametersQuery) obj;

            return Format == other.Format && Depth.Equals( other.Depth ) && Size.Equals( other.Size );
        }

        public override int GetHashCode()
        {
            // Fields are shifted into separate bit ranges, and a null Depth or Size hashes as 0.
            // Example: Format 1, Depth 32, Size 16 gives 1048576 | 32768 | 16 = 1081360. Larger
            // values can overlap, which only causes collisions.
            return ((int) Format << 20) | (Depth.GetHashCode() << 10) | Size.GetHashCode();
        }
    }
}
