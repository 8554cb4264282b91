namespace com.obrotro.sslsdk.dotnet
{
    /// <summary>
    /// One DER element (tag, length, contents) read from a byte array at a given offset.
    /// </summary>
    class DERInfo
    {
        public enum Classes
        {
            Universal = 0,
            Application = 1,
            ContextSpecific = 2,
            Private = 3
        }

        public enum Tags
        {
            Boolean = 1,
            Integer = 2,
            Bitstring = 3,
            Octetstring = 4,
            Null = 5,
            ObjectIdentifier = 6,
            Sequence = 16,
            Set = 17
        }

        byte[] data;
        int start;

        public DERInfo(byte[] data) : this(data, 0)
        {
        }

        public DERInfo(byte[] data, int start)
        {
            this.data = data;
            this.start = start;
            RawTag = data[start];

            // Short form: the length is the byte itself. Long form: the low bits count the
            // big-endian length bytes that follow.
            int lengthByte = data[start + 1];
            int position = start + 2;
            if ((lengthByte & 0x80) == 0)
            {
                ContentLength = lengthByte;
            }
            else
            {
                int count = lengthByte & 0x7F;
                ContentLength = 0;
                for (int i = 0; i < count; ++i)
                {
                    ContentLength = (ContentLength << 8) | data[position++];
                }
            }
            ContentStart = position;
        }

        public int RawTag { get; private set; }

        public int ContentStart { get; private set; }

        public int ContentLength { get; private set; }

        public Classes Class
        {
            get { return (Classes)(RawTag >> 6); }
        }

        public Tags Tag
        {
            get { return (Tags)(RawTag & 0x1F); }
        }

        public byte[] Contents
        {
            get { return Copy(ContentStart, ContentLength); }
        }

        /// <summary>
        /// The whole element, tag and length included.
        /// </summary>
        public byte[] RawData
        {
            get { return Copy(start, ContentStart + ContentLength - start); }
        }

        private byte[] Copy(int from, int length)
        {
            byte[] result = new byte[length];
            System.Array.Copy(data, from, result, 0, length);
            return result;
        }
    }
}
