using System;
using System.IO;

namespace com.obrotro.wing.util
{
	/// <summary>
	/// GifImage is a class that encodes an indexed color image into a gif and
	/// outputs it to an output stream.
	/// It is basically a re-write of the GIF encoder in the JDS, ICA java class driver.
	/// The main difference (between this and the original in Java) is GLOBAL_COLOR_TABLE_SIZE can be
	/// more than 1, so really comes down to what appears to work.
	///
	/// ColorMaps:
	/// Whilst there can be multiple k global, and local, colormaps in the
	/// gif file, this class ignores those. Gif files with those colormaps
	/// will appear to be broken.
	/// </summary>

    public class GifImage
    {
        /// <summary>
        /// Six header bytes for the GIF89a signature, which the graphic control extension needs.
        /// </summary>
        private static readonly byte[] GifHeader = new[] {
                                                             (byte)71, (byte)73, (byte)70, //GIF
                                                             (byte)56, (byte)57, (byte)97  //89a
                                                         };
		/// <summary>
		/// The GIF trailer byte, 0x3B.
		/// </summary>
		private const byte GifTrailer = (byte)';';

        private readonly uint[] globalColorTable;
        private readonly int globalColorTableSize;
        private readonly int colorResolution;

        private readonly int width;
        private readonly int height;

        private readonly byte[] image;

        private readonly int transparentPixel;
        /// <summary>
        /// Shared scratch buffer for shorts, colours and 255-byte data sub-blocks; one instance is
        /// not usable from two threads at once.
        /// </summary>
        private readonly byte[] buffer = new byte[256];
        private const int TerminationBlockValue = 0;
        private const int GLOBAL_COLOR_TABLE_BIT = 128;
        private const int COLOR_RESOLUTION_OFFSET = 4;
        private const int EXTENSION_CODE = 33;
        private const int GRAPHIC_CONTROL_LABEL = 249;
        private const int GRAPHIC_CONTROL_BLOCK_SIZE = 4;
        private const int GRAPHIC_CONTROL_TRANSPARENCY = 1;
        private const int IMAGE_SEPARATOR = 44;

		public GifImage(int width, byte[] image, uint[] palette, int transparentPixel)
		{
		    this.width = width;
		    // Rows are inferred from the pixel count, so the image length should be a multiple of
		    // width.
		    height = image.Length / width;
		    this.transparentPixel = transparentPixel;
		    this.image = new byte[image.Length];

		    Array.Copy(image, this.image, image.Length);

		    globalColorTable = CtxArrays.CreateCopy(palette);
		    globalColorTableSize = 0;
		    // Field value n stands for 2^(n+1) entries, for example 16 colours gives v = 15, 7, 3,
		    // 1 and n = 3, a 16-entry table.
		    for(int v = (palette.Length-1); v > 1; v >>= 1) globalColorTableSize++;
		    // Grows the size by one step when the transparent index falls outside the table, so
		    // the index stays addressable.
		    colorResolution = (transparentPixel < (1 << (globalColorTableSize + 1)) ? globalColorTableSize : globalColorTableSize+1);
		}

		/// <summary>
		/// Writes the whole file and closes the stream, so the caller cannot write anything after
		/// it.
		/// </summary>
		public void writeGif(Stream os)
		{
			os.Write(GifHeader, 0, GifHeader.Length);
			WriteScreenData(os);
			WriteGraphicControlExtension(os);
            WriteImage(os, image);
			os.WriteByte(GifTrailer);
			// Closing here is why getBytes reads through ToArray, which still works on a closed
			// MemoryStream.
			os.Close();
		}

		public byte[] getBytes()
		{
            byte[] retVal = null;

            try
            {
                using(var os = new MemoryStream())
                {
                    writeGif(os);
                    os.Flush();
                    // Returns null when writing throws IOException.
                    retVal = os.ToArray();
                }
            }
            catch(IOException)
            {
                /* well we suppose a hamster died somewhere. */
            }


            return retVal;
		}

		/// <summary>
		/// GIF stores 16-bit values in little-endian order.
		/// </summary>
		private void WriteGifShort(Stream dos, int value) {
			buffer[0] = (byte)value;
			buffer[1] = (byte)(value >> 8);
			dos.Write(buffer, 0, 2);
		}

        private void WriteRgb(Stream dos, uint color)
        {
			// Drops the alpha byte and writes red, green, blue.
			buffer[0] = (byte)(color >> 16);
			buffer[1] = (byte)(color >> 8);
			buffer[2] = (byte)color;
			dos.Write(buffer, 0, 3);
		}

