using System.IO;
using System.Text;

namespace Obrotro.IconConverter.Internal {
    /// <summary>
    /// A BinaryWriter that leaves its stream open when it is disposed.
    /// </summary>
    internal class NonClosingBinaryWriter : BinaryWriter {
        public NonClosingBinaryWriter(Stream output) : base(output, Encoding.UTF8, true) {
        }
    }
}
