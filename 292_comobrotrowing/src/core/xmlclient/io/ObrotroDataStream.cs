/*
 * Pairs an HTTP input and output stream with a close operation that subclasses supply.
 */
namespace com.obrotro.wing.core.xmlclient.io
{
    public abstract class ObrotroDataStream
    {
        public HttpDataOutputStream outStream = null;
        public HttpDataInputStream inStream = null;

        public abstract void close(bool bDestroyConnection);


    }
}
