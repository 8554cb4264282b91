namespace com.obrotro.sslsdk.dotnet
{
    /// <summary>
    /// A server certificate, or a certificate of its chain, failed a check.
    /// </summary>
    public class ObrotroCertificateException : ObrotroException
    {
        public ObrotroCertificateException(ErrorCode code, params object[] args)
            : base(code, args)
        {
        }
    }
}
