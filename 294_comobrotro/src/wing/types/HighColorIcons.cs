using System;

namespace com.obrotro.wing.types
{
    public class HighColorIcons
    {
        /// <summary>
        /// SIZE_UNSET marks an object to which no size has been added yet; the sizes are bit flags,
        /// so 16 and 48 together make 0x5.
        /// </summary>
        public static readonly int SIZE_UNSET = -1;
        public static readonly int SIZE_NONE = 0;
        public static readonly int SIZE_16 = 0x1;
        public static readonly int SIZE_32 = 0x2;
        public static readonly int SIZE_48 = 0x4;

        private int sizes;

        /// <summary>
        /// Construct an instance of a HighColorIcons type.
        /// </summary>
        public HighColorIcons()
        {
            this.sizes = SIZE_UNSET;
        }

        public void addIconSize(int iconSize)
        {
            if (iconSize == SIZE_NONE)
            {
                // NONE cannot follow a real size once one has been added; it can follow UNSET or
                // another NONE.
                if (sizes > SIZE_NONE)
                {
                    throw new InvalidOperationException("incompatible icon sizes");
                }
                sizes = iconSize;
            }
            else if (iconSize == SIZE_16 || iconSize == SIZE_32 || iconSize == SIZE_48)
            {
                // Once NONE is chosen, no real size can be added, keeping NONE and the size flags
                // mutually exclusive.
                if (sizes == SIZE_NONE)
                {
                    throw new InvalidOperationException("incompatible icon sizes");
                }

                // UNSET is -1, whose bits are all set, so it must be replaced rather than ORed, or
                // the result would stay -1.
                if (sizes == SIZE_UNSET)
                {
                    sizes = iconSize;
                }
                else
                {
                    sizes |= iconSize;
                }
            }
            else
            {
                throw new ArgumentException("unsupported icon size");
            }
        }

        /// <summary>
        /// Get the icon sizes corresponding to this flag
        /// </summary>
        /// <returns>that has the icon sizes representatation of an int.</returns>
        public int getSizes()
        {
            return sizes;
        }

        /// <summary>
        /// test for equality
        /// </summary>
        public override bool Equals(Object o)
        {
            HighColorIcons other = o as HighColorIcons;
            if (other == null)
            {
                return false;
            }

            return this.sizes == other.sizes;
        }

        /// <summary>
        /// get the hash
        /// </summary>
        /// <returns>a hash code for this enum object</returns>
        public override int GetHashCode()
        {
            return sizes;
        }
    }
}