		/// <summary>
		/// Write the screen specific information.
		/// The header must have been written prior to calling this method
		/// Specifically writes the Logical Screen Descriptor section of the GIF file.
		/// </summary>
		private void WriteScreenData(Stream dos) {
			WriteGifShort(dos, width);
			WriteGifShort(dos, height);
			// Packed byte: table present, colour resolution in bits 4 to 6, table size in the low
			// three bits.
			dos.WriteByte((byte)(GLOBAL_COLOR_TABLE_BIT |
			                             (colorResolution << COLOR_RESOLUTION_OFFSET) |
			                             globalColorTableSize));
			dos.WriteByte(0);
			dos.WriteByte(0);

			// Palette entries are written first and the rest of the 2^(size+1) table is padded
			// with black.
			int i = globalColorTable.Length;
			int j = 1 << (globalColorTableSize + 1);
			int k = 0;

			while (k < i) {
				WriteRgb(dos, globalColorTable[k++]);
			}

			buffer[0] = buffer[1] = buffer[2] = 0;

			while (k++ < j) {
				dos.Write(buffer, 0, 3);
			}
		}

		/// <summary>
		/// Write the Graphic Control Extension.
		/// See "Extension Introducer" and "Graphic Control Label" on p.29 of the GIF
		/// Specifically writes the Graphic Control Extension section of the GIF file.
		/// </summary>
		private void WriteGraphicControlExtension(Stream dos)
		{
			// write Extension Introducer
		    dos.WriteByte(EXTENSION_CODE);

			// write Extension label
		    dos.WriteByte(GRAPHIC_CONTROL_LABEL);

			// write GraphicControl Extension Block Size
		    dos.WriteByte(GRAPHIC_CONTROL_BLOCK_SIZE);

			// write Packed fields
		    dos.WriteByte(GRAPHIC_CONTROL_TRANSPARENCY);

			// write Delay Time
			WriteGifShort(dos, TerminationBlockValue);

			// write Transparent Color Index
            dos.WriteByte((byte)transparentPixel);

			// write Block Terminator
            dos.WriteByte(TerminationBlockValue);
		}

		/// <summary>
		/// Write the Image data
		/// Specifically writes the Image section of the GIF file.
		/// </summary>
		private void WriteImage(Stream dos, byte[] image) 
		{
			int k;

			// write Image Separator
			dos.WriteByte(IMAGE_SEPARATOR);

			// write Image Left Position
			WriteGifShort(dos, 0);

			// write Image Top Position
			WriteGifShort(dos, 0);

			// write Image Width
			WriteGifShort(dos, width);

			// write Image Height
			WriteGifShort(dos, height);

			// write Packed fields (no local color table and not interlaced)
			dos.WriteByte(TerminationBlockValue);

			// Image data starts here

			int i = (colorResolution == 0) ? 2 : colorResolution + 1; // starting number of bits per pixel

			// j is the clear code; j+1 is the end code and the first free code is j+2.
			int j = 1<<i;	// starting presumed code size
			// Equals j-3, the codes that fit before the code width would have to grow. A clear
			// code is sent then, so the code width never changes.
			int l = (j<<1) - (j+3);	// amount before we reset the code size (table Clear Code)

			// writing is done in 256b chunks
			int m = l;

			// The minimum code size byte is written before i is incremented; codes are then one
			// bit wider.
			dos.WriteByte((byte)(i++)); // bits per pixel (ignored by decoding)

			// Position starts at byte 1, because byte 0 of each block holds its length.
			int[] n = {1, 0};
            // Starts the data with a clear code.
            writeImageData(dos, j, i, n);
			for(k = 0; k < image.Length; k++) 
			{
				if((--m) == 0) 
				{
					writeImageData(dos, j, i, n);
					m = l;
				}

				writeImageData(dos, image[k] & 0xFF, i, n);
			}

			// The end code closes the stream of codes.
			writeImageData(dos, j+1, i, n);

			int o = n[0];

			// With no bits used in the current byte, that byte is empty and is not counted.
			if(n[1] == 0)  o--;

			buffer[0] = (byte)o; // number of bytes to actually write (at least 1)

			// Writes the length byte and the last partial block.
			dos.Write(buffer, 0, o+1);
			dos.WriteByte(TerminationBlockValue); // terminating empty block
		}

		/// <summary>
		/// Write a pixel of image data to the gif.
		/// position[0] = index in buffer of next byte to write
		/// position[1] = number of bits in buffer[index] we have currently used.
		/// </summary>
		private void writeImageData(Stream dos, int code, int bitsToWrite, int[] position)
		{
			int j = position[0];
            int k = position[1];
            // Continues filling a partly used byte.
            int l = (k == 0) ? 0 : buffer[j] & 0xFF;

            do
            {
                int i1 = 8 - k;
                int j1 = bitsToWrite - i1;
                if(j1 >= 0)
                {
                    // Fills the current byte and carries the remaining high bits of the code
                    // forward.
                    buffer[j++] = (byte)(l | (code << k));
                    code >>= i1;
                    l = k = 0;
                    bitsToWrite = j1;

                    // A full 256-byte buffer is one 255-byte sub-block; 0xFF is its length and
                    // writing restarts after that byte.
                    if(j >= buffer.Length)
                    {
                        buffer[0] = 0xFF;
                        dos.Write(buffer, 0, buffer.Length);
                        j = 1;
                    }
                }
                else
                {
                    buffer[j] = (byte)(l | (code << k));
                    k += bitsToWrite;
                    bitsToWrite = 0;
                }

            } while(bitsToWrite > 0);

            position[0] = j;
            position[1] = k;

		}
	}
}
