/*
 * Shared square frame sizes. FormatIco.OptimizeIco looks up the 16, 32 and 48 pixel ones.
 */
using System.Drawing;
namespace Obrotro.IconConverter {
    public static class IconSize {
        public static readonly Size S16 = new Size(16, 16);
        public static readonly Size S32 = new Size(32, 32);
        public static readonly Size S48 = new Size(48, 48);
        public static readonly Size S256 = new Size(256, 256);
    }
}
