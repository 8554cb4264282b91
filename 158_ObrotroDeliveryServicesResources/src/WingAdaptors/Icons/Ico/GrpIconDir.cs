using System.IO;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico
{
    /// <summary>
    /// Struct to represent a section within an ICO file.
    /// </summary>
    public struct GRPICONDIR
    {
        /// <summary>
        /// Three little-endian ushorts: 2 + 2 + 2 = 6 bytes.
        /// </summary>
        public static readonly uint StructSize = 6;

        /// <summary>
        /// Unknown.
        /// </summary>
        /// <remarks>Always 0</remarks>
        public ushort idReserved;

        /// <summary>
        /// Unknown.
        /// </summary>
        /// <remarks>Always 1</remarks>
        public ushort idType;

        /// <summary>
        /// The number of images in the ICO file
        /// </summary>
        public ushort idCount;

        /// <summary>
        /// Field order is the on-disk order; changing it breaks every offset computed from
        /// StructSize.
        /// </summary>
        public void Write(Stream output)
        {
            output.Write(this.idReserved);
            output.Write(this.idType);
            output.Write(this.idCount);
        }

        /// <summary>
        /// Only the count decides success; a stream ending earlier leaves idCount unread as well,
        /// so false is still returned.
        /// </summary>
        public bool Read(Stream input)
        {
            this.idReserved = input.ReadUshort() ?? 0;
            this.idType = input.ReadUshort() ?? 0;
            var idCountCandidate = input.ReadUshort();
            if (!idCountCandidate.HasValue)
            {
                return false;
            }
            this.idCount = idCountCandidate.Value;
            return true;
        }
    }
}
