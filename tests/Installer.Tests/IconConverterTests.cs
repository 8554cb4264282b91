/*
 * Checks icon conversion from a 32×32 bitmap whose left half is opaque red and right half
 * transparent. The first test encodes it as an ICO, packs two copies into an icon library, reads
 * them back and decodes one to pixels. The second optimizes the ICO, splits it by format and
 * recombines the parts. The third walks both ImageId enums through embedded-resource lookup and
 * conversion. Sample builds a fresh input bitmap for each call.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Obrotro.IconConverter;
using Xunit;

namespace Installer.Tests
{
    public class IconConverterTests
    {
        [Fact]
        public void IconRoundTripsThroughAnIconLibraryAndBackToItsPixels()
        {
            // The assert on read[0] below expects exactly one frame, 32×32 at 32 bits per pixel.
            byte[] ico = ConvertIcon.ToIco(Sample(), false);

            var library = new MemoryStream();
            // The same icon is written twice so the read-back can be checked for both entry count
            // and byte identity.
            IconLibrary.WriteIcons(library, new[] { ico, ico });
            // Writing leaves the stream at its end, so ReadIcons would find nothing without this
            // rewind.
            library.Position = 0;
            var read = IconLibrary.ReadIcons(library).ToList();

            Assert.Equal(2, read.Count);
            Assert.Equal(ico, read[1]);
            Assert.Equal(new IconFormatInfo(IconSize.S32, 32), FormatIco.GetIconFormatInfo(read[0]).Single());
            using (var image = (Bitmap)ConvertIcon.ToImage(read[0], IconSize.S32, 32, ConversionMode.Resize))
            {
                // Pixel (3,5) has x < 16, so it must be the sample's opaque red; (31,31) lies in
                // the right half, so an alpha of 0 shows transparency survived the round trip.
                Assert.Equal(Color.FromArgb(255, 200, 30, 40).ToArgb(), image.GetPixel(3, 5).ToArgb());
                Assert.Equal(0, image.GetPixel(31, 31).A);
            }
        }

        [Fact]
        public void OptimizeAddsThe16ColourFrameAndCombineKeepsEachFormatOnce()
        {
            byte[] ico = ConvertIcon.ToIco(Sample(), false);

            byte[] optimized = FormatIco.OptimizeIco(ico);

            // Optimizing adds a 4-bit frame ahead of the existing 32-bit one.
            Assert.Equal(new[] { new IconFormatInfo(IconSize.S32, 4), new IconFormatInfo(IconSize.S32, 32) }, FormatIco.GetIconFormatInfo(optimized));
            var parts = FormatIco.SplitIcoByFormat(optimized);
            Assert.Equal(2, parts.Count);
            // CombineIcos(parts[0], parts[1]) yields both formats. Combining parts[1] with that
            // result gives the reverse order, 32 then 4, so the duplicate 32-bit frame is kept
            // only once.
            Assert.Equal(FormatIco.GetIconFormatInfo(optimized), FormatIco.GetIconFormatInfo(FormatIco.CombineIcos(parts[1], FormatIco.CombineIcos(parts[0], parts[1]))).Reverse());
        }

        [Fact]
        public void EveryImageIdLoadsItsEmbeddedIconAsTheIconControlDoes()
        {
            // Both enums are cast to Enum so that one loop covers the values of both.
            var ids = Enum.GetValues(typeof(Obrotro.Velbelia.UserInterface.Wpf.Resources.ImageId)).Cast<Enum>()
                .Concat(Enum.GetValues(typeof(Obrotro.GroupPolicy.Filters.Images.ImageId)).Cast<Enum>());

            foreach (Enum id in ids)
            {
                // WpfIconImageControl's IconId path, up to the image that it hands to WPF.
                byte[] ico = EmbeddedResources.GetEmbeddedResource(id).GetResourceData();
                using (Image image = ConvertIcon.ToImage(ico, new Size(32, 32), 32, ConversionMode.Resize))
                {
                    Assert.NotNull(image);
                }
            }
        }

        /// <summary>
        /// Each test gets its own bitmap, so a test that changes its copy cannot affect another.
        /// </summary>
        private static Bitmap Sample()
        {
            // Opaque red on the left half, transparent on the right.
            var bitmap = new Bitmap(32, 32);
            for (int y = 0; y < 32; y++)
            {
                for (int x = 0; x < 32; x++)
                {
                    bitmap.SetPixel(x, y, x < 16 ? Color.FromArgb(255, 200, 30, 40) : Color.Transparent);
                }
            }
            return bitmap;
        }
    }
}
