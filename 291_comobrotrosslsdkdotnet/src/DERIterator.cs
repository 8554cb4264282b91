/*
 * Walks a DER byte buffer one element at a time. Each iterate call parses the element at the
 * cursor, moves the cursor past its contents, and returns null at the end.
 */
namespace com.obrotro.sslsdk.dotnet
{
    class DERIterator
    {
        byte[] data;
        int pointer;

        public DERIterator(byte[] data)
        {
            this.data = data;
            this.pointer = 0;
        }

        public DERInfo iterate()
        {
            if (pointer >= data.Length)
            {
                return null;
            }
            DERInfo info = new DERInfo(data, pointer);
            pointer = info.ContentStart + info.ContentLength;
            return info;
        }
    }
}
