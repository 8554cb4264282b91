/*
 * Exception for an unparseable or invalid URL; its message is the supplied text.
 */
using System;

namespace com.obrotro.wing.core.xmlclient.util
{
    public class MalformedURLException : System.Exception
    {
        public MalformedURLException(string url) : base(url){}
    }
}
