/*
 * Spreads one pixel's quantization error onto its unvisited neighbors, in place inside a locked
 * 32-bit bitmap. The weights are 7, 3, 5 and 1 sixteenths for the right, lower-left, lower and
 * lower-right pixels. The caller must visit pixels left to right and top to bottom, and call
 * Disperse before writing the new color.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
namespace Obrotro.IconConverter.ImageProcessing {
    internal static class FloydSteinbergDitherer {

        public static void Disperse(BitmapData bmd, int x, int y, Color newColor) {
            int ofs = y*bmd.Stride + x*4;
            int val = Marshal.ReadInt32(bmd.Scan0, ofs);
            var oldColor = Color.FromArgb(val);
            // Fully transparent pixels spread no error.
            if (oldColor.A == 0) return;
            // Calc Quantization Errors for Red, Green and Blue.
            int errR = oldColor.R - newColor.R;
            int errG = oldColor.G - newColor.G;
            int errB = oldColor.B - newColor.B;
            // The edge checks skip neighbors outside the bitmap, so the last column and the last
            // row lose that part of the error.
            if (x + 1 < bmd.Width) {
                AffectNeighbor(bmd, errR, errG, errB, ofs + 4, 7);
            }
            if (y + 1 < bmd.Height) {
                if (x > 0) {
                    AffectNeighbor(bmd, errR, errG, errB, ofs + bmd.Stride - 4, 3);
                }
                AffectNeighbor(bmd, errR, errG, errB, ofs + bmd.Stride, 5);
                if (x + 1 < bmd.Width) {
                    AffectNeighbor(bmd, errR, errG, errB, ofs + bmd.Stride + 4, 1);
                }
            }

        }

        private static void AffectNeighbor(BitmapData bmd, int errorR, int errorG, int errorB, int ofs, int distribution) {
            int val = Marshal.ReadInt32(bmd.Scan0, ofs);
            var neighbor = Color.FromArgb(val);
            if (neighbor.A == 0) return;
            // Shifting right by 4 divides by 16, rounding toward negative infinity. For example,
            // an error of 100 with weight 7 adds 43, and an error of -100 adds -44.
            int destR = BoundedSum(neighbor.R, (errorR * distribution) >> 4);
            int destG = BoundedSum(neighbor.G, (errorG * distribution) >> 4);
            int destB = BoundedSum(neighbor.B, (errorB * distribution) >> 4);
            // Color.FromArgb with three components sets alpha to 255, so every adjusted neighbor
            // is stored as opaque.
            Marshal.WriteInt32(bmd.Scan0, ofs, Color.FromArgb(destR, destG, destB).ToArgb());
        }

        private static byte BoundedSum(int a, int b) {
            // Clamps to the byte range. For example, 250 + 43 becomes 255, and 10 - 44 becomes 0.
            return (byte)Math.Min(Math.Max(0, a+b), 255);
        }
    }
}
