/*
 * Builds a palette of up to 1 << bpp colors with an octree. Each non-transparent pixel is routed
 * down one level per most significant bit of R, G and B, into a leaf at depth bpp. Whenever the
 * leaf count goes over the palette size, the deepest reducible node is merged into a leaf. Leaves
 * average their pixels to give the palette entries.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
namespace Obrotro.IconConverter.ImageProcessing {
    internal static class OctreeQuantizer {
        public static Color[] FindOptimalPalette(Image image, short bpp) {
            var src = image as Bitmap;
            if (src == null) {
                src = new Bitmap(image);
                // A non-Bitmap input is copied and then disposed.
                image.Dispose();
            }
            Node root = null;
            // One linked list of non-leaf nodes per tree level, indexed by level. Create pushes
            // new nodes onto these lists and ReduceTree pops them.
            var reducibleNodes = new Node[1 + 8];
            // Add the colors to the tree
            var srcd = src.LockBits(new Rectangle(Point.Empty, src.Size), ImageLockMode.ReadOnly, src.PixelFormat);
            try {
                for (var yy = 0; yy < src.Height; yy++) {
                    for (int xx = 0; xx < src.Width; xx++) {
                        // Reads each pixel as 4 bytes, in the format the bitmap was locked with.
                        int ofs = yy * srcd.Stride + xx * 4;
                        int val = Marshal.ReadInt32(srcd.Scan0, ofs);
                        var pixelColor = Color.FromArgb(val);
                        if (pixelColor.A == 0) continue;
                        AddColor(ref root, pixelColor, bpp, 0, reducibleNodes);
                        // Reduce the tree while it has more leaves than palette entries
                        while (root.GetLeafCount() > (1 << bpp)) {
                            ReduceTree(bpp, reducibleNodes);
                        }
                    }
                }
            } finally {
                src.UnlockBits(srcd);
            }
            // Slots beyond the number of leaves keep the default Color value.
            var paletteEntries = new Color[1 << bpp];
            var paletteIndex = 0;
            if (root != null) FillPalette(root, paletteEntries, ref paletteIndex);
            return paletteEntries;
        }

        private static void AddColor(ref Node node, Color c, short bpp, int level, Node[] reducibleNodes) {
            if (node == null) {
                node = Node.Create(level, bpp, reducibleNodes);
            }
            if (node.IsLeaf) {
                node.AddPixel(c);
            } else {
                int shift = 7 - level;
                int nBit = 1 << shift;
                // Takes bit (7 - level) of each channel as a 3-bit child index. For example, at
                // level 0, R=200, G=100 and B=50 give bits 1, 0 and 0, which is index 4.
                int index = ((c.R & nBit) >> shift << 2 ) |
                            ((c.G & nBit) >> shift << 1 ) |
                            ((c.B & nBit) >> shift );
                AddColor(ref node.Child[index], c, bpp, level + 1, reducibleNodes);
            }
        }

        private static void ReduceTree(int bpp, Node[] reducibleNodes) {
            // Starts at level bpp-1, the deepest level that can hold non-leaves, and moves up to
            // the first level with a waiting node. Because the chosen level is the deepest one
            // that still has reducible nodes, that node's children are all leaves, so their sums
            // merge correctly.
            int index = bpp-1;
            while ((index > 0) && (reducibleNodes[index] == null)) {
                index--;
            }
            var node = reducibleNodes[index];
            reducibleNodes[index] = node.Next;
            node.Reduce();
        }

        private static void FillPalette(Node node, Color[] palette, ref int index) {
            if (node.IsLeaf) {
                // Each leaf contributes its average color, filled in depth-first order of child
                // index.
                palette[index++] = Color.FromArgb(node.R, node.G, node.B);
                return;
            }
            for (int i = 0; i < 8; ++i)
                if (node.Child[i] != null)
                    FillPalette(node.Child[i], palette, ref index);
        }

        private class Node {
            private Node() {
                Child = new Node[8];
            }
            public static Node Create(int level, int bpp, Node[] reducibleNodes) {
                // Nodes at depth bpp are leaves, so only the top bpp bits of each channel tell
                // colors apart.
                var n = new Node { IsLeaf = level == bpp };
                if (!n.IsLeaf)
                {
                  n.Next = reducibleNodes[level];
                  reducibleNodes[level] = n;
                }
                return n;
            }
            public bool IsLeaf { get; private set; }
            public int GetLeafCount() {
                if (IsLeaf) {
                    return 1;
                }
                int leafCount = 0;
                for (var i = 0; i < Child.Length; i++)
                    if (Child[i] != null)
                        leafCount += Child[i].GetLeafCount();
                return leafCount;
            }
            private int _numPixels;
            private int _r;
            private int _g;
            private int _b;
            public void AddPixel(Color c) {
                _numPixels++;
                _r += c.R;
                _g += c.G;
                _b += c.B;
            }

            public void Reduce() {
                for (int i = 0; i < 8; i++) {
                    if (Child[i] != null) {
                        // Folds the children's color sums and pixel counts into this node and
                        // detaches the children. Later pixels routed here are then added to this
                        // node directly as a leaf.
                        _r += Child[i]._r;
                        _g += Child[i]._g;
                        _b += Child[i]._b;
                        _numPixels += Child[i]._numPixels;
                        Child[i] = null;
                    }
                }
                IsLeaf = true;
            }

            public Node Next { get; private set; }
            public Node[] Child { get; private set; }
            public int R {
                // The average uses integer division, and a node with no pixels yields 0.
                get { return _numPixels > 0 ? _r / _numPixels : 0; }
            }

            public int G {
                get { return _numPixels > 0 ? _g / _numPixels : 0; }
            }

            public int B {
                get { return _numPixels > 0 ? _b / _numPixels : 0; }
            }
        }
    }
}
