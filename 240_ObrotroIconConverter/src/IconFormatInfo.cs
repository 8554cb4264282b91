/*
 * Holds an icon frame's pixel size and color depth as an immutable pair with value equality. Two
 * instances are equal when both fields match, so they can serve as dictionary keys or be compared
 * with ==.
 */
using System.Drawing;
using Obrotro.IconConverter.Properties;
namespace Obrotro.IconConverter {
    public class IconFormatInfo {
        public IconFormatInfo(Size imageSize, short bpp) {
            ImageSize = imageSize;
            Bpp = bpp;
        }
        public Size ImageSize { get; private set; }
        public short Bpp { get; private set; }
        public override bool Equals(object obj) {
            var format = obj as IconFormatInfo;
            if (format == null) return false;
            return format.ImageSize == ImageSize && format.Bpp == Bpp;
        }
        public override int GetHashCode() {
            // Values that are equal give equal hashes, because both fields feed the XOR.
            return ImageSize.GetHashCode() ^ Bpp.GetHashCode();
        }
        public override string ToString() {
            return Resources.IconFormatString(ImageSize.Width, ImageSize.Height, Bpp);
        }
        public static bool operator ==(IconFormatInfo left, IconFormatInfo right) {
            // Two nulls are equal. A null left operand against a non-null right one is unequal,
            // and a null right operand fails inside Equals.
            if (ReferenceEquals(left, right)) return true;
            if (ReferenceEquals(left, null)) return false;
            return left.Equals(right);
        }
        public static bool operator !=(IconFormatInfo left, IconFormatInfo right) {
            return !(left == right);
        }
    }
}
