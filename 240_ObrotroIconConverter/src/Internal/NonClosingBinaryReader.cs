using System.IO;
using System.Text;

namespace Obrotro.IconConverter.Internal {
    /// <summary>
    /// A BinaryReader that leaves its stream open when it is disposed.
    /// </summary>
    internal class NonClosingBinaryReader : BinaryReader {
        public NonClosingBinaryReader(Stream input) : base(input, Encoding.UTF8, true) {
        }
    }
}
