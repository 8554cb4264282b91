namespace Obrotro.Web.StoreProxy.Logging
{
    /// <summary>
    /// Event ids of the store proxy's trace messages.
    /// </summary>
    public enum TraceId
    {
        Miscellaneous
    }
}
