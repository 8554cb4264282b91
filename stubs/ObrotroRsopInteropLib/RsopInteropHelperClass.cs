// Stand-in for the RSoP interop library's helper (ObrotroRsopInteropLib) that reads a logging-mode
// RSoP session out of WMI into a document. That session lives in the WMI RSoP provider of a
// Windows machine, which these machines do not have.
using System;

namespace ObrotroRsopInteropLib
{
    public class RsopInteropHelperClass
    {
        public void LoadWmiStreamIntoDocument(string wmiNamespace, IGPFResultantSetOfPolicy document)
        {
            throw new PlatformNotSupportedException("The WMI RSoP provider (" + wmiNamespace + ") is not available on this machine.");
        }
    }
}
