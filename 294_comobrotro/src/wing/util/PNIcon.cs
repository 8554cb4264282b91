using System;

namespace com.obrotro.wing.util
{
	/// <summary>
	///  A Portable Network icon is 32x32 pixels wide and 4 bits per pixel - 512 bytes per icon.
	///  A file may include 2 icons. (What we have will have at most 1).
	///  You can't know if you've got 1 or 2 icons from the file contents, you need the application
	///  to let you know as you are reading the file. Thanks, Apple.
	/// </summary>
	public class PNIcon
	{
		private static readonly uint ALPHA_MASK = 0xff000000;
		private static readonly uint RED_MASK = 0xff0000;
		private static readonly uint GREEN_MASK = 0xff00;
		private static readonly uint BLUE_MASK = 0xff;

		/// <summary>
		///  16-color palette.
		/// </summary>
		public static readonly UInt32[] PALETTE = new UInt32[] {
			0xff000000,
			0xff800000,
			0xff008000,
			0xff808000,
			0xff000080,
			0xff800080,
			0xff008080,
			0xff808080,
			0xffc0c0c0,
			0xffff0000,
			0xff00ff00,
			0xffffff00,
			0xff0000ff,
			0xffff00ff,
			0xff00ffff,
			0xffffffff
		};

		private uint[] palette;

		private byte[] image;

		private int width;

		private int height;

		private int transparentColor;

		public PNIcon(byte[] data)
		{
			// Always reads a 32x32 icon: a 128-byte mask, then 512 bytes of 4-bit pixels.
			width = 32; height = 32;
			int pixels = width * height;
			int maskBytes = (pixels + 7) >> 3;
			image = new byte[pixels];
			palette = new uint[16];
			int i;
			for (i = 0; i < pixels; i++) 
			{
				int maskByte = i >> 3;
				int mask = 0x80 >> (i & 7);
				// A set mask bit marks a transparent pixel, and the bit order is most significant
				// first.
				if((data[maskByte] & mask) != 0) 
				{
					image[i] = 0xff; // transparent
				}
				else 
				{
					int imageByte = maskBytes + (i >> 1);
					int imageData = data[imageByte];
					// Even pixels take the high nibble of the byte and odd pixels the low nibble.
					int color = (((i & 1) == 0) ? (imageData >> 4) : imageData) & 0xf;
					image[i] = (byte) color;
					// Only colours in use go into the palette; unused slots stay 0 so the
					// transparency search can find them.
					palette[color] = PALETTE[color];
				}
			}
			// find the first unused color that we can use for transparency
			for (i = 0; i < 16 && palette[i] != 0; i++) {}
			// When all 16 colours are used this is 16, so the palette is widened to hold it.
			transparentColor = i;
			if (transparentColor >= 16)
			{
				uint[] widePalette = new uint[32];
				Array.Copy(palette, widePalette, 16);
				palette = widePalette;
			}
			for (i = 0; i < pixels; i++) 
			{
				if ((image[i] & 0xff) == 0xff) {
					image[i] = (byte) transparentColor;
				}
			}
		}

		public PNIcon(PNIcon src) 
		{
			width = src.width; height = src.height;
			transparentColor = src.transparentColor;
			// Shares the arrays; scaleDown replaces them with new ones and does not change the
			// source.
			image = src.image;
			palette = src.palette;
		}

		public PNIcon smallIcon() 
		{
			if (width == 32) 
			{
				PNIcon result = new PNIcon(this);
				result.scaleDown();
				return result;
			}
			else 
			{
				return this;
			}
		}

		public GifImage toGif() 
		{
			return new GifImage(width, image, palette, transparentColor);
		}

		private void scaleDown() 
		{
			if (width != 32 || height != 32) 
			{
				throw new InvalidOperationException("Can only scale down 32x32 image");
			}
			uint[] newPalette = new uint[256];
			int colors = 1;
			byte[] newImage = new byte[256];
			for (int y = 0; y < 16; y++) 
			{
				for (int x = 0; x < 16; x++) 
				{
					uint transparent = 0;
					uint red = 0;
					uint green = 0;
					uint blue = 0;
					for (int y1 = y * 2; y1 < (y + 1) * 2; y1++) 
					{
						for (int x1 = x * 2; x1 < (x + 1) * 2; x1++) 
						{
							// Each small pixel averages a 2x2 block of opaque pixels.
							int color = image[y1 * 32 + x1];
							if (color == transparentColor) 
							{
								transparent++;
							}
							else 
							{
								uint rgb = palette[color];
								red += (rgb & RED_MASK) >> 16;
								green += (rgb & GREEN_MASK) >> 8;
								blue += rgb & BLUE_MASK;
							}
						}
					}
					// Three or more transparent pixels in a block make the small pixel
					// transparent, index 0.
					if (transparent > 2) 
					{
						newImage[x + y * 16] = 0;
					}
					else 
					{
						red /= 4 - transparent;
						green /= 4 - transparent;
						blue /= 4 - transparent;
						if (colors < 256) 
						{
							// Each opaque small pixel gets its own palette entry starting at 1, so
							// index 0 stays transparent.
							newImage[x + y * 16] = (byte) colors;
							newPalette[colors] = red << 16 & RED_MASK | green << 8 & GREEN_MASK | blue & BLUE_MASK | ALPHA_MASK;
						}
						else 
						{
							newImage[256 - 1] = (byte) (colors - 1);
						}
						colors++;
					}
				}
			}
			image = newImage;
			palette = newPalette;
			transparentColor = 0;
			width = 16;
			height = 16;
		}
	}
}
