// Stand-in helper (ScriptingLib): reads and writes the text of a COM stream.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace ScriptingLib
{
    internal static class GPFStreams
    {
        public static string ReadText(IStream stream)
        {
            var buffer = new MemoryStream();
            var chunk = new byte[8192];
            var count = Marshal.AllocHGlobal(sizeof(int));
            try
            {
                while (true)
                {
                    Marshal.WriteInt32(count, 0);
                    stream.Read(chunk, chunk.Length, count);
                    var read = Marshal.ReadInt32(count);
                    if (read <= 0)
                    {
                        break;
                    }

                    buffer.Write(chunk, 0, read);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(count);
            }

            return Encoding.UTF8.GetString(buffer.ToArray());
        }

        public static void WriteText(IStream stream, string text)
        {
            var bytes = new UTF8Encoding(false).GetBytes(text);
            stream.Write(bytes, bytes.Length, IntPtr.Zero);
        }
    }
}
