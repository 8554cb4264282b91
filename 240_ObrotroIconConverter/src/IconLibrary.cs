using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.IconConverter.Internal;
namespace Obrotro.IconConverter {
    public static class IconLibrary {
        /// <summary>
        /// File signature, written and checked as a little-endian Int32 in the first four bytes.
        /// </summary>
        internal const int MAGIC_NUMBER = 0x4B4D4F54;

        /// <summary>
        /// Write multiple icons into a library file, multiple resolutions and bpp supported
        /// </summary>
        /// <param name="fileName">Library file name</param>
        /// <param name="icons">Icon collection</param>
        /// <exception cref="ArgumentException">One of icon is incorrect</exception>
        public static void WriteIcons(string fileName, IEnumerable<byte[]> icons) {
            using (var stream = File.OpenWrite(fileName)) {
                WriteIcons(stream, icons);
            }
        }

        /// <summary>
        /// Write multiple icons into a library file, multiple resolutions and bpp supported
        /// </summary>
        /// <param name="outputStream">Output stream, it will be not closed upon return</param>
        /// <param name="icons">Icon collection</param>
        /// <exception cref="ArgumentException">One of icon is incorrect</exception>
        public static void WriteIcons(Stream outputStream, IEnumerable<byte[]> icons) {
            var cnt = 0;
            foreach (var icon in icons) {
                using (var stream = new MemoryStream(icon)) {
                    // Every icon is parsed first so a bad one fails before any header byte is
                    // written.
                    IconDir.FromStream(stream);
                }
                cnt++;
            }

            using (var writer = new NonClosingBinaryWriter(outputStream)) {
                writer.Write(MAGIC_NUMBER);
                // Header: magic, header size 16, record size 8, count. One (offset, length) record
                // follows per icon, then the data.
                writer.Write(16);
                writer.Write(8);
                writer.Write(cnt);
                // The first icon starts after the header and table; with 3 icons that is 16 + 3*8
                // = 40.
                var ofs = 16 + cnt*8;
                foreach (var icon in icons) {
                    writer.Write(ofs);
                    writer.Write(icon.Length);
                    ofs += icon.Length;
                }
                foreach (var icon in icons) {
                    writer.Write(icon);
                }
            }
        }

        /// <summary>
        /// Read multiple icons from a library file, multiple resolutions and bpp supported
        /// </summary>
        /// <param name="fileName">Library file name</param>
        /// <exception cref="InvalidDataException">Data is not valid icon library format</exception>
        /// <returns>Enumerator that returns icons</returns>
        public static IEnumerable<byte[]> ReadIcons(string fileName) {
            using (var stream = File.OpenRead(fileName)) {
                return ReadIcons(stream);
            }
        }

        /// <summary>
        /// Read multiple icons from a library stream, multiple resolutions and bpp supported
        /// </summary>
        /// <param name="inputStream">Input stream</param>
        /// <exception cref="InvalidDataException">Data is not valid icon library format</exception>
        /// <returns>Enumerator that returns icons</returns>
        public static IEnumerable<byte[]> ReadIcons(Stream inputStream) {
            using (var reader = new NonClosingBinaryReader(inputStream)) {
                if (reader.ReadInt32() != MAGIC_NUMBER) {
                    throw new InvalidDataException();
                }
                // Copied into a list because ReadIconsInternal is lazy and the reader is disposed
                // on return.
                return new List<byte[]>(ReadIconsInternal(reader));
            }
        }

        /// <summary>
        /// Reads the part after the magic; larger header and record sizes are accepted and their
        /// extra bytes skipped, which lets later formats add fields.
        /// </summary>
        internal static IEnumerable<byte[]> ReadIconsInternal(BinaryReader reader) {
            int ofs = reader.ReadInt32();
            if (ofs < 16) {
                throw new InvalidDataException();
            }
            int recLen = reader.ReadInt32();
            int iconCount = reader.ReadInt32();
            if (recLen < 8 || iconCount < 0) {
                throw new InvalidDataException();
            }
            if (16 < ofs) {
                Skip(reader, ofs - 16);
            }
            var baseStream = reader.BaseStream;
            // On seekable streams, a count that cannot fit in the remaining bytes is rejected
            // before any lists are allocated.
            if (baseStream.CanSeek && iconCount > (baseStream.Length - baseStream.Position) / recLen) {
                throw new InvalidDataException();
            }
            var iconOfs = new List<int>();
            var iconLen = new List<int>();
            for (var i = 0; i < iconCount; i++) {
                iconOfs.Add(reader.ReadInt32());
                var len = reader.ReadInt32();
                if (len < 0) {
                    throw new InvalidDataException();
                }
                iconLen.Add(len);
                if (recLen > 8) {
                    Skip(reader, recLen - 8);
                }
            }
            // Tracks the absolute file position so gaps between blobs can be skipped forward;
            // offsets that point backwards are not sought, and the blob is read from the current
            // position.
            long walkOfs = ofs + (long)recLen*iconCount;
            for (int i = 0; i < iconCount; i++) {
                if (walkOfs < iconOfs[i]) {
                    Skip(reader, iconOfs[i] - walkOfs);
                }
                walkOfs = iconOfs[i];
                yield return ReadBlock(reader, iconLen[i]);
                walkOfs += iconLen[i];
            }
        }

        private static void Skip(BinaryReader reader, long count) {
            while (count > 0) {
                // Reads in 80 KB chunks and stops early at end of stream without throwing.
                var read = reader.ReadBytes((int)Math.Min(count, 81920)).Length;
                if (read == 0) break;
                count -= read;
            }
        }

        private static byte[] ReadBlock(BinaryReader reader, int count) {
            using (var buffer = new MemoryStream()) {
                // A truncated stream gives a shorter array instead of an exception.
                while (count > 0) {
                    var chunk = reader.ReadBytes(Math.Min(count, 81920));
                    if (chunk.Length == 0) break;
                    buffer.Write(chunk, 0, chunk.Length);
                    count -= chunk.Length;
                }
                return buffer.ToArray();
            }
        }
    }
}
