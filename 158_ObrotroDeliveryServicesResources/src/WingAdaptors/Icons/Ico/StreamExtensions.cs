/*
 * Little-endian binary helpers for the ICO structs. Each Write overload emits the value's bytes
 * low byte first, and each Read returns null instead of throwing when the stream ends early. Which
 * Write overload runs depends on the argument's static type, so a uint writes four bytes, a ushort
 * two and a byte one. The ICO struct layouts rely on that.
 */
using System.IO;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    //This class is a bunch of binary helpers.

#pragma warning disable 1591
    internal static class StreamExtensions
    {
        public static void Write(this Stream stream, byte[] array)
        {
            stream.Write(array, 0, array.Length);
        }

        public static void Write(this Stream stream, byte @byte)
        {
            stream.WriteByte(@byte);
        }

        /// <summary>
        /// 0x1234 is written as 0x34 then 0x12.
        /// </summary>
        public static void Write(this Stream stream, ushort @uint)
        {
            stream.WriteByte((byte) ((@uint & 0xFF)));
            stream.WriteByte((byte) (((@uint >> 8) & 0xFF)));
        }

        public static void Write(this Stream stream, short int16)
        {
            stream.WriteByte((byte) ((int16 & 0xFF)));
            stream.WriteByte((byte) (((int16 >> 8) & 0xFF)));
        }

        /// <summary>
        /// Shifts on a negative int are arithmetic, but each byte is masked, so -2 writes FE FF FF
        /// FF.
        /// </summary>
        public static void Write(this Stream stream, int int32)
        {
            stream.WriteByte((byte) ((int32 & 0xFF)));
            stream.WriteByte((byte) (((int32 >> 8) & 0xFF)));
            stream.WriteByte((byte) (((int32 >> 16) & 0xFF)));
            stream.WriteByte((byte) (((int32 >> 24) & 0xFF)));
        }

        public static void Write(this Stream stream, uint uint32)
        {
            stream.WriteByte((byte) (((uint32 & 0xFFU))));
            stream.WriteByte((byte) (((uint32 >> 8) & 0xFFU)));
            stream.WriteByte((byte) (((uint32 >> 16) & 0xFFU)));
            stream.WriteByte((byte) (((uint32 >> 24) & 0xFFU)));
        }

        public static byte? ReadByteValue(this Stream stream)
        {
            var result = stream.ReadByte();
            if (result == -1)
            {
                return null;
            }
            return (byte) result;
        }

        public static ushort? ReadUshort(this Stream stream)
        {
            var result = stream.ReadIntBytes(2);
            if (!result.HasValue)
            {
                return null;
            }
            return (ushort) result.Value;
        }

        public static short? ReadShort(this Stream stream)
        {
            var result = stream.ReadIntBytes(2);
            if (!result.HasValue)
            {
                return null;
            }
            return (short) result.Value;
        }

        public static int? ReadInt(this Stream stream)
        {
            return stream.ReadIntBytes(4);
        }

        public static uint? ReadUint(this Stream stream)
        {
            var result = stream.ReadIntBytes(4);
            if (!result.HasValue)
            {
                return null;
            }
            return (uint) result.Value;
        }

        /// <summary>
        /// Assembles byteCount bytes little-endian, so 34 12 gives 0x1234. On end of stream it
        /// returns null, and bytes already read are not put back, which leaves the stream part way
        /// through the value. With four bytes the top byte lands in the sign bit: FF FF FF FF gives
        /// -1, which ReadUint's cast turns back into 4294967295.
        /// </summary>
        private static int? ReadIntBytes(this Stream stream, int byteCount)
        {
            int result = 0;
            for (var i = 0; i < byteCount; i++)
            {
                var byteValue = stream.ReadByte();
                if (byteValue == -1)
                {
                    return null;
                }
                result += byteValue << (8*i);
            }
            return result;
        }
    }
#pragma warning restore 1591
}
